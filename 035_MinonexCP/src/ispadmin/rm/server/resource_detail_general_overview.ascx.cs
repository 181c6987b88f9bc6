/*
 * Shows one resource's details as a read-only general form, a list of the service component
 * instances on that resource (or on its root server), and a service quota table. RenderCanvas
 * builds all three controls. InitializePage then fills the form and records the resource name and
 * id in login-level data. It depends on m_GeneralForm, which is only assigned in RenderCanvas.
 * Commands from the list's action column reach ServiceComponentInstanceAction, which redirects to
 * the instance's shortcuts page or stops or starts the instance. ServiceInstanceData fetches the
 * instance list once per data source and caches each instance's shortcut lookup.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using Action = Minonex.Lib.UI.Fliplist.Action;
using Minonex.CP;
using Minonex.CP.Web;
using Minonex.CP.Lib;
using Minonex.CP.Lib.UI;
using Minonex.CP.services;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.ResourceManager;

namespace Minonex.CP.ispadmin.rm.server
{
	[SecRoleAccess(SecondaryLoginRole.ISPAdmin)]
	public class resource_detail_general_overview : SingleServerPage
	{
		/// <summary>
		/// Calls LoadForm on the form created in RenderCanvas, so it needs RenderCanvas to have run
		/// first, or m_GeneralForm is null.
		/// </summary>
		protected override void InitializePage()
		{
			this.m_GeneralForm.LoadForm(Resource);
			Globals.LoginLevelData["ServerName"] = Resource.name;
			Globals.LoginLevelData["selectedResourceID"] = Resource.id;
		}

		protected override void RenderCanvas(ref Html html)
		{
			try
			{
				ResourceSingularToolbar toolbar = new ResourceSingularToolbar(Resource);
				base.SetDiveInToolbar(toolbar);
				this.m_GeneralForm = new ResourceGeneralForm((int)Resource.poolId);
				this.HelpId = "resource_details";

				// create the form table
				this.m_GeneralForm.Mode = FormTableMode.Read;
				this.m_GeneralForm.HasButtons = false;
				this.m_GeneralForm.Title = _("MSGID_270");

				html += m_GeneralForm;
				html += HtmlUtil.Br();

				this.servicelist = new ServiceInstanceFliplist();
				// A resource without a root lists its own instances. Otherwise the list is taken
				// from the root server, through a ResourceData that carries only the root id.
				if(Resource.rootId == null)
				{
					this.servicelist.DataSource = new ServiceInstanceData(Resource);
				}
				else
				{
					ResourceData serverData = new ResourceData();
					serverData.id = (int)Resource.rootId;
					this.servicelist.DataSource = new ServiceInstanceData(serverData);
				}
				( this.servicelist.DataSource as ServiceInstanceData).ServerID = this.ServerID;
				this.servicelist.Command += new CommandEventHandler(this.ServiceComponentInstanceAction);

				// A single-row, single-cell table wraps the list so it gets a titled frame like
				// the other sections.
				MinonexTable table = new MinonexTable();
				table.TitleRow.Text = _("MSGID_39");
				TableRow tr0 = new TableRow();
				table.Rows.Add(tr0);	
				TableCell td = new TableCell();
				tr0.Cells.Add(td);
				td.CssClass = "tableContent-middleColumn";
				td.Controls.Add(this.servicelist);
				html += table;
				html += HtmlUtil.Br();

				ResourceServiceQuotaTable	quotaTable = new ResourceServiceQuotaTable(this.ResourceDetails);
				// Non-ISP logins see the quota table without its real limits.
				if (!Globals.IsISP)
				{
					quotaTable.ShowRealLimits = false;
				}
				// The quota table and its spacing break are emitted only when it has content.
				if (!quotaTable.IsEmpty)
				{
					html += quotaTable;
					html += HtmlUtil.Br();
				}
			}
			catch (Exception exc)
			{
				// Any failure while building the page is rethrown as InternalErrorException with a
				// localized message, keeping the original as the inner exception.
				throw new InternalErrorException(_("MSGID_801"), exc);
			}
		}

		/// <summary>
		/// CommandArgument must be a boxed int, the instance's service component ID from the sckey
		/// column; anything else makes the cast throw. Unknown command names fall through the
		/// switch and do nothing.
		/// </summary>
		protected void ServiceComponentInstanceAction(object sender, CommandEventArgs e)
		{
			int id = (int)e.CommandArgument;
			ServiceComponentKey scikey = new ServiceComponentKey(id);

			switch (e.CommandName)
			{
				// Stores the server and the instance key in login-level data before redirecting,
				// so the shortcuts page can find them without query parameters.
				case "overview":
					Globals.LoginLevelData["SelectedResourceID"] = this.ServerID;
					Globals.LoginLevelData["SelectedServiceComponentID"] = scikey;
					Response.Redirect(Globals.ISPAdminPath + "/svc-comp-inst/shortcuts.aspx");
					return;
				// Stopping and starting follow the same steps: call the provisioning engine, then
				// invalidate the list and refresh the form's pool info. The last two steps run
				// only if the engine call did not throw. A failure becomes a page error message
				// rather than an exception.
				case "suspendresume?suspend":
				{
					try
					{
						ProvEngine.StopServiceComponentInstance(new ResourceData(this.ServerID), scikey);
						servicelist.InvalidateCache();
						this.m_GeneralForm.UpdatePoolInfo(Resource);
					}
					catch (Exception exception)
					{
						this.SetErrorMessage(_("MSGID_636"), exception);
					}
				}
					break;
				case "suspendresume?resume":
				{
					try
					{
						ProvEngine.StartServiceComponentInstance(new ResourceData(this.ServerID), scikey);
						servicelist.InvalidateCache();
						this.m_GeneralForm.UpdatePoolInfo(Resource);
					}
					catch (Exception exception)
					{
						this.SetErrorMessage(_("MSGID_642"), exception);
					}
				}
					break;
			}
		}

		/// <summary>
		/// Assigned in RenderCanvas and used by InitializePage and by the suspend and resume
		/// handlers.
		/// </summary>
		protected ResourceGeneralForm m_GeneralForm;
		private ServiceInstanceFliplist	servicelist;
	}

	/// <summary>
	/// This class represents a fliplist of services.
	/// </summary>
	class ServiceInstanceFliplist : Fliplist 
	{
		/// <summary>
		/// The status column reads IconPath from login-level data, so that entry must exist or
		/// ToString throws.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Always show all items
			ShowAlwaysAllItems = true;

			StatusColumn statusCol = new StatusColumn("Status", _("MSGID_261"), Globals.LoginLevelData["IconPath"].ToString());
			statusCol.StatusOnToolTip = _("MSGID_992");
			statusCol.StatusOffToolTip = _("MSGID_283");
			AddColumn(statusCol);
			// The name links to the row's overviewurl as it is, with format "{0}" and no URL
			// encoding. The link is gated by the hasShortcuts field.
			HLinkColumn column = new HLinkColumn ("hasShortcuts", "name", _("MSGID_1035"));
			column.EncodeUrl = false;
			column.DataNavigateUrlField = "overviewurl";
			column.DataNavigateUrlFormatString = "{0}";
			AddColumn (column, true, true, false);
			AddColumn("version", _("MSGID_537"), false, false, false);
			// The actions column, and with it every command the page handles, is added only for
			// Systems logins.
			if (Globals.IsSystems)
			{
				ActionsColumn actions = new ActionsColumn ("sckey", _("MSGID_892"));
				actions.Actions += new Action ("hasShortcuts", ActionType.S);

				// On an appliance the start/stop action also depends on the row's isstartable
				// flag. Otherwise it depends only on Status.
				if (Globals.IsAppliance)
				{
					actions.Actions += new Action ("isstartable", "Status", ActionType.D , _("MSGID_2C207A27"), _("MSGID_39C22492"));
				}
				else
				{
					actions.Actions += new Action ("Status", ActionType.D , _("MSGID_188"), _("MSGID_407"));
				}
				actions.Command += new CommandEventHandler (this.ParentCommandHandler);
				AddColumn (actions);
			}
		}
	}

	class ServiceInstanceData : DataSource
	{
		public ServiceInstanceData(ResourceData resource)
		{
			this._resourcedata = resource;
		}	

		/// <summary>
		/// Write-only. The flag separates "never set" from a set value, so GetData can fall back to
		/// WWPGlobals.DefaultServerID.
		/// </summary>
		public int ServerID
		{
			set
			{
				this.serverid = value;
				this.isServerIDSet = true;
			}
		}

		/// <summary>
		/// Builds one row per instance with the seven columns the fliplist binds to. If loading
		/// failed, the table is empty.
		/// </summary>
		protected override System.Data.DataView GetData()
		{		
			// get the list of service component instances
			ServiceComponentInstanceData[] data = this.SCIList;
			System.Data.DataTable tbl = new System.Data.DataTable("Fliplist Data Table");
			tbl.Columns.Add(new System.Data.DataColumn("name", typeof(string)));
			tbl.Columns.Add(new System.Data.DataColumn("version", typeof(string)));
			tbl.Columns.Add(new System.Data.DataColumn("sckey", typeof(int)));
			tbl.Columns.Add(new System.Data.DataColumn("hasShortcuts", typeof(bool)));
			tbl.Columns.Add(new System.Data.DataColumn("isstartable", typeof(bool)));
			tbl.Columns.Add(new System.Data.DataColumn("overviewurl", typeof(string)));
			tbl.Columns.Add("Status", typeof(bool));
			foreach(ServiceComponentInstanceData scidata in data)
			{
				System.Data.DataRow row = tbl.NewRow();
				// The instance's display name is passed through localization before display.
				row["name"] = _(scidata.DisplayName);
				row["version"] = scidata.DisplayVersion;
				row["sckey"] = scidata.ServiceComponentID.ID;

				// hasShortcuts is called twice per row; the second call is answered from
				// hasShortcutsTable.
				row["hasShortcuts"] = this.hasShortcuts(scidata);
				row["isstartable"] = scidata.IsStartable;
				row["Status"] = scidata.Status;
				if(this.hasShortcuts(scidata))
				{
					// Example: with ServerID 5 and sckey 12, the URL ends in
					// "/svc-comp-inst/shortcuts.aspx?SelectedResourceID=5&SelectedServiceComponentID=12".
					if(isServerIDSet)
					{	row["overviewurl"] = String.Format(Globals.ISPAdminPath + "/svc-comp-inst/shortcuts.aspx?SelectedResourceID={0}&SelectedServiceComponentID={1}", serverid, row["sckey"]);}
					else
					{	row["overviewurl"] = String.Format(Globals.ISPAdminPath + "/svc-comp-inst/shortcuts.aspx?SelectedResourceID={0}&SelectedServiceComponentID={1}", WWPGlobals.DefaultServerID, row["sckey"]);}
				}
				else
				{
					row["overviewurl"] = "";
				}
				tbl.Rows.Add(row);
			}
			return tbl.DefaultView;
		}
	

		/// <summary>
		/// Caches results by service component instance ID, which is a different ID from the sckey
		/// column. False results are cached too, so each instance is looked up at most once. A
		/// missing instance, or a null or empty ShortcutURLs array, yields false.
		/// </summary>
		private bool hasShortcuts(ServiceComponentInstanceData scidata)
		{
			int id = scidata.ServiceComponentInstanceID.ID;
			if (hasShortcutsTable.Contains(id))
			{
				return (bool)hasShortcutsTable[id];
			}
			
			bool hasURLs = false;
			IServiceComponentInstance sErrorPageNavigation = ServiceManager.GetServiceComponentInstance(scidata);
			if (sErrorPageNavigation != null)
			{
				// Make sure the backend returned an array of URLs			
				if (sErrorPageNavigation.ShortcutURLs != null && sErrorPageNavigation.ShortcutURLs.Length > 0)
				{
					hasURLs = true;
				}
			}

			hasShortcutsTable[id] = hasURLs;
			return hasURLs;
		}

		/// <summary>
		/// On failure, sets an error message and returns an empty array. SCIList then caches that
		/// array and does not retry, and GetData produces an empty table instead of throwing.
		/// </summary>
		protected ServiceComponentInstanceData[] LoadData()
		{
			try
			{
				IProvEngineConn m_PEConn = ConnectionManager.CurrentProvEngine();
				return m_PEConn.GetServiceComponentInstanceList(this._resourcedata);
			}
			catch(Exception e)
			{
				SetErrorMessage(_("MSGID_918"), e); // "Unable to retrieve service components."
				return new ServiceComponentInstanceData[] {};
			}
		}

		/// <summary>
		/// Loads the list on first access only; later calls reuse the same array.
		/// </summary>
		private ServiceComponentInstanceData[] SCIList
		{
			get
			{
				if (_scilist == null)
				{
					_scilist = LoadData();
				}
				return _scilist;
			}
		}

		private Hashtable	hasShortcutsTable = new Hashtable ();
		private ResourceData _resourcedata;
		private ServiceComponentInstanceData[] _scilist;
		private int serverid;
		private bool isServerIDSet;
	}
}
