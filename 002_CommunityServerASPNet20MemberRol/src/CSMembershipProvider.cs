/*
 * A membership provider built on SqlMembershipProvider that takes its application name from the
 * current site settings and records the configured connection string name.
 */
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Web.Security;

using CommunityServer.Components;


namespace CommunityServer.ASPNet20MemberRole {
	public class CSMembershipProvider : SqlMembershipProvider, IConnectionStringName  {
		private string connectionStringName;
		public string ConnectionStringName { get { return connectionStringName; } set { connectionStringName = value; } }

		public override string ApplicationName {
			get {
				string appName = CommunityServer.Components.CSContext.Current.SiteSettings.ApplicationName;

				// A null site setting falls back to the name held by the base provider; the setter
				// only updates that base value.
				if (appName == null)
					appName = base.ApplicationName;
                return appName;
			}
			set { base.ApplicationName = value; }
		}


		public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config) {
			// The config collection goes through this call before the connection string name is
			// read from it and before base.Initialize receives it.
			Valbeto.Components.DataProvider.GetConnectionString(config);
			connectionStringName = config["connectionStringName"];
			base.Initialize (name, config);
		}
	}
}
