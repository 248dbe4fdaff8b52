/*
 * Exception type that carries only a message and adds no data of its own.
 */
using System;

namespace RaldaNo
{
    public class BadRequestException : Exception
    {
        public BadRequestException(string message) : base(message) { }
    }
}
