/*
 * Shows a reseller's dedicated servers and its per-service capacity, and lets the viewer filter
 * both by service and by pool. RenderCanvas creates the dropdowns, the server list and the quota
 * panel, and InitializePageData fills the dropdowns; OnLoad calls EnsureChildControls so that
 * these controls exist before it reads the current selection through SelectedServiceID and
 * SelectedPoolID. The last chosen service and pool live in Globals.LoginLevelData through
 * ServiceID and PoolID, and ReadQueryString overwrites them from the query string, so a selection
 * carries over from one request to the next. Capacity, Pools and the two service dictionaries are
 * loaded once per page instance and cached in fields. DedicatedServersDataSource turns the
 * provisioning engine's resource list into the table the Fliplist binds to, and
 * RevokeDedicatedServer handles that list's remove action.
 */
using System;
using System.Collections;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.CP.ispadmin.rm;
using ResourceState = Minonex.CP.ispadmin.rm.ResourceDataAccessor.ResourceState;

namespace Minonex.CP.ispadmin.reseller
{
	[ SecRoleAccess(SecondaryLoginRole.Manager | SecondaryLoginRole.Reseller) ]
	public partial class resources : ResellerBasePage
	{
		/// <summary>
		/// Cached result of Capacity, fetched once per page instance for the pool that is selected
		/// at the time.
		/// </summary>
		private ResellerServiceInfo[] _capacity = null;
		private PoolData[] _Pools = null;
		/// <summary>
		/// Service ID string to that service's QuotaGroupDetails[]; filled together with
		/// _ServicesNameDictionary by ServicesQuotaGroups.
		/// </summary>
		private IDictionary _ServicesQuotaGroups = null;
		private IDictionary _ServicesNameDictionary = null;
		/// <summary>
		/// Created in RenderCanvas only when Globals.HasServices is set, so every use of it checks
		/// that flag first.
		/// </summary>
		private DropDownList _serviceSelection;
		private DropDownList _poolSelection;
		private Fliplist _dedicated_server_list;
		private Panel _quotaArea;
		/// <summary>
		/// Fills the dropdowns that RenderCanvas created, which means RenderCanvas must already
		/// have run.
		/// </summary>
		protected override void InitializePageData()
		{
			if(Globals.HasServices)
			{
				// The "all" item comes first, and SelectedServiceID maps the value "all" to null,
				// meaning no service filter.
				_serviceSelection.Items.Add(new ListItem(_("MSGID_236"), "all"));
				// var is used to check whether the dropdown list is already populated
				// from the request
				string selectedID = this.ServiceID;

				foreach(ResellerServiceInfo service in this.ResellerInfo.Services)
				{
					string listText = FormatServiceName(
						_(service.Service.ServiceDisplayName), service.Service.ServiceVersion);
					ListItem item = new ListItem(listText, service.Service.ServiceID.ID.ToString());
					_serviceSelection.Items.Add(item);

					// selectedID is cleared after the first match, so at most one item is marked
					// selected even if two items share a value.
					if(selectedID != null && selectedID == item.Value)
					{
						item.Selected = true;
						selectedID = null;
					}
				}
			}

			if(Globals.HasPools)
			{
				_poolSelection.Items.Add(new ListItem(_("MSGID_277"), "all"));
				// var is used to check whether the dropdown list is already populated
				// from the request
				string selectedID = this.PoolID;

				foreach(PoolData pool in this.Pools)
				{
					ListItem newListItem = new ListItem(pool.name, pool.id.ToString());
					_poolSelection.Items.Add(newListItem);

					if(selectedID != null && selectedID == newListItem.Value)
					{
						newListItem.Selected = true;
						selectedID = null;
					}
				}
			}

			if(!Globals.IsAppliance)
			{
				// Unfiltered data source; OnLoad replaces it with one built from the current
				// selection.
				_dedicated_server_list.DataSource = new DedicatedServersDataSource(this.ResellerInfo.Reseller.OUID,
					this.ServiceNameDictionary);
			}
		}

		override protected void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Makes sure the dropdowns, the list and _quotaArea exist before the selection is read
			// and the panel is filled.
			EnsureChildControls();

