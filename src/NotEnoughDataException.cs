/*
 * Exception type with a message only; the type itself tells callers which failure occurred.
 */
using System;

namespace RaldaNo
{
    public class NotEnoughDataException : Exception
    {
        public NotEnoughDataException(string message) : base(message) { }
    }
}
