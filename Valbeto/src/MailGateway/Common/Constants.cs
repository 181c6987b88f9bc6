namespace Valbeto.MailGateway.Common
{
    public static class Constants
    {
        /// <summary>Header in which the mail gateway's SMTP service puts its id of a received message.</summary>
        public const string SMTPServiceHeaderID = "X-Valbeto-MailGateway-ID";
    }
}
