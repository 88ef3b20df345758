/*
 * Log severities ordered from Debug (0) to Error (3), so levels compare by value.
 */
namespace SelroVo.Logging
{
    public enum LogMode
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
