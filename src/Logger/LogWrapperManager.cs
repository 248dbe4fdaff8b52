namespace RaldaNo.Logger
{
    using System;
    using log4net;

    /// <summary>
    /// Gives each class its log4net logger, named after the class.
    /// </summary>
    public static class LogWrapperManager
    {
        public static ILogWrapper GetLogWrapper(Type type)
        {
            return new LogWrapper(LogManager.GetLogger(type));
        }
    }
}
