namespace RaldaNo
{
    using System;
    using System.Net.Mail;
    using System.Text;

    /// <summary>
    /// Singleton provider access SMTP server
    /// </summary>
    public sealed class TDSmptClient
    {
        /// <summary>
        /// The sync root object for the private static <seealso cref="TDSmptClient"/> instance field.
        /// </summary>
        private static readonly object m_InstanceLocker = new object();

        /// <summary>
        /// Gets or sets static singleton instance.
        /// </summary>
        private static TDSmptClient m_Instance;

        /// <summary>
        /// Gets or sets SMTP host such as gmail.com.
        /// </summary>
        public static string SMTPHost { get; set; }

        /// <summary>
        /// Gets or sets SMTP Port such as 25.
        /// </summary>
        public static int SMTPPort { get; set; }

        /// <summary>
        /// Gets or sets SMTP login credentials.
        /// </summary>
        public static string Login { get; set; }

        /// <summary>
        /// Gets or sets SMTP password credentials.
        /// </summary>
        public static string Password { get; set; }

        /// <summary>
        /// Gets or sets SMTP user address.
        /// </summary>
        public static string FromAddress { get; set; }

        /// <summary>
        /// Gets or sets SMTP user name that will be shown in email Form field.
        /// </summary>
        public static string FromName { get; set; }

        /// <summary>
        /// Gets or sets SMTP requires SSL security.
        /// </summary>
        public static bool EnableSSL { get; set; }

        /// <summary>
        /// Null means the helper's default of 10000 ms.
        /// </summary>
        public static int? SMTPTimeout { get; set; }

        /// <summary>
        /// Failures are reported here only when this passes IsValidEmailAddress.
        /// </summary>
        public static string AdministratorEmail { get; set; }

        /// <summary>
        /// Gets last error from the internal SMTP client.
        /// </summary>
        public static Exception LastError
        {
            // Reading this creates the singleton if none exists yet, using the current static
            // settings.
            get { return Instance.SmtpClient.LastError; }
        }

        /// <summary>
        /// Gets internal SMTP client instance.
        /// </summary>
        private SmptClientHelper SmtpClient { get; }

        /// <summary>
        /// Gets static singleton instance.
        /// </summary>
        private static TDSmptClient Instance
        {
            // Double-checked creation: the fast path avoids the lock once the instance exists.
            get
            {
                if (m_Instance != null)
                    return m_Instance;

                lock (m_InstanceLocker)
                {
                    return m_Instance ?? (m_Instance = new TDSmptClient());
                }
            }
        }

        /// <summary>
        /// The settings are read only once, at creation; later changes to the static properties
        /// take effect only after KillInstance or Reset.
        /// </summary>
        private TDSmptClient()
        {
            this.SmtpClient = new SmptClientHelper(SMTPHost, SMTPPort, EnableSSL, SMTPTimeout, Login, Password, FromAddress, FromName, AdministratorEmail);
        }

        /// <summary>
        /// Kills singleton instance.
        /// </summary>
        public static void KillInstance()
        {
            // Checked again inside the lock because another thread may have killed the instance in
            // between.
            if (m_Instance == null)
                return;

            lock (m_InstanceLocker)
            {
                if (m_Instance == null)
                    return;

                // The SMTP client is disposed before the reference is cleared; the next access
                // builds a new one from the current settings. Each send holds this lock, so a send
                // in progress finishes first.
                m_Instance.SmtpClient.Dispose();
                m_Instance = null;
            }
        }

