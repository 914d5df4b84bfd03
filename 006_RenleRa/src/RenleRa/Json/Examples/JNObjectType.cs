namespace RenleRa.Json.Examples
{
    /// <summary>
    /// Which model class an object is.
    /// </summary>
    public enum JNObjectType
    {
        BaseClass,
        SubClass
    }
}