			if(!Globals.IsAppliance)
			{
				string formatUrl = "reseller_add_server.aspx?serviceID={0}&poolID={1}&resellerName={2}";
				// "all" becomes an empty query value: with service "all", pool "7" and reseller
				// "r1", the link is reseller_add_server.aspx?serviceID=&poolID=7&resellerName=r1.
				string serviceID = (this.SelectedServiceID == "all")? "" : this.SelectedServiceID;
				string poolID = (this.SelectedPoolID == "all") ? "" : this.SelectedPoolID;
				string addUrl = String.Format(formatUrl, serviceID, poolID, HtmlUtil.UrlEncode(this.ResellerName));

				_dedicated_server_list.GlobalActions.Add(new ToolbarLink(_("MSGID_26"), addUrl));
				_dedicated_server_list.DataSource = CreateDataSource();
			}

			string selectedServiceID = this.SelectedServiceID;
			// True when a specific pool is chosen, and also whenever pools are off, because
			// SelectedPoolID then returns the default pool ID; this decides whether the capacity
			// links carry a poolID.
			bool selectedPoolID = (this.SelectedPoolID != null);
			bool firstServiceInfo = true;
			foreach(ServiceInfo servInfo in this.AvailableServices)
			{
				// A null selection means "all services", so no service is skipped.
				if(selectedServiceID != null)
				{
					if(servInfo.ServiceID.ID.ToString() != selectedServiceID)
						continue;
				}

				// Capacity is the same cached array for every service in this loop.
				SpecialServiceInfo_QuotaTable quotaTable = new SpecialServiceInfo_QuotaTable(servInfo, this.Capacity);

				quotaTable.ShowUsage = true;
				quotaTable.ShowSold = true;

				// The Available column is shown only when N-level resellers are enabled.
				if(!ResellerAdminGlobals.HasNLevelResellers)
				{
					quotaTable.ShowAvailable = false;
				}
				else
				{
					quotaTable.ShowAvailable = true;
				}

				// Services that have no quota rows get neither buttons nor a table. A Br is added
				// before every table except the first, so the tables are separated without a
				// leading gap.
				if(!quotaTable.IsEmpty)
				{
					if(firstServiceInfo)
					{
						firstServiceInfo = false;
					}
					else
					{
						_quotaArea.Controls.Add(Minonex.Lib.UI.HtmlUtil.Br());
					}
					AddCapacityButtons(_quotaArea, servInfo.ServiceID, selectedPoolID);
					_quotaArea.Controls.Add(Minonex.Lib.UI.HtmlUtil.Br());
					_quotaArea.Controls.Add(quotaTable);
				}
			}
		}

		/// <summary>
		/// Looks up the engine's full ServiceInfo for each service the reseller has, keeping the
		/// reseller's order; each read queries the engine again.
		/// </summary>
		protected ServiceInfo[] AvailableServices
		{
			get
			{
				ArrayList servArray = new ArrayList();
				IProvEngineConn IPV = ConnectionManager.CurrentProvEngine();

				ServiceInfo[] servList = IPV.GetServiceInfoList();
				IDictionary servDict = new Hashtable();
				foreach (ServiceInfo serv in servList)
				{
					// Indexed by numeric service ID so that each reseller service can be matched
					// without a nested search.
					servDict[serv.ServiceID.ID] = serv;
				}

				foreach (ResellerServiceInfo servInfo in this.ResellerInfo.Services)
				{
					ServiceInfo serv = servDict[servInfo.ServiceID.ID] as ServiceInfo;

					servArray.Add(serv);
				}

				return servArray.ToArray(typeof(ServiceInfo)) as ServiceInfo[];
			}
		}

