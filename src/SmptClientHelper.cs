namespace RaldaNo
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Mail;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using Logger;

    /// <summary>
    /// Provides SMTP client for internal use.
    /// </summary>
    public sealed class SmptClientHelper : IDisposable
    {
        private readonly ILogWrapper m_Log = LogWrapperManager.GetLogWrapper(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// SMTP client used to send messages.
        /// </summary>
        private readonly SmtpClient m_Smtp;

        /// <summary>
        /// Indicates if object has been disposed.
        /// </summary>
        private bool m_IsDisposed;

        /// <summary>
        /// Gets or sets email from address.
        /// </summary>
        public string FromAddress { get; set; }

        /// <summary>
        /// Gets or sets email from name.
        /// </summary>
        public string FromName { get; set; }

        /// <summary>
        /// Email to receive message to in case failure
        /// </summary>
        public string AdministratorEmail { get; set; }

        /// <summary>
        /// Gets last error.
        /// </summary>
        public Exception LastError { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="SmptClientHelper"/>.
        /// </summary>
        public SmptClientHelper(string smtpHost, int smtpPort, bool enableSSL, int? smtpTimeout, string login, string password, string fromAddress, string fromName, string administratorEmail)
        {
            // A port of 0 falls back to 25; a null timeout falls back to 10000 ms.
            this.m_Smtp = new SmtpClient
            {
                UseDefaultCredentials = false,
                Host = smtpHost,
                Port = smtpPort == 0 ? 25 : smtpPort,
                Credentials = new NetworkCredential(login, password),
                EnableSsl = enableSSL,
                Timeout = smtpTimeout ?? 10000
            };
            this.FromAddress = fromAddress;
            this.FromName = fromName;
            this.AdministratorEmail = administratorEmail;

            // Only the login and SSL flag are logged; the password is not.
            this.m_Log.Info($"Using SMTP credentials for user '{login}', SSL '{enableSSL}'");
        }

        /// <summary>
        /// Finalizes <see cref="SmptClientHelper"/>.
        /// </summary>
        ~SmptClientHelper()
        {
            // The finalizer skips disposing the SMTP client because managed objects may already be
            // finalized.
            this.Dispose(false);
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes an object.
        /// </summary>
        /// <param name="disposing">True if disposing object.</param>
        private void Dispose(bool disposing)
        {
            if (!m_IsDisposed)
            {
                if (disposing)
                    this.m_Smtp?.Dispose();

                m_IsDisposed = true;
            }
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
        /// <param name="isBodyHtml">Indicates whether email body is html.</param>
        /// <param name="bodyEncoding">Email body encoding.</param>
        /// <param name="attachments">List of attachments.</param>
        /// <param name="showErrors">True to display error messages.</param>
        /// <param name="replyTo">List of addresses to reply to</param>
        /// <returns>True on success.</returns>
        public bool SendMail(string fromAddress, string fromName, string[] toAddresses, string toName, string subject, string body, bool isBodyHtml, Encoding bodyEncoding, Attachment[] attachments, bool showErrors, bool notifyAdminOnError = true, string[] replyTo = null, string[] ccEmailAddress = null, string[] bccEmailAddress = null)
        {
            try
            {
                // Cleared first so that a successful send leaves no stale error.
                LastError = null;

                // The ArgumentNullException is turned into a "no email address" message when
                // showErrors is set.
                if (toAddresses == null || toAddresses.Length == 0 || toAddresses.Count(x => x != null) == 0)
                    throw new ArgumentNullException("toAddresses", "There is no EMail addresses");

                using (MailMessage m = new MailMessage())
                {
                    // MailAddress throws FormatException on a bad address, and that goes through
                    // the same catch.
                    m.From = new MailAddress(fromAddress, fromName);
                    m.Subject = subject;
                    m.Body = body;
                    m.IsBodyHtml = isBodyHtml;
                    m.BodyEncoding = bodyEncoding;

                    // user email address
                    foreach (var addr in toAddresses.Where(x => x != null))
                    {
                        // Each entry may hold several semicolon-separated addresses, and all share
                        // toName as the display name.
                        foreach (string str in addr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                            m.To.Add(new MailAddress(str.Trim(), toName ?? str.Trim()));
                    }

                    if (ccEmailAddress != null)
                    {
                        // Cc user email address
                        foreach (var addr in ccEmailAddress.Where(x => x != null))
                        {
                            foreach (string str in addr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                                m.CC.Add(new MailAddress(str.Trim(), toName ?? str.Trim()));
                        }
                    }

                    if (bccEmailAddress != null)
                    {
                        // Bcc user email address
                        foreach (var addr in bccEmailAddress.Where(x => x != null))
                        {
                            foreach (string str in addr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                                m.Bcc.Add(new MailAddress(str.Trim()));
                        }
                    }

                    if (attachments != null)
                    {
                        foreach (Attachment att in attachments)
                        {
                            if (att != null)
                                m.Attachments.Add(att);
                        }
                    }

                    if (replyTo != null)
                    {
                        foreach (string str in replyTo)
                        {
                            if (!string.IsNullOrEmpty(str))
                                m.ReplyToList.Add(new MailAddress(str));
                        }
                    }

                    this.m_Smtp.Send(m);

                    return true;
                }
            }
            catch (Exception ex)
            {
                string reciever = toName ?? "null";
                // The recipient name is logged rather than the addresses; "null" stands in when no
                // name is given.
                this.m_Log.ErrorFormat("Could not send Email to Client: {0}", reciever, ex);

                // SendEmailToAdmin calls SendMail with notifyAdminOnError false, so a failing
                // admin send cannot recurse.
                if (notifyAdminOnError)
                    this.SendEmailToAdmin("Could not send Email to Client: " + reciever, ex.Message);

                // Set after the admin mail, whose own SendMail clears LastError.
                LastError = ex;

                // Without showErrors the failure is returned only as false and LastError.
                if (showErrors)
                {
                    // Send ex to contol to display in message box
                    if (ex is ArgumentNullException)
                        throw new Exception("Client: " + reciever + " doesn't have email address");

                    if (ex is ArgumentException)
                        throw new Exception("Client: " + reciever + " have bad email address " + GlobalTools.Join(", ", toAddresses));

                    if (ex is SmtpException)
                    {
                        var smtpEx = (SmtpException)ex;
                        switch (smtpEx.StatusCode)
                        {
                            // These status codes are raised as WarningException; other SMTP codes
                            // become plain exceptions.
                            case SmtpStatusCode.GeneralFailure:
                            case SmtpStatusCode.ServiceNotAvailable:
                            case SmtpStatusCode.MailboxBusy:
                            case SmtpStatusCode.LocalErrorInProcessing:
                            case SmtpStatusCode.InsufficientStorage:
                            case SmtpStatusCode.ClientNotPermitted:
                                throw new System.ComponentModel.WarningException("Error sending email for Client: " + reciever + Environment.NewLine + ex.Message);
                            default:
                                throw new Exception("Error sending email for Client: " + reciever + Environment.NewLine + ex.Message);
                        }
                    }
                    else
                        throw new Exception("Error sending email for Client: " + reciever + Environment.NewLine + ex.Message);
                }
            }

            return false;
        }

        /// <summary>
        /// Sends email using default credentials.
        /// </summary>
        /// <param name="toAddresses">List of recipient addresses.</param>
        /// <param name="toName">General recipient name.</param>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        /// <param name="attachments">List of attachments.</param>
        /// <param name="showErrors">True to display error messages.</param>
        /// <returns>True on success.</returns>
        public bool SendMail(string[] toAddresses, string toName, string subject, string body, Attachment[] attachments, bool showErrors)
        {
            return SendMail(FromAddress, FromName, toAddresses, toName, subject, body, true,
                Encoding.Default, attachments, showErrors, notifyAdminOnError: true);
        }

        public bool SendMail(string[] toAddresses, string toName, string subject, string body, Attachment[] attachments, bool showErrors, bool notifyAdminOnError)
        {
            return SendMail(FromAddress, FromName, toAddresses, toName, subject, body, true,
                Encoding.Default, attachments, showErrors, notifyAdminOnError);
        }

        /// <summary>
        /// Sends a Warning email to the super admin email address
        /// </summary>
        /// <param name="subject">Email subject.</param>
        /// <param name="body">Email body.</param>
        public void SendEmailToAdmin(string subject, string body)
        {
            if (!this.IsValidEmailAddress(this.AdministratorEmail))
                return;

            // Sent with showErrors and notify both false, so an admin failure is only logged.
            if (!this.SendMail(new string[] { this.AdministratorEmail }, "Administrator", subject, body, null, false, false))
                this.m_Log.ErrorFormat("Error sending the email to admin {0}. Email body:{1}", this.AdministratorEmail, body);
        }

        public bool IsValidEmailAddress(string sEmail)
        {
            if (string.IsNullOrEmpty(sEmail))
                return false;

            foreach (var s in sEmail.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // The top-level domain must be one of the listed generic names or any two letters;
                // IgnorePatternWhitespace lets the layout spaces in the pattern be ignored.
                if (!Regex.IsMatch(s.Trim(), @"
                ^
                [-a-zA-Z0-9][-.a-zA-Z0-9_]*
                @
                [-.a-zA-Z0-9]+
                (\.[-.a-zA-Z0-9]+)*
                \.
                (
                com|COM|edu|EDU|info|INFO|gov|GOV|asia|ASIA|
                int|INT|mil|MIL|net|NET|org|ORG|biz|BIZ|
                name|NAME|museum|MUSEUM|coop|COOP|aero|AERO|pro|PRO
                |
                [a-zA-Z]{2}
                )
                $", RegexOptions.IgnorePatternWhitespace))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
