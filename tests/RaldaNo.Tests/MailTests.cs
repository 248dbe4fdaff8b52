/*
 * Sends real mail through TDSmptClient to a local test SMTP server and reads back what arrived,
 * covering a full send, each failure path and address validation. The constructor sets the static
 * settings and then drops the singleton, so every test builds a fresh client from its own server's
 * port. Dispose drops it again and stops the server.
 */
namespace RaldaNo.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Mail;
    using System.Net.Sockets;
    using System.Text;
    using netDumbster.smtp;
    using Xunit;

    /// <summary>
    /// Sends through TDSmptClient to netDumbster's SMTP server on localhost. TDSmptClient is a
    /// singleton over static settings, so these tests stay in this one class and never run in
    /// parallel with each other.
    /// </summary>
    public class MailTests : IDisposable
    {
        /// <summary>
        /// Each test instance starts its own server; the constructor reads its port from the
        /// server.
        /// </summary>
        private readonly SimpleSmtpServer m_Server = SimpleSmtpServer.Start();

        public MailTests()
        {
            TDSmptClient.SMTPHost = "localhost";
            TDSmptClient.SMTPPort = m_Server.Configuration.Port;
            TDSmptClient.FromAddress = "app@example.com";
            TDSmptClient.FromName = "App";
            TDSmptClient.AdministratorEmail = "admin@example.com";
            // Dropping the instance after the settings change makes the next send build a client
            // from the new host and port.
            TDSmptClient.KillInstance();
        }

        public void Dispose()
        {
            TDSmptClient.KillInstance();
            m_Server.Stop();
        }

        [Fact]
        public void SendMail_ReachesTheServerWithAllRecipientsAndTheAttachment()
        {
            using (var attachment = new Attachment(new MemoryStream(Encoding.UTF8.GetBytes("file body")), "note.txt"))
            {
                // One To entry holding two ";"-separated addresses arrives as two recipients, as
                // checked below.
                Assert.True(TDSmptClient.SendMail("app@example.com", "App", new[] { "a@example.com;b@example.com" }, "Client", "Hello", "<b>body</b>",
                    true, Encoding.UTF8, new[] { attachment }, false, true, new[] { "reply@example.com" }, new[] { "cc@example.com" }, new[] { "bcc@example.com" }));
            }
            // LastError stays null after a successful send.
            Assert.Null(TDSmptClient.LastError);

            var mail = Assert.Single(m_Server.ReceivedEmail);
            Assert.Equal("Hello", mail.Subject);
            Assert.Equal("app@example.com", mail.FromAddress.Address);
            Assert.Equal(new[] { "a@example.com", "b@example.com" }, mail.ToAddresses.Select(a => a.Address));
            Assert.Equal("cc@example.com", Assert.Single(mail.CcAddresses).Address);
            Assert.Equal("bcc@example.com", Assert.Single(mail.BccAddresses).Address);
            Assert.Contains("reply@example.com", mail.Headers["Reply-To"]);
            Assert.Contains("note.txt", mail.Data);
        }

        [Fact]
        public void FailedSend_ReturnsFalse_KeepsLastError_AndMailsTheAdministrator()
        {
            // An empty recipient list with show errors off returns false and keeps an
            // ArgumentNullException. The administrator's notice is the only mail that arrives.
            Assert.False(TDSmptClient.SendMail(new string[0], "Nobody", "S", "x", null, false));
            Assert.IsType<ArgumentNullException>(TDSmptClient.LastError);

            var mail = Assert.Single(m_Server.ReceivedEmail);
            Assert.Equal("Could not send Email to Client: Nobody", mail.Subject);
            Assert.Equal("admin@example.com", Assert.Single(mail.ToAddresses).Address);
        }

        [Fact]
        public void FailedSend_WithShowErrors_Throws_AndWithoutAdminNotifyMailsNobody()
        {
            // With show errors on, the same failure throws a plain Exception naming the client.
            var ex = Assert.Throws<Exception>(() => TDSmptClient.SendMail(new string[0], "Nobody", "S", "x", null, true));
            Assert.Equal("Client: Nobody doesn't have email address", ex.Message);
            // The unparsable address gives a FormatException, and the extra false stops the
            // notice, so the one mail on the server is the notice from the first failed call.
            Assert.Throws<Exception>(() => TDSmptClient.SendMail(new[] { "not an address" }, "Bad", "S", "x", null, true, false));
            Assert.IsType<FormatException>(TDSmptClient.LastError);
            Assert.Single(m_Server.ReceivedEmail);

            // A port that nothing listens on.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            // Starting and then stopping a listener on port 0 yields a port number that nothing
            // listens on.
            closed.Start();
            TDSmptClient.SMTPPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            // Drop the client so that the next send uses the closed port.
            TDSmptClient.KillInstance();
            // The connection failure gives false and leaves an SmtpException in LastError.
            Assert.False(TDSmptClient.SendMail(new[] { "a@example.com" }, "Client", "S", "x", null, false));
            Assert.IsType<SmtpException>(TDSmptClient.LastError);
        }

        [Fact]
        public void IsValidEmailAddress_ChecksEveryPartOfTheList()
        {
            // Each ";"-separated part is validated, with spaces allowed around it; one part
            // without a top-level domain fails the whole list, and an empty string is invalid.
            Assert.True(TDSmptClient.IsValidEmailAddress("a@example.com; b.c@mail.example.de"));
            Assert.False(TDSmptClient.IsValidEmailAddress("a@example.com;b@example"));
            Assert.False(TDSmptClient.IsValidEmailAddress(""));
        }
    }
}