		/// <summary>
		/// Adds add-capacity and revoke-capacity links for one service. When enabled is set, the
		/// query also carries the selected pool: for reseller "r1", service 3 and pool 7 it gives
		/// ?resellerName=r1&amp;serviceID=3&amp;poolID=7.
		/// </summary>
		protected void AddCapacityButtons(Control panel, ServiceKey serviceID, bool enabled)
		{
			string capacityQuery;
			if(enabled)
			{
				capacityQuery = String.Format("?resellerName={0}&serviceID={1}&poolID={2}",
					HtmlUtil.UrlEncode(ResellerName), serviceID.ID, this.SelectedPoolID);
			}
			else
			{
				capacityQuery = String.Format("?resellerName={0}&serviceID={1}",
					HtmlUtil.UrlEncode(ResellerName), serviceID.ID);
			}

			IEToolbar newToolbar = new IEToolbar();
			newToolbar.AddItem(_("MSGID_649"), "reseller_add_capacity.aspx" + capacityQuery, "increase_limits");
			newToolbar.AddItem(_("MSGID_344"), "reseller_revoke_capacity.aspx" + capacityQuery, "decrease_limits");
			panel.Controls.Add(newToolbar);
			panel.Controls.Add(Minonex.Lib.UI.HtmlUtil.Br());
		}

		/// <summary>
		/// Builds the controls in display order: service filter, pool filter, refresh button,
		/// server list (not on appliances), then the right-aligned quota panel that OnLoad fills.
		/// </summary>
		protected override void RenderCanvas()
		{
			Html html = new Html();

			if(Globals.HasServices)
			{
				_serviceSelection = new DropDownList();
				html += new EncLabel(_("MSGID_980") + ":");
				html += HtmlUtil.nbsp();
				html += _serviceSelection;
				html += HtmlUtil.nbsp(3);
			}

			if(Globals.HasPools)
			{
				_poolSelection = new DropDownList();
				html += new EncLabel(_("MSGID_617") + ":");
				html += HtmlUtil.nbsp();
				html += _poolSelection;
				html += HtmlUtil.nbsp(3);
			}

			// A refresh button is only needed when at least one filter dropdown is shown.
			if(Globals.HasServices || Globals.HasPools)
			{
				Button refreshButton = new Button();
				refreshButton.Text = _("MSGID_529");
				refreshButton.Command += new CommandEventHandler(this.RefreshButton_Command);
				html += refreshButton;
				html += HtmlUtil.Br(2);
			}

			if(!Globals.IsAppliance)
			{
				_dedicated_server_list = CreateDedicatedServerList();
				html += _dedicated_server_list;
				html += HtmlUtil.Br();
			}

			_quotaArea = new Panel();
			_quotaArea.HorizontalAlign = HorizontalAlign.Right;
			html += _quotaArea;

			if(Globals.IsAppliance)
				HelpId = "about_resource_limits";

			this.SetHtml(html);
		}

		/// <summary>
		/// Rebinds the list to the current dropdown selection and jumps back to the first page,
		/// because the old page index may not exist in the new result.
		/// </summary>
		protected void RefreshButton_Command(object sender, CommandEventArgs e)
		{
			_dedicated_server_list.DataSource = CreateDataSource();
			_dedicated_server_list.ResetPageIndex();
			_dedicated_server_list.UpdateData();
		}

		protected Fliplist CreateDedicatedServerList()
		{
			// The ResourceID column holds the parent resource ID, so these links open the parent
			// resource.
			string serverLinkFormat = Globals.ISPAdminPath +  "/rm/server/resource_overview.aspx?ResourceID={0}";
			string serverEditFormat = Globals.ISPAdminPath +  "/rm/server/resource_edit.aspx?ResourceID={0}";

			Fliplist list = new Fliplist();
			list.Title = _("MSGID_197");
			// Sets the page's help ID as a side effect of building the list.
			HelpId = "overview_organization_resources";
			list.NoItemsText = _("MSGID_397");


			HLinkColumn nameColumn = new HLinkColumn("ResourceName", _("MSGID_983"));
			nameColumn.DataNavigateUrlField = "ResourceID";
			nameColumn.DataNavigateUrlFormatString = serverLinkFormat;
			list.AddColumn(nameColumn, true, true, false);

			list.AddColumn("Service", _("MSGID_982"));
			list.AddColumn("ResourceState", _("MSGID_699"));

			// Set up the revoke/undelegate button
			ActionsColumn revokeActionsColumn = new ActionsColumn("ResourceID", _("MSGID_892"));
			revokeActionsColumn.Actions += new ActionLink(ActionType.View, serverLinkFormat);

			if(Globals.IsSystems)
			{
				revokeActionsColumn.Actions += new ActionLink(ActionType.Edit, serverEditFormat);
			}

			// The remove action is tied to the isFree column and passes the row's ChildResourceID
			// as its command argument.
			Minonex.Lib.UI.Fliplist.Action removeAction = new Minonex.Lib.UI.Fliplist.Action("isFree", ActionType.Remove);
			removeAction.DataField = "ChildResourceID";
			removeAction.ConfirmationMsg = _("MSGID_2FE64238");
			revokeActionsColumn.Actions += removeAction;
			revokeActionsColumn.Command += new CommandEventHandler(this.RevokeDedicatedServer);

			revokeActionsColumn.ItemStyle.Width = new Unit(120, UnitType.Pixel);
			list.AddColumn(revokeActionsColumn);

			return list;
		}

