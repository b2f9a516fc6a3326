/*
 * Kinds of log entry; Logger treats only Error and Warning specially.
 */
namespace ObbeRelLogger
{
    public enum LogType
    {
        Log,
        Error,
        Warning,
        Message,
        Info,
        GameFlow
    }
}
