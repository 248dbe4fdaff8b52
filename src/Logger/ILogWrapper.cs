namespace RaldaNo.Logger
{
    using System;

    /// <summary>
    /// The logging calls the library makes; each is handed on to log4net, which the caller configures.
    /// </summary>
    public interface ILogWrapper
    {
        bool IsDebugEnabled { get; }

        void Debug(string message);

        void Debug(string message, Exception exception);

        void DebugFormat(string format, params object[] args);

        void Info(string message);

        void ErrorFormat(string format, params object[] args);
    }
}