		protected void RevokeDedicatedServer(object sender, CommandEventArgs e)
		{
			// The actions column raises commands for all of its actions; only "remove" is handled
			// here.
			if(e.CommandName != "remove") { return; }
			try
			{
				// The argument is the row's ChildResourceID. That resource is fetched, and its own
				// childId is the resource that gets undelegated: a row with ChildResourceID "42"
				// whose resource has childId 57 undelegates resource 57.
				string resIDtoRemove = e.CommandArgument as String;
				int resID = int.Parse(resIDtoRemove);
				ResourceData resSrch = new ResourceData(resID);
				IProvEngineConn IPV = ConnectionManager.CurrentProvEngine();

				// Get info on the child
				ResourceDetails resDet = IPV.GetResource(resSrch, false);

				// Set up the rest of child id
				ResourceData resToRevoke = new ResourceData((int)resDet.Resource.childId);

				// Then take it back
				IPV.UndelegateResource(resToRevoke);

				// Reloads the same URL so the list shows the change; false lets the current
				// request finish instead of ending it at once.
				Response.Redirect(this.Request.RawUrl, false);
			}
			catch(Exception ex)
			{
				// A bad ID or an engine failure is shown as a page error rather than being thrown.
				string errorMsg = _("MSGID_860");
				this.SetErrorMessage(errorMsg, ex);
			}

		}


		/// <summary>
		/// Builds a data source for the current dropdown selection; quotaGroups stays null when all
		/// services are selected, which disables the quota-group filter.
		/// </summary>
		protected DedicatedServersDataSource CreateDataSource()
		{
			QuotaGroupDetails[] quotaGroups = null;

			string selectedService = this.SelectedServiceID;
			if(selectedService != null)
			{
				// Null when the selected service is not among the active services, which also
				// disables the filter.
				quotaGroups = ServicesQuotaGroups[selectedService] as QuotaGroupDetails[];
			}

			return new DedicatedServersDataSource(this.ResellerInfo.Reseller.OUID,
				this.ServiceNameDictionary, quotaGroups, this.SelectedPoolID);
		}

		protected override void ReadQueryString()
		{
			// Query values replace the stored selection only when they are present, so a plain
			// page load keeps the previous choice.
			base.ReadQueryString();

			if(Request["serviceID"] != null)
				ServiceID = Request["serviceID"];
			if(Request["poolID"] != null)
				PoolID = Request["poolID"];
		}

		protected string FormatServiceName(string name, string version)
		{
			return String.Format(_("MSGID_696"), HtmlUtil.Encode(name), version);
		}

		/// <summary>
		/// Stored at login level rather than in the page, so the choice persists between requests
		/// and pages.
		/// </summary>
		protected string ServiceID
		{
			get
			{
				return Globals.LoginLevelData["selectedServiceID"] as String;
			}
			set
			{
				Globals.LoginLevelData["selectedServiceID"] = value;
			}
		}

		protected string PoolID
		{
			get
			{
				return Globals.LoginLevelData["selectedPoolID"] as String;
			}
			set
			{
				Globals.LoginLevelData["selectedPoolID"] = value;
			}
		}

