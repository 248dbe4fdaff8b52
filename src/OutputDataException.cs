/*
 * Carries error details in a serialisable ExceptionData record and exposes them through exception
 * types. OutputDataException is built either from a received record or from a message. Its
 * Message, StackTrace, Status and ExceptionType read from the record, and a null message or trace
 * falls back to the base exception. GetExceptionData fills in a missing stack trace before handing
 * the record out.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace RaldaNo
{
    /// <summary>
    /// Members serialise in the fixed Order given. EmitDefaultValue false omits zero numbers and
    /// null strings.
    /// </summary>
    [DataContract]
    public class ExceptionData
    {
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public int Status { get; set; }
        [DataMember(Order = 2, EmitDefaultValue = false)]
        public string Message { get; set; }
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public string SqlQuery { get; set; }
        [DataMember(Order = 4, EmitDefaultValue = false)]
        public string StackTrace { get; set; }
        [DataMember(Order = 5, EmitDefaultValue = false)]
        public int ExceptionType { get; set; }
        /// <summary>
        /// Not serialised. True when Status, Message and ExceptionType are all unset; SqlQuery and
        /// StackTrace play no part.
        /// </summary>
        [IgnoreDataMember]
        public bool IsEmpty => Status == 0 && Message == null && ExceptionType == 0;
    }

    /// <summary>
    /// Wraps another exception, reusing its message and keeping the original in the Exception
    /// property.
    /// </summary>
    public class ExceptionDecorator : Exception
    {
        public Exception Exception { get; private set; }
        public ExceptionDecorator(Exception exception) : base(exception.Message)
        {
            Exception = exception;
        }
    }

    public class OutputDataException : Exception
    {
        private readonly ExceptionData m_ExceptionData;
        /// <summary>
        /// A record value takes precedence, and a null in the record falls back to the base
        /// exception's text or trace.
        /// </summary>
        public override string Message => m_ExceptionData.Message ?? base.Message;
        public override string StackTrace => m_ExceptionData.StackTrace ?? base.StackTrace;

        public string MessageText => Message;
        public int Status => m_ExceptionData.Status;
        /// <summary>
        /// A type number not defined in the enum is reported as Error, so an unknown 99 reads as
        /// Error.
        /// </summary>
        public OutputDataExceptionTypeEnum ExceptionType => System.Enum.IsDefined(typeof(OutputDataExceptionTypeEnum), m_ExceptionData.ExceptionType) 
                                                                    ? (OutputDataExceptionTypeEnum)m_ExceptionData.ExceptionType 
                                                                    : OutputDataExceptionTypeEnum.Error;

        public OutputDataException(ExceptionData exceptionData)
        {
            // The record is kept as given, and the base exception gets no message of its own.
            m_ExceptionData = exceptionData;
        }
        public OutputDataException(string message, OutputDataExceptionTypeEnum exceptionType = OutputDataExceptionTypeEnum.Error, Exception innerException = null)
            : base(message, innerException)
        {
            // Status is always 500 here. The trace comes from the inner exception, else from
            // base.StackTrace, which is null for an exception not yet thrown.
            m_ExceptionData = new ExceptionData
            {
                Message = message,
                StackTrace = innerException?.StackTrace ?? base.StackTrace,
                Status = (int)HttpStatusCode.InternalServerError,
                ExceptionType = (int)exceptionType
            };
        }
        public ExceptionData GetExceptionData()
        {
            // Once the exception has been thrown, StackTrace falls back to the base trace, so
            // calling this from a catch block records where it was thrown.
            if (m_ExceptionData.StackTrace == null)
            {
                m_ExceptionData.StackTrace = StackTrace;
            }
            return m_ExceptionData;
        }
    }
}
