using System.Configuration;

namespace Valbeto.Common.Components
{
    /// <summary>
    /// Database settings of the site: connection strings by name (connectionStrings section first,
    /// then appSettings) and the owner of the database objects.
    /// </summary>
    public class DataProvider
    {
        /// <summary>Name of the site's connection string.</summary>
        public const string DefaultConnectionStringName = "SiteSqlServer";

        /// <summary>appSettings key of the database owner; "dbo" when absent.</summary>
        public const string DatabaseOwnerKey = "SiteSqlServerOwner";

        protected DataProvider() { }

        public static string GetConnectionString()
        {
            return GetConnectionString(DefaultConnectionStringName);
        }

        /// <summary>
        /// The connection string stored under name, or null when there is none.
        /// </summary>
        public static string GetConnectionString(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            if (settings != null && !string.IsNullOrEmpty(settings.ConnectionString))
                return settings.ConnectionString;
            return ConfigurationManager.AppSettings[name];
        }

        public static string GetDatabaseOwner()
        {
            string owner = ConfigurationManager.AppSettings[DatabaseOwnerKey];
            return string.IsNullOrEmpty(owner) ? "dbo" : owner;
        }
    }
}
