using System.Net.Mail;

namespace TelleMex.SingleUserBlog.Common
{
    /// <summary>
    /// Mails the blog's administrator through the configured SMTP server.
    /// </summary>
    public static class Notifications
    {
        public static void NotifyAdministrator(string subject, string body)
        {
            using (SmtpClient client = new SmtpClient(Globals.SmtpMailServer))
            {
                client.Send(Globals.FromEmail, Globals.AdministratorEmail, subject, body);
            }
        }
    }
}
