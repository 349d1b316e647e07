namespace ZALRELIN.Common
{
    public enum LogLevel
    {
        Debug,
        Error,
        ERROR = Error
    }
}
