namespace RaldaNo
{
    /// <summary>
    /// Role exception.
    /// </summary>
    public class RoleException : System.ApplicationException
    {
        /// <summary>
        /// Gets login.
        /// </summary>
        public string User { get; }

        /// <summary>
        /// Gets role value.
        /// </summary>
        public string Role { get; }

        /// <summary>
        /// The exception message is fixed; the rejected user and role are kept on the properties
        /// for the caller to report.
        /// </summary>
        public RoleException(string user, string role)
            : base("User not allowed to login with this role")
        {
            this.User = user;
            this.Role = role;
        }
    }
}
