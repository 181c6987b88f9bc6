using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using Valbeto.Common.Components;

namespace Valbeto.Registration
{
    /// <summary>
    /// What the installed licences allow. With no valid licence for a product every answer is the
    /// unlicensed one: nothing commercial, no values, no components, limits of zero.
    /// </summary>
    public static class Licensing
    {
        /// <summary>Valid licences by product name ("CommunityServer", "NewsGateway", ...).</summary>
        public static IDictionary<string, License> Licenses
        {
            get { return LicenseStore.Licenses; }
        }

        /// <summary>
        /// Verifies the licence text and installs it; throws LicenseException when it does not
        /// verify.
        /// </summary>
        public static void UpdateLicense(string licenseText)
        {
            LicenseStore.Install(licenseText);
        }

        /// <summary>
        /// How much of each licensed thing the site uses: NumberOfForums, NumberOfBlogs,
        /// NumberOfGalleries, NumberOfGroups and NumberOfUsers, counted in the site database. A
        /// count that cannot be made (no database) is left out.
        /// </summary>
        public static IDictionary<string, int> GetLicenseUsage()
        {
            Dictionary<string, int> usage = new Dictionary<string, int>();
            string connectionString = DataProvider.GetConnectionString();
            if (string.IsNullOrEmpty(connectionString))
                return usage;

            string owner = DataProvider.GetDatabaseOwner();
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    usage["NumberOfForums"] = CountSections(connection, owner, 0);
                    usage["NumberOfBlogs"] = CountSections(connection, owner, 1);
                    usage["NumberOfGalleries"] = CountSections(connection, owner, 2);
                    usage["NumberOfGroups"] = CountSections(connection, owner, 11);
                    using (SqlCommand command = new SqlCommand("SELECT COUNT(*) FROM [" + owner + "].cs_Users", connection))
                        usage["NumberOfUsers"] = Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch (SqlException) { }
            catch (InvalidOperationException) { }
            return usage;
        }

        private static int CountSections(SqlConnection connection, string owner, int applicationType)
        {
            using (SqlCommand command = new SqlCommand("SELECT COUNT(*) FROM [" + owner + "].cs_Sections WHERE ApplicationType = @ApplicationType", connection))
            {
                command.Parameters.AddWithValue("@ApplicationType", applicationType);
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        private static License Get(string product)
        {
            return LicenseStore.Get(product);
        }

        /// <summary>The community platform's licence.</summary>
        public static class CommunityServer
        {
            private const string Product = "CommunityServer";

            public static bool IsLicensed { get { return Get(Product) != null; } }

            public static bool IsCommercial
            {
                get { License l = Get(Product); return l != null && l.GetBool("IsCommercial"); }
            }

            public static ICollection<string> Keys
            {
                get { License l = Get(Product); return l != null ? l.Keys : (ICollection<string>)new string[0]; }
            }

            /// <summary>A value of the licence; throws KeyNotFoundException when there is none.</summary>
            public static T GetValue<T>(string key)
            {
                License l = Get(Product);
                if (l == null)
                    throw new KeyNotFoundException(string.Format("No {0} licence is installed, so it has no value '{1}'.", Product, key));
                return l.GetValue<T>(key);
            }

            public static bool IsComponentEnabled(string component)
            {
                License l = Get(Product);
                return l != null && l.IsComponentEnabled(component);
            }

            /// <summary>Whether the current request comes from this machine.</summary>
            public static bool IsLocal
            {
                get
                {
                    HttpContext context = HttpContext.Current;
                    return context != null && context.Request.IsLocal;
                }
            }

            public static bool HasExpiration
            {
                get { License l = Get(Product); return l != null && l.HasExpiration; }
            }

            public static DateTime Expires
            {
                get { License l = Get(Product); return l != null ? l.Expires : DateTime.MaxValue; }
            }

            /// <summary>The site shows the product branding unless its licence lifts it.</summary>
            public static bool DisplayBranding
            {
                get { License l = Get(Product); return l == null || !l.ContainsKey("DisplayBranding") || l.GetBool("DisplayBranding"); }
            }

            public static int NumberOfBlogs { get { return Limit("NumberOfBlogs"); } }
            public static int NumberOfForums { get { return Limit("NumberOfForums"); } }
            public static int NumberOfGalleries { get { return Limit("NumberOfGalleries"); } }
            public static int NumberOfGroups { get { return Limit("NumberOfGroups"); } }
            public static int NumberOfContentMirrors { get { return Limit("NumberOfContentMirrors"); } }

            private static int Limit(string key)
            {
                License l = Get(Product);
                return l != null ? l.GetInt(key) : 0;
            }
        }

        /// <summary>The mail gateway's licence.</summary>
        public static class MailGateway
        {
            public static int MaxEmailAddresses
            {
                get { License l = Get("MailGateway"); return l != null ? l.GetInt("MaxEmailAddresses") : 0; }
            }
        }

        /// <summary>The licence of the site's extended edition (LDAP, user seats).</summary>
        public static class Evolution
        {
            public static bool IsLicensed { get { return Get("Evolution") != null; } }

            public static int NumberOfSeats
            {
                get { License l = Get("Evolution"); return l != null ? l.GetInt("NumberOfSeats") : 0; }
            }
        }
    }
}
