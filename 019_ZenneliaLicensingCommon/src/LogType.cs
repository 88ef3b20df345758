namespace Zennelia.Licensing.Common
{
    /// <summary>
    /// Level of a log entry; the upper-case names are the same levels.
    /// </summary>
    public enum LogType
    {
        Debug,
        Info,
        Warning,
        Error,
        Important,
        DEBUG = Debug,
        INFO = Info,
        WARNING = Warning,
        ERROR = Error
    }
}
