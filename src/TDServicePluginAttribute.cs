namespace RaldaNo
{
    /// <summary>
    /// Service plugin attribute.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Assembly | System.AttributeTargets.Class)]
    public class TDServicePluginAttribute : System.Attribute
    {
        /// <summary>
        /// Gets and sets service name.
        /// </summary>
        public string ServiceName { get; set; }
    }
}
