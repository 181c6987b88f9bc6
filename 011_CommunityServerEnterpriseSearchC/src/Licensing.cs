namespace CommunityServer.EnterpriseSearch.Components
{
    using Valbeto.Registration;

    /// <summary>
    /// The enterprise search's licence: a licence of the product "EnterpriseSearch" among the
    /// site's licences.
    /// </summary>
    public class Licensing
    {
        private Licensing()
        {
        }

        public static bool IsEnterpriseSearchLicensed
        {
            get { return Valbeto.Registration.Licensing.Licenses.ContainsKey("EnterpriseSearch"); }
        }

        /// <summary>
        /// Throws a LicenseException when the site holds no valid enterprise search licence.
        /// </summary>
        public static void ValidateEnterpriseSearchLicense()
        {
            if (!IsEnterpriseSearchLicensed)
                throw new LicenseException("No valid EnterpriseSearch licence is installed.");
        }
    }
}
