/*
 * Wraps one shared FullSerializer instance to turn values into JSON text and back. The overloads
 * fill in defaults of compressed output and no extra result checks. Both directions pass the raw
 * fsResult through ProcessResult, which applies the caller's chosen strictness before the result
 * is handed back.
 */
namespace Jalvivo.Serializer
{
    using FullSerializer;

    public static class Serializer
    {
        private static readonly fsSerializer serializer = new fsSerializer();

        public static string Serialize<T>(T value, out fsResult result)
        {
            return Serialize<T>(value, SerializedJsonFormat.Compressed, SerializedErrors.None, out result);
        }

        public static string Serialize<T>(T value, SerializedJsonFormat jsonFormat, out fsResult result)
        {
            return Serialize<T>(value, jsonFormat, SerializedErrors.None, out result);
        }

        public static string Serialize<T>(T value, SerializedJsonFormat jsonFormat, SerializedErrors errors, out fsResult result)
        {
            fsData serializedData;
            // The text is printed from serializedData whatever the result holds; callers learn of
            // warnings or failure only through the out result.
            result = ProcessResult(serializer.TrySerialize(value, out serializedData), errors);

            return jsonFormat == SerializedJsonFormat.Compressed ?
                   fsJsonPrinter.CompressedJson(serializedData) : fsJsonPrinter.PrettyJson(serializedData);
        }

        public static T Deserialize<T>(string serializedState, out fsResult result)
        {
            return Deserialize<T>(serializedState, SerializedErrors.None, out result);
        }

        public static T Deserialize<T>(string serializedState, SerializedErrors errors, out fsResult result)
        {
            fsData data = fsJsonParser.Parse(serializedState);

            // Starts from default(T), which the serializer fills in or replaces.
            T deserialized = default(T);
            result = ProcessResult(serializer.TryDeserialize(data, ref deserialized), errors);

            return deserialized;
        }

        private static fsResult ProcessResult(fsResult result, SerializedErrors errors)
        {
            // Success and SuccessWithoutWarnings go through the matching fsResult assertion; any
            // other setting, such as None, returns the result unchecked.
            if (errors == SerializedErrors.Success)
            {
                return result.AssertSuccess();
            }

            if (errors == SerializedErrors.SuccessWithoutWarnings)
            {
                return result.AssertSuccessWithoutWarnings();
            }

            return result;
        }
    }
}
