/*
 * Adapts a log4net ILog to ILogWrapper by handing every member straight to the wrapped logger, so
 * level checks and message formatting are log4net's own.
 */
namespace RaldaNo.Logger
{
    using System;
    using log4net;

    /// <summary>
    /// ILogWrapper over a log4net logger.
    /// </summary>
    public class LogWrapper : ILogWrapper
    {
        /// <summary>
        /// The logger that every call is forwarded to, set once by the constructor.
        /// </summary>
        private readonly ILog m_Log;

        public LogWrapper(ILog log)
        {
            m_Log = log;
        }

        public bool IsDebugEnabled => m_Log.IsDebugEnabled;

        public void Debug(string message) => m_Log.Debug(message);

        public void Debug(string message, Exception exception) => m_Log.Debug(message, exception);

        public void DebugFormat(string format, params object[] args) => m_Log.DebugFormat(format, args);

        public void Info(string message) => m_Log.Info(message);

        public void ErrorFormat(string format, params object[] args) => m_Log.ErrorFormat(format, args);
    }
}
