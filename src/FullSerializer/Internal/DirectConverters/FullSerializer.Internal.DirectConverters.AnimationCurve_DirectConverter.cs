/*
 * Converts a Unity AnimationCurve to and from a dictionary of fsData members named keys,
 * preWrapMode and postWrapMode. Each member's result is added into a single fsResult, so one
 * member failing does not stop the rest from being processed. CreateInstance supplies the empty
 * curve that deserialization fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FullSerializer.Internal.DirectConverters {
    public class AnimationCurve_DirectConverter : fsDirectConverter<AnimationCurve> {
        protected override fsResult DoSerialize(AnimationCurve model, Dictionary<string, fsData> serialized) {
            fsResult r = fsResult.Success;
            // Each += folds the member's result into r, so later members are still written after
            // an earlier one fails.
            r += SerializeMember(serialized, null, "keys", model.keys);
            r += SerializeMember(serialized, null, "preWrapMode", model.preWrapMode);
            r += SerializeMember(serialized, null, "postWrapMode", model.postWrapMode);
            return r;
        }

        protected override fsResult DoDeserialize(Dictionary<string, fsData> data, ref AnimationCurve model) {
            var r = fsResult.Success;

            // The out call replaces the seeded value, so the curve receives whatever
            // DeserializeMember assigns, even when the result reports a failure.
            var keys = model.keys;
            r += DeserializeMember(data, null, "keys", out keys);
            model.keys = keys;

            var preWrapMode = model.preWrapMode;
            r += DeserializeMember(data, null, "preWrapMode", out preWrapMode);
            model.preWrapMode = preWrapMode;

            var postWrapMode = model.postWrapMode;
            r += DeserializeMember(data, null, "postWrapMode", out postWrapMode);
            model.postWrapMode = postWrapMode;
            return r;
        }

        /// <summary>
        /// Returns a fresh empty curve for DoDeserialize to fill; data and storageType are not
        /// consulted.
        /// </summary>
        public override object CreateInstance(fsData data, Type storageType) {
            return new AnimationCurve();
        }
    }
}
