using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Web.Management;
using System.Web.Security;
using Valbeto.Components;

namespace CommunityServer.ASPNet20MemberRole
{
	/// <summary>
	/// RoleProvider derived from System.Web.Security.SqlRoleProvider, to override the ApplicationName calling order.
	/// Community Server needs the SiteSettings (ie. ApplicationName) to be determined first before anything else.
	/// </summary>
	public class CSRoleProvider : SqlRoleProvider, CommunityServer.Components.IConnectionStringName
	{
		string connectionStringName;

		public string ConnectionStringName
		{
			get { return this.connectionStringName; }
			set { this.connectionStringName = value; }
		}

		/// <summary>
		/// Retrieves the SiteSettings.ApplicationName first before retrieving the default (the parent's) application name.
		/// </summary>
		public override string ApplicationName
		{
			// The site's application name is preferred, so role data stays separated per site. The
			// configured name is used only when the site setting is null; an empty string is still
			// taken as the site's name.
			get { return CommunityServer.Components.CSContext.Current.SiteSettings.ApplicationName ?? base.ApplicationName; }
			// The setter changes only the base value, so it has no effect while the site setting
			// is non-null.
			set { base.ApplicationName = value; }
		}

		public override void Initialize(string name, NameValueCollection config)
		{
			// This call must come before the connection string name is read, because
			// base.Initialize removes known keys from config.
			Valbeto.Components.DataProvider.GetConnectionString(config);
			this.connectionStringName = config["connectionStringName"];
			base.Initialize(name, config);
		}

	}
}
