/*
 * Lets an admin delegate dedicated server resources to a reseller. A service drop-down and a pool
 * drop-down filter a multi-select list of delegatable resources. The chosen service and pool are
 * kept in LoginLevelData, seeded from the query string, and used to preselect the drop-downs.
 * OnLoad and the Refresh button bind a ServerDataSource built from the selected service's first
 * quota group and the selected pool. The add button passes each checked resource ID to
 * DelegateResource with the reseller's OUID, then returns to reseller_resources.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.ResourceManager;
using Minonex.CP.Lib;
using Minonex.CP.services; 


namespace Minonex.CP.ispadmin.reseller {

    [SecRoleAccess( ResellerBasePage.RequiredRoles )]
    public class reseller_add_server : ResellerBasePage {
	
        /// <summary>
        /// Holds the pool list once Pools has fetched it, so the engine is asked only once per page
        /// instance.
        /// </summary>
        private PoolData[] _Pools = null;
        /// <summary>
        /// Maps a service ID string to that service's QuotaGroupDetails array. ServicesQuotaGroups
        /// fills it on first use.
        /// </summary>
        private System.Collections.IDictionary _ServicesQuotaGroups = null;
        private System.Web.UI.WebControls.DropDownList _serviceSelection;
        private System.Web.UI.WebControls.DropDownList _poolSelection;
        private ResourceDelegateFliplist _dedicated_server_list;

        protected override void ReadQueryString()
        {
            base.ReadQueryString();

            // A query value replaces the stored selection only when present. Without serviceID or
            // poolID, the previous LoginLevelData value stays in effect.
            if ( Request["serviceID"] != null) {
                ServiceID = Request["serviceID"];
            }

            if ( Request["poolID"] != null) {
                PoolID = Request["poolID"];
            }
        }

        protected override void InitializePageData()
        {
            // "all" is the value for no filter; SelectedServiceID turns it into null.
            _serviceSelection.Items.Add( new ListItem( _("MSGID_236"), "all" ) );
            string desiredService = ServiceID;
            foreach ( ResellerServiceInfo si in ResellerInfo.Services )
            {
                string name = FormatServiceName(si.Service.ServiceDisplayName, si.Service.ServiceVersion);
                ListItem li = new ListItem( name, si.Service.ServiceID.ID.ToString() );
                _serviceSelection.Items.Add(li);
                // Values are compared as strings. With a stored ID "12", the item whose
                // ID.ToString() is "12" is selected, and clearing desiredService stops any later
                // item from matching.
                if (desiredService != null && desiredService == li.Value)
                {
                    li.Selected = true;
                    desiredService = null;  // so that subsequent items should not be selected
                }
            }

            // Pools follow the same pattern as services: an "all" entry first, then one item per
            // pool whose value is pool.id.ToString().
            _poolSelection.Items.Add( new ListItem( _("MSGID_277"), "all" ) );
            {
                string desiredPool = PoolID;                
                foreach ( PoolData pool in Pools )
                {
                    ListItem li = new ListItem( pool.name, pool.id.ToString() );
                    _poolSelection.Items.Add(li);
                    if (desiredPool != null && desiredPool == li.Value)
                    {
                        li.Selected = true;
                        desiredPool = null;    // so that subsequent items should not be selected
                    }
                }
            }
        }


        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // EnsureChildControls must run first so the server list and drop-downs exist before
            // the data source is created. CreateDataSource reads the drop-down selections through
            // SelectedServiceID and SelectedPoolID.
            EnsureChildControls();
            _dedicated_server_list.DataSource = CreateDataSource();
        }

        protected override void RenderCanvas()
        {

            Html html = new Html();
            _serviceSelection = new DropDownList();
            html += new EncLabel(_("MSGID_980") + ":");
            html += HtmlUtil.nbsp();
            html += _serviceSelection;

            _poolSelection = new DropDownList();
            html += HtmlUtil.nbsp(3);
            html += new EncLabel(_("MSGID_617") + ":");
            html += HtmlUtil.nbsp();
            html += _poolSelection;
            html += HtmlUtil.nbsp(3);
            
            Button btn = new Button() ;
            btn.Text = _("MSGID_529");
            // Refresh rebinds the list with the current drop-down choices without delegating
            // anything.
            btn.Command += new CommandEventHandler(this.RefreshButton_Command);
            html += btn;            

            html += HtmlUtil.Br(2);
            _dedicated_server_list = CreateDedicatedServerList();        
            HelpId = "selling_and_revoking_dedicated_servers";
            html += _dedicated_server_list;

            html += HtmlUtil.Br();
            Panel p_buttons = new Panel();
            p_buttons.HorizontalAlign = HorizontalAlign.Right;
            
            Button addserver = new Button() ;
            addserver.Text = _("MSGID_904");
            addserver.Command += new CommandEventHandler(this.AddServersButton_Command);
            p_buttons.Controls.Add( addserver );
            
            p_buttons.Controls.Add( HtmlUtil.nbsp() );
            
            Minonex.Lib.UI.Controls.ButtonLink cancel = new Minonex.Lib.UI.Controls.ButtonLink() ;
            cancel.ID = "cancel" ;
            cancel.Text = _("MSGID_395");
            cancel.NavigateUrl = "reseller_resources.aspx" ;
            // Cancel navigates away without triggering page validation.
            cancel.CausesValidation = false ;            
            p_buttons.Controls.Add( cancel );
            html += p_buttons;

            SetHtml(html);
        }

        private ResourceDelegateFliplist CreateDedicatedServerList()
        {
            ResourceDelegateFliplist fliplist = new ResourceDelegateFliplist();
            return fliplist;
        }
       
        /// <summary>
        /// With "all" selected, both the quota group and the pool are null. For a service whose ID
        /// maps to quota groups [A, B], only A is used. A service missing from the active services
        /// map, or one with no groups, also gives null.
        /// </summary>
        private ServerDataSource CreateDataSource()
        {
            QuotaGroupDetails[] quotaGroupsDetails = null;
            QuotaGroupData quotaGroup = null;
            string serviceID = SelectedServiceID;

            if(serviceID != null) {
                quotaGroupsDetails =
                    (QuotaGroupDetails[])ServicesQuotaGroups[ serviceID ];
                if (quotaGroupsDetails != null && quotaGroupsDetails.Length > 0) {
                    quotaGroup = quotaGroupsDetails[0].quotaGroup;
                }
            }

            return new ServerDataSource(quotaGroup, SelectedPoolID);
        }

        protected void AddServersButton_Command(object sender, CommandEventArgs e)
        {
            try {
                // An empty selection skips the engine and simply redirects.
                string[] list = _dedicated_server_list.ServerList;
                if(list.Length > 0) {
                    IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
                    ResellerInfo resellerInfo = ResellerInfo;
                    foreach(string resId in list){
                        // IDs come from the ResourceID column as strings. A non-numeric value
                        // throws FormatException, which the catch reports. Resources already
                        // delegated before the failure stay delegated.
                        int ikey = int.Parse(resId);
                        ResourceData rd = new ResourceData(ikey);
                        provEngine.DelegateResource( rd, resellerInfo.Reseller.OUID);
                    }
                } 
                // Passing false keeps Redirect from raising ThreadAbortException, so this catch
                // never receives one.
                Response.Redirect("reseller_resources.aspx", false);
            }
            catch (System.Exception ex) {
                    this.SetErrorMessage(this._("MSGID_294"), ex);
            }
        }

        protected void RefreshButton_Command(object sender, CommandEventArgs e) {
            _dedicated_server_list.DataSource = CreateDataSource();
            // The page index is reset so a changed filter starts from the first page instead of a
            // page that may no longer exist.
            _dedicated_server_list.ResetPageIndex();
            _dedicated_server_list.UpdateData();
        }
        
        protected string FormatServiceName(string name, string version)
        {
            // Only the name is HTML-encoded; the version string is passed into the MSGID_696
            // format as it is.
            return string.Format(this._("MSGID_696"), HtmlUtil.Encode(name), version);
        }

        protected string ServiceID
        {
            // The "as String" cast returns null when the key is missing or holds a non-string.
            // Null means no service was chosen.
            get { return Globals.LoginLevelData["selectedServiceID"] as String; }
            set { Globals.LoginLevelData["selectedServiceID"] = value; }
        }

        protected string PoolID
        {
            // Stored under a separate key from the service, so each drop-down keeps its own
            // selection.
            get { return Globals.LoginLevelData["selectedPoolID"] as String; }
            set { Globals.LoginLevelData["selectedPoolID"] = value; }
        }
        
        
        protected PoolData[] Pools
        {
            get {
                try {
                    if ( _Pools == null ) {
                        SearchObject so = new SearchObject();
                        // At most 100 pools are fetched, ordered by PoolName. Pools beyond that
                        // limit do not appear in the drop-down.
                        so.Limit = 100;
                        so.OrderBy.Add(new SearchOrder("PoolName", true));
                        IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
                        PoolDataList list = provEngine.ListPools( so );
                        _Pools = list.items;
                    }
                    return _Pools;
                }
                catch (Exception e) {
                    // Any engine failure is wrapped in InternalErrorException with MSGID_1133, and
                    // _Pools stays null, so the next access tries again.
                    throw new InternalErrorException( _("MSGID_1133"), e);
                }
            }
        }

        protected ServiceInfo[] AvailableServices
        {
            get {
                System.Collections.ArrayList availServices = new System.Collections.ArrayList();
                IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();

                //list of all avail services
                ServiceInfo[] allServices = provEngine.GetServiceInfoList();

                //temporary hash to match service id with service info object
                //this is being done to return sorted list of services
                System.Collections.IDictionary hash = new System.Collections.Hashtable();
                foreach (ServiceInfo si in allServices) {
                    hash[si.ServiceID.ID] = si;
                }
                
                foreach ( ResellerServiceInfo rsi in ResellerInfo.Services )
                {
                    //this object is same as the one in allServices, but is used
                    //here as it is sorted on display name
                    ServiceInfo si = hash[rsi.ServiceID.ID] as ServiceInfo;
                    availServices.Add( si );
                }

                return (ServiceInfo[])availServices.ToArray(typeof(ServiceInfo));
            }
        }

        protected System.Collections.IDictionary ServicesQuotaGroups
        {
            get {
               
                if (_ServicesQuotaGroups == null) {
                    ServiceInfo[] allSupportedServices = ServiceHelper.GetActiveServices();

                    _ServicesQuotaGroups = new System.Collections.Hashtable();

                    foreach(ServiceInfo  info in allSupportedServices)
                        _ServicesQuotaGroups[info.ServiceID.ID.ToString()] = info.QuotaGroups ;
                }

                return _ServicesQuotaGroups;
            }
        }

        protected string SelectedServiceID
        {
            get {
                // Reading the selection forces the drop-downs to exist; the property works even
                // when it is called before RenderCanvas has otherwise run.
                EnsureChildControls();
                ListItem item = _serviceSelection.SelectedItem;
                // Returns null both when nothing is selected and when "all" is selected.
                if (item != null && item.Value != "all")
                {
                    return item.Value;
                }
                return null;
            }
        }

        protected string SelectedPoolID
        {
            get {
                EnsureChildControls();
                ListItem item = _poolSelection.SelectedItem;
                if (item != null && item.Value != "all")
                {
                    return item.Value;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Shows delegatable resources with a multi-select column. The checked ResourceID values are
    /// exposed through ServerList.
    /// </summary>
    internal class ResourceDelegateFliplist : Fliplist
    {
        Minonex.Lib.UI.Fliplist.MultiSelectColumn selcol;

        public ResourceDelegateFliplist()
        {
            // The column is created in the constructor rather than in OnInit, so ServerList can
            // read selcol as soon as the list exists. It takes its values from the ResourceID
            // field.
            selcol = new Minonex.Lib.UI.Fliplist.MultiSelectColumn(
                                            "ResourceIDCollection",
                                            "ResourceID", _("MSGID_673"), false);
        }

        protected override void OnInit(EventArgs e)
        {
            Title = _("MSGID_759");
            AddColumn( "ResourceName", _("MSGID_983"), true, true, false );
            AddColumn( "ServiceName", _("MSGID_980"));
            AddColumn( "ResourceData", _("MSGID_74"));
            AddColumn(selcol);
            selcol.ItemStyle.Width = System.Web.UI.WebControls.Unit.Pixel(120);
        }

        private string[] selectedValue;
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        public string[] ServerList {
            get
                { 
                    // EnsureChildControls runs first so the column's posted checkbox state is
                    // available before SelectedValue is read.
                    EnsureChildControls();
                    return selcol.SelectedValue;
                }
            set
                {
                    selectedValue = value;
                }
        }

    }

    class ServerDataSource : DBDataSource
    {
        protected QuotaGroupData _qgdata = null;
        /// <summary>
        /// -1 means no pool filter. The constructor replaces it only when a pool ID string is
        /// supplied.
        /// </summary>
        protected int _poolID = -1;

        public ServerDataSource( QuotaGroupData qgdata, string poolID )
        {
            if (poolID != null)
            {
                // poolID comes from a pool drop-down value such as "3", which is already
                // pool.id.ToString(), so int.Parse succeeds for values built by
                // InitializePageData.
                _poolID = int.Parse( poolID );
            }
            _qgdata = qgdata;
        }

        protected override System.Data.DataView GetData( SearchObject search )
        {
            // Without a pool filter, null is passed to ListDelegatableResources instead of a
            // PoolData.
            PoolData poolData = (_poolID == -1)? null : new PoolData(_poolID);

            ResourceDataList resourceList = null;
            try {
                IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
                resourceList = provEngine.ListDelegatableResources(search, _qgdata, poolData );
            } catch (System.Exception ex) {
                this.SetErrorMessage(base._("MSGID_1179"), ex);
                resourceList = new ResourceDataList();
                resourceList.items = new ResourceData[0];
                resourceList.totalCount = 0;
            }

            // The item count comes from the engine's totalCount, not from counting the items
            // returned.
            itemCount = resourceList.totalCount;

            System.Data.DataTable table = new System.Data.DataTable( "Fliplist Data Table");
            table.Columns.Add(new System.Data.DataColumn("ResourceName", typeof(System.String)));
            table.Columns.Add(new System.Data.DataColumn("ServiceName", typeof(System.String)));
            table.Columns.Add(new System.Data.DataColumn("ResourceData", typeof(System.String)));
            // These four column names must match the fliplist columns and the multi-select
            // column's "ResourceID" value field.
            table.Columns.Add(new System.Data.DataColumn("ResourceID", typeof(System.String)));
            
            foreach ( ResourceData resource in resourceList.items ) {
                System.Data.DataRow row = table.NewRow();
                rm.ResourceDataAccessor accessor = new rm.ResourceDataAccessor( resource );
                row[ "ServiceName" ] = accessor.ServiceName;
                row[ "ResourceName" ] = accessor.ResourceName;
                row[ "ResourceData" ] = accessor.Description;
                // The ID is stored as a string, so selected values come back as strings;
                // AddServersButton_Command parses them back with int.Parse.
                row[ "ResourceID" ] = accessor.ResourceID.ToString();
                table.Rows.Add( row );
            }
            return table.DefaultView;
        }
    }
	

} // namespace Minonex.CP.ispadmin.reseller
