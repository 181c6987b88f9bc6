namespace Valbeto.Registration
{
    /// <summary>
    /// Limits of the mail gateway from its licence ("MailGateway"); zero without one.
    /// </summary>
    public static class MailGateway
    {
        /// <summary>How many mailing lists may be active.</summary>
        public static int NumberOfLists
        {
            get
            {
                License l = LicenseStore.Get("MailGateway");
                return l != null ? l.GetInt("NumberOfLists") : 0;
            }
        }
    }
}
