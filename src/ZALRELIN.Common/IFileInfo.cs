namespace ZALRELIN.Common
{
    public interface IFileInfo
    {
        string FullName { get; }
        bool Exists { get; }
        long Length { get; }
    }
}
