using System;

namespace LorneDex
{
    /// <summary>
    /// LorneDex's own logging interface; Logger writes it through log4net.
    /// </summary>
    public interface ILogger
    {
        void LogException(Exception exception);
        void LogError(string message);
        void LogWarningMessage(string message);
        void LogInfoMessage(string message);
        void LogDebugMessage(string message);
    }
}