		/// <summary>
		/// Without pools, or with "all" selected, pool stays null and the engine is asked for the
		/// reseller's capacity without a pool.
		/// </summary>
		protected ResellerServiceInfo[] Capacity
		{
			get
			{
				if(_capacity == null)
				{
					RoleData role = new RoleData(this.ResellerInfo.Reseller.RoleID);

					PoolData pool = null;
					if(Globals.HasPools)
					{
						string selectedPool = this.SelectedPoolID;
						if(selectedPool != null)
						{
							try
							{
								// A value that is not a number becomes an InternalErrorException
								// carrying the pool value in its message.
								pool = new PoolData(int.Parse(selectedPool));
							}
							catch(Exception e)
							{
								string errorMsg = String.Format(_("MSGID_802"), selectedPool);
								throw new InternalErrorException(errorMsg, e);
							}
						}
					}

					IProvEngineConn IPV = ConnectionManager.CurrentProvEngine();
					_capacity = IPV.GetResellerCapacity(this.ResellerInfo.Reseller.OUID, pool);
				}

				return _capacity;
			}
		}

		/// <summary>
		/// Without the service dropdown, the first service of the reseller is used, or null when
		/// the reseller has none.
		/// </summary>
		protected string SelectedServiceID
		{
			get
			{
				if(Globals.HasServices)
				{
					this.EnsureChildControls();
					ListItem item = _serviceSelection.SelectedItem;
					if(item != null && item.Value != "all")
					{
						return item.Value;
					}
					else
					{
						return null;
					}
				}
				else
				{
					if(this.ResellerInfo.Services.Length == 0) { return null; }
					return this.ResellerInfo.Services[0].ServiceID.ID.ToString();
				}
			}
		}

		protected string SelectedPoolID
		{
			get
			{
				if(Globals.HasPools)
				{
					this.EnsureChildControls();
					ListItem item = _poolSelection.SelectedItem;
					if(item != null && item.Value != "all")
					{
						return item.Value;
					}
					else
					{
						return null;
					}
				}
				else
				{
					// Without pools there is no "all" case: the default pool ID is always
					// returned.
					return WWPGlobals.DefaultPoolID.ToString();
				}
			}
		}

		/// <summary>
		/// Cached after the first call, so the list is fetched once per page instance; any failure
		/// is wrapped in InternalErrorException.
		/// </summary>
		protected PoolData[] Pools
		{
			get
			{
				try
				{
					if(_Pools == null)
					{
						// sort by poolname; limit to 100
						SearchObject search = new SearchObject();
						search.Limit = 100;
						search.OrderBy.Add(new SearchOrder("PoolName", true));

						IProvEngineConn IPV = ConnectionManager.CurrentProvEngine();
						PoolDataList poolList = IPV.ListPools(search);
						_Pools = poolList.items;
					}

					return _Pools;
				}
				catch(Exception e)
				{
					throw new InternalErrorException(_("MSGID_1133"), e);
				}
			}
		}

		/// <summary>
		/// Builds both lookups in one pass over the active services: service ID to quota groups
		/// here, and quota group ID to formatted service name in _ServicesNameDictionary.
		/// </summary>
		protected IDictionary ServicesQuotaGroups
		{
			get
			{
				if(_ServicesQuotaGroups == null)
				{
					ServiceInfo[] servInfos = services.ServiceHelper.GetActiveServices();
					_ServicesQuotaGroups = new Hashtable();
					_ServicesNameDictionary = new Hashtable();
					foreach(ServiceInfo servInfo in servInfos)
					{
						_ServicesQuotaGroups[servInfo.ServiceID.ID.ToString()] = servInfo.QuotaGroups;
						foreach (QuotaGroupDetails qgd in servInfo.QuotaGroups)
						{
							_ServicesNameDictionary[qgd.quotaGroup.id] = FormatServiceName(
								servInfo.Service.DisplayName, servInfo.Service.Version);
						}
					}
				}

				return _ServicesQuotaGroups;
			}
		}

