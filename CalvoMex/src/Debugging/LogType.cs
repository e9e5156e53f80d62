/*
 * Log severity levels; ERROR is an alias that shares Error's value.
 */
namespace CalvoMex.Debugging
{
    public enum LogType
    {
        Debug,
        Info,
        Warning,
        Error,
        ERROR = Error,
        Fatal
    }
}
