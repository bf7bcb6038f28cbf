/*
 * Converts a Unity Bounds to and from the members center and size, collecting every member's
 * result into one fsResult rather than stopping at the first failure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FullSerializer.Internal.DirectConverters {
    public class Bounds_DirectConverter : fsDirectConverter<Bounds> {
        protected override fsResult DoSerialize(Bounds model, Dictionary<string, fsData> serialized) {
            fsResult r = fsResult.Success;
            r += SerializeMember(serialized, null, "center", model.center);
            r += SerializeMember(serialized, null, "size", model.size);
            return r;
        }

        /// <summary>
        /// Bounds is a value type, so the assignments below reach the caller only through the ref
        /// parameter.
        /// </summary>
        protected override fsResult DoDeserialize(Dictionary<string, fsData> data, ref Bounds model) {
            var r = fsResult.Success;

            // Each field is read through an out call and then written back as a whole vector.
            var center = model.center;
            r += DeserializeMember(data, null, "center", out center);
            model.center = center;

            var size = model.size;
            r += DeserializeMember(data, null, "size", out size);
            model.size = size;

            return r;
        }

        /// <summary>
        /// Returns a default Bounds for DoDeserialize to overwrite through ref.
        /// </summary>
        public override object CreateInstance(fsData data, Type storageType) {
            return new Bounds();
        }
    }
}
