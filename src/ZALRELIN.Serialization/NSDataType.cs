namespace ZALRELIN.Serialization
{
    public enum NSDataType
    {
        Unknown,
        NSArrayType,
        NSDictionaryType,
        Dictionary = NSDictionaryType
    }
}
