/*
 * Exception type with the usual constructor set, and each constructor only forwards its arguments
 * to Exception.
 */
namespace RaldaNo.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    public class ServerSideException : Exception
    {
        public ServerSideException() : base()
        {
        }

        public ServerSideException(String message) : base(message)
        {
        }

        public ServerSideException(String message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The protected serialization constructor rebuilds an instance from SerializationInfo
        /// data.
        /// </summary>
        protected ServerSideException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
