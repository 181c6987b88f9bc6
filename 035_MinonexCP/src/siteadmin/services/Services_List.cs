/*
 * Shows the services of one site in a fliplist control. ServicesList sets up the columns in
 * OnInit: a Manage action keyed by ServiceID, an on/off status, the service name, its version and
 * icons for the service components. ServicesListData fills those columns by asking the current
 * provisioning engine for the site's information and adding one DataTable row per service. The
 * column keys given in OnInit ("ServiceID", "status", "ServiceName", "ServiceVersion",
 * "servicecomp") are the same strings as the DataTable columns built in GetData, so renaming one
 * side means renaming the other.
 */
namespace Minonex.CP.siteadmin.services
{
	using System;
	using System.Data;
	using System.Web.UI.WebControls;
	using Minonex.CP.Lib;
	using VirtualServiceInfo = Minonex.WVH.VirtualServiceInfo;
	using VirtualServiceComponentData = Minonex.WVH.VirtualServiceComponentData;
	using SiteInfo = Minonex.WVH.SiteInfo;
	using IProvEngine = Minonex.WVH.IProvEngine;
	using OUKey = Minonex.WVH.OUKey;
	using IVirtualServiceComponent = Minonex.WVH.ServiceFrontendPlugin.IVirtualServiceComponent;
	using ServiceComponentID = Minonex.WVH.ServiceComponentID;
	using ActionType = Minonex.Lib.UI.Fliplist.ActionType;

	/// <summary>
	/// This is a fliplist control to display the services the site has.
	/// </summary>
	internal class ServicesList : Minonex.Lib.UI.Fliplist.Fliplist
	{
		public ServicesList()
		{
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			this.ID = "services";
			Title = _("MSGID_23");  // Services
			ShowAlwaysAllItems = true;

			Minonex.Lib.UI.Fliplist.ActionsColumn c =
			    new Minonex.Lib.UI.Fliplist.ActionsColumn(
			        "ServiceID",
			        _("MSGID_892"));  // Manage

			// The edit action's command goes to ParentCommandHandler, with the row's ServiceID as
			// the key column.
			c.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.Edit);
			c.Command += new CommandEventHandler(ParentCommandHandler);

			this.AddColumn(c);

			// Add column for status
			Minonex.Lib.UI.Fliplist.StatusColumn statusColumn =
			    new Minonex.Lib.UI.Fliplist.StatusColumn(
			        "status",
			        _("MSGID_261"),  // Status
				Globals.LoginLevelData["IconPath"].ToString());

			statusColumn.StatusOnToolTip = _("MSGID_417");   // Service is turned on
			statusColumn.StatusOffToolTip  = _("MSGID_367"); // Service is turned off

			AddColumn(statusColumn);

			AddColumn("ServiceName",
				  _("MSGID_980"));  // Service Type

			AddColumn("ServiceVersion",
				  _("MSGID_537"));  // Version

			// In GetData this column receives a MinonexIconsList for each service.
			Minonex.Lib.UI.Fliplist.IconsColumn serviceCompIconsColumn =
				new Minonex.Lib.UI.Fliplist.IconsColumn ("servicecomp", _("MSGID_39"));

			AddColumn(serviceCompIconsColumn);
		}
	}




	/// <summary>
	///    Class for the data source of the Flip list (Fliplist_List)
	/// </summary>
	/// ServicesList Data for the site
	internal class ServicesListData : Minonex.Lib.DataSource
	{
		/// <summary>
		/// Site name used to build the OUKey for the provisioning engine lookup.
		/// </summary>
		private string _siteName;

		public ServicesListData(string siteName)
		{
			this._siteName = siteName;
		}

		/// <summary>
		/// Builds a table of the site's services with their versions, status
		/// and service component icons for display in the fliplist.
		/// </summary>
		protected override System.Data.DataView GetData()
		{
			// Every call queries the provisioning engine again; nothing is cached between calls.
			IProvEngine PVEngine = ConnectionManager.CurrentProvEngine();
			OUKey Key = new OUKey(_siteName);
			SiteInfo SInfo = PVEngine.GetSiteInfo(Key);

			VirtualServiceInfo[] VSInfo = SInfo.Services;

			// add datatable columns
			DataTable dt = new DataTable("Fliplist Data Table");
			dt.Columns.Add(new DataColumn("ServiceName", typeof(string)));
			dt.Columns.Add(new DataColumn ("ServiceVersion", typeof(string)));
			// Typed as int because it holds the numeric ServiceID.ID that the Manage action column
			// is keyed on.
			dt.Columns.Add(new DataColumn ("ServiceID", typeof(int)));
			dt.Columns.Add(new DataColumn ("servicecomp", typeof(string)));
			// Holds CurrentStatus, which the StatusColumn shows with the on or off tooltip.
			dt.Columns.Add(new DataColumn ("status", typeof(bool)));

			DataRow dr;
			foreach (VirtualServiceInfo myvsinf in VSInfo)
			{
				dr = dt.NewRow();
				// The display name goes through the same _ lookup used for the MSGID strings.
				dr["ServiceName"] = _(myvsinf.VirtualService.ServiceDisplayName);


				dr["ServiceVersion"] = myvsinf.VirtualService.ServiceDisplayVersion;
				dr["ServiceID"]      = myvsinf.VirtualService.ServiceID.ID;
				dr["status"] = myvsinf.VirtualService.CurrentStatus;

				Minonex.Lib.LocalLog.Info(string.Format("{0} {1}",
					_("MSGID_2DF7B9F4"),           // Retrieving the information for service
					_(myvsinf.VirtualService.ServiceDisplayName)));

				Minonex.Lib.UI.Fliplist.MinonexIconsList icons =
					new Minonex.Lib.UI.Fliplist.MinonexIconsList ();

				foreach (VirtualServiceComponentData vscd in myvsinf.VirtualServiceComponents)
				{
					ServiceComponentID compID = new ServiceComponentID(vscd.Name, vscd.Version);
					IVirtualServiceComponent component =
						Minonex.CP.services.ServiceManager.GetVirtualServiceComponent (vscd);
						// Components with no frontend component or no icon URL are skipped, so a
						// service can end up with an empty icon list.
						if (component != null && component.IconURL != null)
						{
							Minonex.Lib.LocalLog.Info ("  Adding icon for service component: " +
								component.IconURL);
							// Each icon is labelled with the component's display name and version,
							// for example "name 2.0".
							icons += new Minonex.Lib.UI.Fliplist.MinonexIcon (
								component.IconURL,
								string.Format ("{0} {1}", _(vscd.DisplayName), vscd.Version));
						}
				}
				dr["servicecomp"] = icons;

				dt.Rows.Add(dr);
			}

			// The view is unsorted and keeps the order of SInfo.Services; a site with no services
			// gives an empty table.
			return dt.DefaultView;
		}
	}
}