        /// <summary>
        /// Resets last error.
        /// </summary>
        public static void Reset()
        {
            // The error is cleared by discarding the whole instance, so it also reloads the
            // settings.
            KillInstance();
        }

        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="toAddresses">List of recipient addresses.</param>
        /// <param name="toName">General recipient name.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        /// <param name="attachments">List of attachments.</param>
        /// <param name="showErrors">True to display error messages.</param>
        /// <returns>True on success.</returns>
        public static bool SendMail(string[] toAddresses, string toName, string subject, string body, Attachment[] attachments, bool showErrors)
        {
            // Sends from the configured address as HTML using Encoding.Default, and notifies the
            // administrator on failure.
            lock (m_InstanceLocker)
                return Instance.SmtpClient.SendMail(toAddresses, toName, subject, body, attachments, showErrors);
        }


        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="fromAddress">Email from address.</param>
        /// <param name="fromName">Email from name.</param>
        /// <param name="toAddresses">List of recipient addresses.</param>
        /// <param name="toName">General recipient name.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        /// <param name="isBodyHtml">Indicated whether email body is html.</param>
        /// <param name="bodyEncoding">Email body encoding.</param>
        /// <param name="attachments">List of attachments.</param>
        /// <param name="showErrors">True to display error messages.</param>
        /// <returns>True on success.</returns>
        public static bool SendMail(string fromAddress, string fromName, string[] toAddresses, string toName, string subject, string body, bool isBodyHtml, Encoding bodyEncoding, Attachment[] attachments, bool showErrors)
        {
            lock (m_InstanceLocker)
                return Instance.SmtpClient.SendMail(fromAddress, fromName, toAddresses, toName, subject, body, isBodyHtml, bodyEncoding, attachments, showErrors, true);
        }

        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="toAddresses">List of recipient addresses.</param>
        /// <param name="toName">General recipient name.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        /// <param name="attachments">List of attachments.</param>
        /// <param name="showErrors">True to display error messages.</param>
        /// <returns>True on success.</returns>
        public static bool SendMail(string[] toAddresses, string toName, string subject, string body, Attachment[] attachments, bool showErrors, bool notifyAdminOnError)
        {
            lock (m_InstanceLocker)
                return Instance.SmtpClient.SendMail(toAddresses, toName, subject, body, attachments, showErrors, notifyAdminOnError);
        }

        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="fromAddress">Email from address.</param>
        /// <param name="fromName">Email from name.</param>
        /// <param name="toAddresses">List of recipient addresses.</param>
        /// <param name="toName">General recipient name.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        /// <param name="isBodyHtml">Indicated whether email body is html.</param>
        /// <param name="bodyEncoding">Email body encoding.</param>
        /// <param name="attachments">List of attachments.</param>
        /// <param name="showErrors">True to display error messages.</param>
        /// <returns>True on success.</returns>
        public static bool SendMail(string fromAddress, string fromName, string[] toAddresses, string toName, string subject, string body, bool isBodyHtml, Encoding bodyEncoding, Attachment[] attachments, bool showErrors, bool notifyAdminOnError)
        {
            lock (m_InstanceLocker)
                return Instance.SmtpClient.SendMail(fromAddress, fromName, toAddresses, toName, subject, body, isBodyHtml, bodyEncoding, attachments, showErrors, notifyAdminOnError);
        }

        /// <summary>
        /// Optional parameters let this overload also accept the same calls as the eleven-argument
        /// form; overload resolution picks the one without defaults.
        /// </summary>
        public static bool SendMail(string fromAddress, string fromName, string[] toAddresses, string toName, string subject, string body, bool isBodyHtml, Encoding bodyEncoding, Attachment[] attachments, bool showErrors, bool notifyAdminOnError = true, string[] replyTo = null)
        {
            lock (m_InstanceLocker)
                return Instance.SmtpClient.SendMail(fromAddress, fromName, toAddresses, toName, subject, body, isBodyHtml, bodyEncoding, attachments, showErrors, notifyAdminOnError, replyTo);
        }

        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="fromAddress">Email from address.</param>
        /// <param name="fromName">Email from name.</param>
        /// <param name="toAddresses">List of recipient addresses.</param>
        /// <param name="toName">General recipient name.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        /// <param name="isBodyHtml">Indicated whether email body is html.</param>
        /// <param name="bodyEncoding">Email body encoding.</param>
        /// <param name="attachments">List of attachments.</param>
        /// <param name="showErrors">True to display error messages.</param>
        /// <returns>True on success.</returns>
        public static bool SendMail(string fromAddress, string fromName, string[] toAddresses, string toName, string subject, string body, bool isBodyHtml, Encoding bodyEncoding, Attachment[] attachments, bool showErrors, bool notifyAdminOnError, string[] replyTo, string[] ccEmailAddress)
        {
            lock (m_InstanceLocker)
                return Instance.SmtpClient.SendMail(fromAddress, fromName, toAddresses, toName, subject, body, isBodyHtml, bodyEncoding, attachments, showErrors, notifyAdminOnError, replyTo, ccEmailAddress, null);
        }

        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="fromAddress">Email from address.</param>
        /// <param name="fromName">Email from name.</param>
        /// <param name="toAddresses">List of recipient addresses.</param>
        /// <param name="toName">General recipient name.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        /// <param name="isBodyHtml">Indicated whether email body is html.</param>
        /// <param name="bodyEncoding">Email body encoding.</param>
        /// <param name="attachments">List of attachments.</param>
        /// <param name="showErrors">True to display error messages.</param>
        /// <returns>True on success.</returns>
        public static bool SendMail(string fromAddress, string fromName, string[] toAddresses, string toName, string subject, string body, bool isBodyHtml, Encoding bodyEncoding, Attachment[] attachments, bool showErrors, bool notifyAdminOnError, string[] replyTo, string[] ccEmailAddress, string[] bccEmailAddress)
        {
            lock (m_InstanceLocker)
                return Instance.SmtpClient.SendMail(fromAddress, fromName, toAddresses, toName, subject, body, isBodyHtml, bodyEncoding, attachments, showErrors, notifyAdminOnError, replyTo, ccEmailAddress, bccEmailAddress);
        }

        /// <summary>
        /// Sends a Warning email to the super admin email address
        /// </summary>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        public static void SendEmailToAdmin(string subject, string body)
        {
            lock (m_InstanceLocker)
                Instance.SmtpClient.SendEmailToAdmin(subject, body);
        }

        /// <summary>
        /// Semicolon-separated lists are valid only if every part matches.
        /// </summary>
        public static bool IsValidEmailAddress(string sEmail) => Instance.SmtpClient.IsValidEmailAddress(sEmail);
    }
}
