/*
 * Exception that pairs its message with an integer status code fixed at construction.
 */
using System;

namespace RaldaNo
{
    public class RethrowException : Exception
    {
        public int Status { get; }
        public RethrowException(int status, string message) : base(message)
        {
            Status = status;
        }
    }
}
