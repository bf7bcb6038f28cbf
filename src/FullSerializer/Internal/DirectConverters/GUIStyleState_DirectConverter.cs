/*
 * Converts a Unity GUIStyleState to and from the members background and textColor. Serialization
 * and deserialization each fold every member's result into one fsResult, so a failure on
 * background does not prevent textColor from being handled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FullSerializer.Internal.DirectConverters {
    public class GUIStyleState_DirectConverter : fsDirectConverter<GUIStyleState> {
        protected override fsResult DoSerialize(GUIStyleState model, Dictionary<string, fsData> serialized) {
            fsResult r = fsResult.Success;

            // The background texture is handed to the serializer like any other member; this
            // converter does not handle it specially.
            r += SerializeMember(serialized, null, "background", model.background);
            r += SerializeMember(serialized, null, "textColor", model.textColor);

            return r;
        }

        protected override fsResult DoDeserialize(Dictionary<string, fsData> data, ref GUIStyleState model) {
            var r = fsResult.Success;

            // The out call overwrites the seeded value, so whatever DeserializeMember assigns is
            // written to the model.
            var background = model.background;
            r += DeserializeMember(data, null, "background", out background);
            model.background = background;

            var textColor = model.textColor;
            r += DeserializeMember(data, null, "textColor", out textColor);
            model.textColor = textColor;

            return r;
        }

        /// <summary>
        /// Returns a new empty state for DoDeserialize to fill.
        /// </summary>
        public override object CreateInstance(fsData data, Type storageType) {
            return new GUIStyleState();
        }
    }
}
