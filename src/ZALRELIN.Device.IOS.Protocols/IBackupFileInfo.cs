namespace ZALRELIN.Device.IOS.Protocols
{
    public interface IBackupFileInfo
    {
        string FilePath { get; }
        bool IsEncryption { get; }
        IMobileDevice Device { get; }
    }
}
