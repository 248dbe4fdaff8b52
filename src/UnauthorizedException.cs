/*
 * Exception type that carries only the caller's message to the base Exception.
 */
namespace RaldaNo
{
    /// <summary>
    /// Unauthorized exception.
    /// </summary>
    public class UnauthorizedException : System.Exception
    {
        public UnauthorizedException(string message)
            : base(message)
        {
        }
    }
}