		/// <summary>Quota group id -> the name of its service as shown (filled with ServicesQuotaGroups).</summary>
		protected IDictionary ServiceNameDictionary
		{
			get
			{
				// Reading ServicesQuotaGroups fills _ServicesNameDictionary as a side effect, so
				// that read must come first.
				if (ServicesQuotaGroups == null)
					return null;
				return _ServicesNameDictionary;
			}
		}
	}

	/// <summary>
	/// Pages the provisioning engine's resource list for one reseller into a DataView, optionally
	/// filtered by pool and quota group.
	/// </summary>
	public class DedicatedServersDataSource: Minonex.Lib.DBDataSource
	{
		private OUKey ResellerID = null;
		private QuotaGroupDetails[] QuotaGroups = null;
		private string PoolID = null;
		private IDictionary Services;

		public DedicatedServersDataSource(OUKey resellerID, IDictionary services): this(resellerID, services, null, null)
		{
		}

		public DedicatedServersDataSource(OUKey resellerID, IDictionary services, QuotaGroupDetails[] quotaGroups, string poolID)
		{
			this.ResellerID = resellerID;
			this.QuotaGroups = quotaGroups;
			this.PoolID = poolID;
			this.Services = services;
		}

		/// <summary>
		/// Adds the filters to the search it receives, then uses the engine's total count for
		/// paging.
		/// </summary>
		override protected DataView GetData(SearchObject search)
		{
			try
			{
				if(this.PoolID != null)
				{
					search.AddComparison("ParentPoolId", this.PoolID);
				}

				if (this.QuotaGroups != null)
				{
					// Filtering works on a single quota group, so a service with several groups
					// raises an error, and a service with none is not filtered.
					if (this.QuotaGroups.Length > 1)
					{
						throw new InternalErrorException(
							_("MSGID_773"));
					}
					else if (this.QuotaGroups.Length == 1)
					{
						search.AddComparison("QuotaGroupId", this.QuotaGroups[0].quotaGroup.id);
					}
				}

				IProvEngineConn IPV = ConnectionManager.CurrentProvEngine();

				ResourceDetailsList dedServList = IPV.ListOUResources(search, this.ResellerID, false, false, false);
				// The total across all pages, not the number of rows returned for this page.
				base.itemCount = dedServList.totalCount;

				// Now array the data into something we can use
				DataTable resTable = new DataTable("Fliplist Data Table");
				resTable.Columns.Add(new DataColumn("ResourceName"	, typeof(string)));
				resTable.Columns.Add(new DataColumn("Service"		, typeof(string)));
				resTable.Columns.Add(new DataColumn("ResourceState"	, typeof(string)));
				resTable.Columns.Add(new DataColumn("ResourceID"	, typeof(string)));
				resTable.Columns.Add(new DataColumn("ChildResourceID"	, typeof(string)));
				resTable.Columns.Add(new DataColumn("isFree"		, typeof(bool)));

				foreach(ResourceDetails res in dedServList.items)
				{
					ResourceData resData = res.Resource;
					ResourceDataAccessor resAccess = new ResourceDataAccessor(resData);
					DataRow row = resTable.NewRow();

					row["ResourceName"] = resData.name;
					string qgroup = resData.quotaGroupId;
					// Null when the quota group has no entry in the name dictionary.
					row["Service"] = Services[qgroup] as string;
					// isFree is true only for the Free state, and it decides which state text the
					// row shows.
					if(resAccess.State == ResourceDataAccessor.ResourceState.Free)
					{
						row["ResourceState"] = _("MSGID_144");
						row["isFree"] = true;
					}
					else
					{
						row["ResourceState"] = _("MSGID_404");
						row["isFree"] = false;
					}
					// ResourceID holds the parent ID for the name and view links, and
					// ChildResourceID holds this resource's own ID for the remove action.
					row["ResourceID"] = ((int)resData.parentId).ToString();
					row["ChildResourceID"] = ((int)resData.id).ToString();
					resTable.Rows.Add(row);
				}
				return resTable.DefaultView;
			}
			catch(Exception ex)
			{
				// Every failure, including the quota-group check above, is rewrapped with a single
				// generic message.
				throw new 
					InternalErrorException(_("MSGID_408"), ex);
			}
		}
	}
}
