/*
 * Exception type with a message only; callers catch it by type to tell this case apart.
 */
using System;

namespace RaldaNo
{
    public class NotFoundException : Exception
    {
        public NotFoundException(string message) : base(message) { }
    }
}
