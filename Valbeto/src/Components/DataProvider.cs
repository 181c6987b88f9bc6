using System.Collections.Specialized;

namespace Valbeto.Components
{
    /// <summary>
    /// The site's database settings under the older Valbeto.Components name (see
    /// Valbeto.Common.Components.DataProvider), plus the form the membership providers use.
    /// </summary>
    public class DataProvider : Valbeto.Common.Components.DataProvider
    {
        protected DataProvider() { }

        /// <summary>
        /// Resolves the connection string of a provider's settings: the name given by its
        /// connectionStringName (the site's connection string when absent, which is then filled in
        /// so the base provider finds it).
        /// </summary>
        public static string GetConnectionString(NameValueCollection config)
        {
            string name = config["connectionStringName"];
            if (string.IsNullOrEmpty(name))
            {
                name = DefaultConnectionStringName;
                config["connectionStringName"] = name;
            }
            return GetConnectionString(name);
        }
    }
}
