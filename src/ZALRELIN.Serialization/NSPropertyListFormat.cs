namespace ZALRELIN.Serialization
{
    public enum NSPropertyListFormat
    {
        Binary
    }
}
