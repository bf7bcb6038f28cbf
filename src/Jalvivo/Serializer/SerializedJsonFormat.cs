/*
 * Chooses serialized JSON output layout: Compressed, the default zero value, or Pretty.
 */
namespace Jalvivo.Serializer
{
    public enum SerializedJsonFormat
    {
        Compressed = 0,
        Pretty
    }
}
