namespace Jalvivo.Serializer
{
    /// <summary>
    /// Which serializer results throw: None asserts nothing.
    /// </summary>
    public enum SerializedErrors
    {
        None = 0,
        Success,
        SuccessWithoutWarnings
    }
}
