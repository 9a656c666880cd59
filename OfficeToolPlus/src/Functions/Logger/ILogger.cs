namespace OfficeToolPlus.Functions.Logger
{
    public interface ILogger
    {
        void LogMessage(LogLevel logLevel, string Action, string Message);
    }

    public enum LogLevel
    {
        Info,

        Warning,

        Error,

        Danger
    }
}
