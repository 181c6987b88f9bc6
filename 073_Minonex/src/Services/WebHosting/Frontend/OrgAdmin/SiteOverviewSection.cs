/*
 * Builds a web hosting site's overview panel as a stack of titled sections: general details,
 * service status, disk space, optional MSSQL space, data transfer, network settings, contact
 * details and power tools. Work happens in two phases. CreateChildControls calls CreateSections,
 * which loads the shared webhosting config and adds each section's empty controls under fixed IDs.
 * On a first request OnLoad calls PrepareSectionData, which finds those controls by ID and fills
 * them from the site, service config and backend queries. The data transfer section is refreshed
 * on postbacks through a BandwidthHelper and a self-posting dropdown.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;

using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Controls;
using Minonex.CP.siteadmin;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Lib.ProV;
using Minonex.Lib.StateListeners;

namespace Minonex.Services.WebHosting.Frontend.OrgAdmin
{
	/// <summary>
	/// Each section added through AddTable appends two rows to this table: a subtitle row and a row
	/// holding the section's own table. The header text and icon are set on TitleRow in OnInit.
	/// </summary>
	internal class SiteOverviewSection : Minonex.Lib.UI.MinonexTable
	{
		/// <summary>
		/// Set by InitializeWebhostingConfig at the start of CreateSections and read by both
		/// CreateGeneralSection and SetDataGeneralSection, so the create phase must run before the
		/// data phase in the same request. A MaxUsers of -1 is treated as an unlimited user count.
		/// </summary>
		private WebHostingConfig webhosting;

		/// <summary>
		/// Sections appear on the page in the order of these calls, because AddTable appends rows
		/// to the end of this table.
		/// </summary>
		protected void CreateSections()
		{
			// Need to initialize some data members used later by some of the CreateSection methods.
			InitializeWebhostingConfig();

			CreateGeneralSection();
			CreateServiceStatusSection();
			CreateDiskSpaceSection();
			// The data phase repeats this same check. If the two checks ever differed,
			// SetDataMSSQLDiskSpaceSection would look for a table that was never added.
			if (ServiceAccess.HasVirtualServiceComponent("mssql")) {
				CreateMSSQLDiskSpaceSection();
			}
			CreateDataTransferSection();
			CreateNetworkSettingsSection();
			CreateContactInformationSection();
			CreatePowerToolsSection();

		}

		/// <summary>
		/// Every SetData method locates its controls by the IDs given in the matching Create
		/// method. Call this only after child controls exist. OnLoad ensures that with
		/// EnsureChildControls, and only on a first request.
		/// </summary>
		public void PrepareSectionData()
		{
			SetDataGeneralSection();
			SetDataServiceStatusSection();
			SetDataDiskSpaceSection();
			if (ServiceAccess.HasVirtualServiceComponent("mssql")) {
				SetDataMSSQLDiskSpaceSection();
			}
			SetDataDataTransferSection();
			SetDataNetworkSettingsSection();
			SetDataContactInformationSection();
			SetDataPowerToolsSection();
		}

		//Initialize a hosting config object that is required by the CreateSection methods below
		protected void InitializeWebhostingConfig()
		{
			VirtualServiceInfo svcInfo = ServiceAccess.GetVirtualServiceInfo("WebHosting");
			// The WebHosting virtual service config is mapped to a typed WebHostingConfig so later
			// code can read MaxUsers and CurrentUsersCount as properties.
			webhosting = (WebHostingConfig) svcInfo.VirtualService.config.GetMapper(typeof(WebHostingConfig));
		}

		/// <summary>
		///  Creates the General Organization Section
		/// </summary>
		protected void CreateGeneralSection()
		{
			// With a column count of 2, AddTable returns a table with one row of two cells, which
			// is why Rows[0].Cells[0] and Cells[1] exist here.
			Table table = AddTable(_("MSGID_WVH_26A9A173"), "general", 2);
			
			TableCell leftcell = table.Rows[0].Cells[0];
			Table t0_0 = CreateTable(null, 0, 0);
			leftcell.Controls.Add(t0_0);
			
			t0_0.Rows.Add(new TwoColRow(_("MSGID_WVH_1E7C7BB1"),
			                              "sitename"));
			t0_0.Rows.Add(new TwoColRow(_("MSGID_WVH_2A3699FB"),
                                          "sitedomainname"));										  
			// The shortname row is added only when Globals.HasShortName is set.
			// SetDataGeneralSection puts a shortname value into its items either way.
			if (Globals.HasShortName)
               {
			   t0_0.Rows.Add(new TwoColRow(_("MSGID_WVH_23DA2F18"),
			                              "shortname"));										  
               }
 			t0_0.Rows.Add(new CheckedImageRow(_("MSGID_WVH_1B01AC52"),
			                              "siteenabled"));										  
			 									  
			TableCell rightcell = table.Rows[0].Cells[1];
			Table t0_1 = CreateTable(null, 0, 0);
			rightcell.Controls.Add(t0_1);

			// Users
			if (webhosting.MaxUsers == -1)
			{				
				t0_1.Rows.Add(new TwoColRow(_("MSGID_WVH_3329A7AF"),
                                     "usersbar"));
			}
			else
			{				
				t0_1.Rows.Add(new ProgressBarRow(_("MSGID_WVH_3329A7AF"),
                                     "usersbar"));
				
			}
			
			// The w3svc component config supplies MaxSubDomains and CurrentSubDomainCount. A
			// MaxSubDomains of -1 means unlimited. The value is unboxed to int, so the entry must
			// be present whenever the config is not null.
			EDictionary wd = ServiceAccess.GetVirtualServiceComponentConfig("w3svc");
			
			if (wd != null)
			{
				// SubDomains
				if ((int)wd["MaxSubDomains"] == -1)
				{				
					t0_1.Rows.Add(new TwoColRow(_("MSGID_WVH_1137F322"),
                                     "subdomainbar"));
				}
				else
				{
					t0_1.Rows.Add(new ProgressBarRow(_("MSGID_WVH_1137F322"),
                                     "subdomainbar"));
				}
			}
			else
			{
				 // Without w3svc config a ProgressBarRow is still added, so SetDataGeneralSection
				 // can find it as "subdomainbar" and hide it.
				 t0_1.Rows.Add(new ProgressBarRow(_("MSGID_WVH_1137F322"),
                                     "subdomainbar"));
			}
		}


		protected void SetDataGeneralSection()
		{

			// site object
			SiteData webhostSiteInfo = Globals.WorkingSiteInfo().Site;
			
			Table generalTable = FindControl("general") as Table;
			// organization general information row
			IDictionary items = new Hashtable();
			items["sitename"] = webhostSiteInfo.DisplayName;
			items["sitedomainname"] = webhostSiteInfo.Name;
			items["shortname"] = webhostSiteInfo.ShortName;
			
			if (webhosting.MaxUsers == -1) {
				// For example, 12 current users with MaxUsers -1 gives the text "12/Unlimited". In
				// the bounded case the row is a progress bar and is filled further down instead.
				items["usersbar"] = webhosting.CurrentUsersCount.ToString() + "/Unlimited";			
			}			
			
			EDictionary wd = ServiceAccess.GetVirtualServiceComponentConfig("w3svc");
			// The cast yields null when the row was created as a plain TwoColRow (the unlimited
			// case). pbsd is only dereferenced when wd is null or MaxSubDomains is bounded, and in
			// both cases a ProgressBarRow was added.
			ProgressBarRow pbsd = generalTable.FindControl("subdomainbar") as ProgressBarRow;
           	if (wd != null)
	    	{
			if ((int)wd["MaxSubDomains"] == -1)
				items["subdomainbar"] = wd["CurrentSubDomainCount"].ToString() + "/Unlimited";			
		                           
			}
			else
			{
				pbsd.Visible = false;
			}
			
            // The keys in items match the row IDs given in CreateGeneralSection, which is how each
            // value lands in its row.
            TwoColRow.SetValues(generalTable, items);
			
			CheckedImageRow organizationEnabledFlag = generalTable.FindControl("siteenabled") as CheckedImageRow;
			organizationEnabledFlag.Checked = webhostSiteInfo.EnableServices;
			
			// set the users graph, if user count is bounded.
			if (webhosting.MaxUsers != -1)
			{
				ProgressBarRow users = generalTable.FindControl("usersbar") as ProgressBarRow;
				// For example, 12 users out of a MaxUsers of 50 sets Used to 12 and Total to 50 on
				// the bar.
				users.ProgressBar.Used = webhosting.CurrentUsersCount;
				users.ProgressBar.Total = webhosting.MaxUsers;
			}
			
			// This is the bounded subdomain case, the only one where "subdomainbar" was created as
			// a ProgressBarRow that stays visible.
			if ((wd != null) && ((int)wd["MaxSubDomains"] != -1))
			{
				pbsd.ProgressBar.Used = (int)wd["CurrentSubDomainCount"];
				pbsd.ProgressBar.Total = (int)wd["MaxSubDomains"];
			}
		}
		
		
		/// <summary>
		/// Shows the status of each services available to the Org
		/// </summary>
		protected void CreateServiceStatusSection()
		{
			// A single-column section: AddTable gives one row with one full-width cell to hold the
			// status grid.
			Table ServiceStatus = this.AddTable(_("MSGID_WVH_23C26F6C"), "serviceStatus", 1);
			
			TableCell Scell = ServiceStatus.Rows[0].Cells[0];

			OptionsTable serviceStatusTable = new  OptionsTable();
			serviceStatusTable.ID = "svcStatusCtrl";			
			Scell.Controls.Add(serviceStatusTable);
			// Statuses are laid out six to a row. Each field shows ImageOn or ImageOff, both built
			// from the login-level icon path.
			serviceStatusTable.ColumnCount = 6;
			serviceStatusTable.ImageOn = Globals.LoginLevelData["IconPath"].ToString() + "status_up.gif";
			serviceStatusTable.ImageOff = Globals.LoginLevelData["IconPath"].ToString() + "status_down.gif";
		}
		
		protected void SetDataServiceStatusSection()
		{
			Table ServiceStatus = FindControl("serviceStatus") as Table;
			OptionsTable serviceStatusTable = ServiceStatus.FindControl("svcStatusCtrl") as OptionsTable;
			
			VirtualServiceInfo orgsvcInfo = ServiceAccess.GetVirtualServiceInfo("WebHosting");
			
			// Adds one field per component of the WebHosting service: its translated display name
			// and its current status.
			foreach (VirtualServiceComponentData svcComponent in orgsvcInfo.VirtualServiceComponents)
			{
			   serviceStatusTable.Fields.Add(_(svcComponent.DisplayName), // displayname
			   svcComponent.CurrentStatus);
			}
		}
		
		/// <summary>
		/// Used Resources of the Org
		/// </summary>
		protected void CreateDiskSpaceSection()
		{
			// "Resource Usage"
			Table DiskSpace = this.AddTable(_("MSGID_WVH_1D3F5E2A"), "diskspace", 2);
			// Left cell holds the total, used and available text rows. The right cell holds the
			// pie chart.
			TableCell DSModcell = DiskSpace.Rows[0].Cells[0];
			Table DSModTable = CreateTable(null, 0, 0);
			DSModcell.Controls.Add(DSModTable);
			DSModTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_37C1EA5A"),
			                              "totalOrgDiskSpace"));
										  
			DSModTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_81EB64"),
			                              "usedOrgDiskSpace"));
			
			TwoColRow AvailDiskRow = new RightAlignTwoColRow(_("MSGID_WVH_2E32DD89"),
			                                     "availableOrgDiskSpace");
			DSModTable.Rows.Add(AvailDiskRow);
			
			
			TableCell DDSGcell = DiskSpace.Rows[0].Cells[1];

			// The chart is sized 260 by 70. It is only given slices in SetDataDiskSpaceSection
			// when the quota is bounded, so with an unlimited quota it has no data.
			PieChart DiskUsePie = new PieChart(260, 70);
			DiskUsePie.ID = "diskSpacePie";
			DiskUsePie.chartWidthPercentage = 0.4;
			DiskUsePie.thicknessPercentage = 0.2;
			DDSGcell.Controls.Add(DiskUsePie);
		}
		
		
		protected void SetDataDiskSpaceSection()
		{
			WebHostingVSCBackend ovb = new WebHostingVSCBackend();
			EDictionary diskinfo = ovb.GetOrganizationDiskUsage();
			
			// A diskquota of -1 means unlimited. For a bounded quota, say 500 with usage 120, the
			// rows read total "500.00", used "120.00" and available "380.00".
			double total_quota = (double)diskinfo["diskquota"];
			double total_used = (double)diskinfo["diskusage"];
			
			EDictionary userbwinfo = ovb.GetUserDiskUsage();
			
			// Resource Usage section
			Table diskspace = this.FindControl("diskspace") as Table;
			
			// organization general information row
			IDictionary items = new Hashtable();

			if (total_quota == -1)
			{
				items["totalOrgDiskSpace"] = "Unlimited";
				items["availableOrgDiskSpace"] = "Unlimited";
			}
			else
			{
				items["totalOrgDiskSpace"] = total_quota.ToString("F2");
				items["availableOrgDiskSpace"] = (total_quota - total_used).ToString("F2");
			}
			
			items["usedOrgDiskSpace"] = total_used.ToString("F2");
			
			TwoColRow.SetValues(diskspace, items);
			
			// Available is clamped at 0 for the chart only. For example, quota 100 with usage 130
			// gives slices 130 and 0, while the available text row still shows "-30.00".
			if (total_quota != -1)
			{
				// use a pie chart to submit the quota div bar
				PieChart pieChart = (PieChart)diskspace.FindControl("diskSpacePie");
				double used = total_used;
				double available = total_quota - total_used;
				if (total_used > total_quota)
					available = 0;
			
				pieChart.Add(_("MSGID_WVH_81EB64"), used);
				pieChart.Add(_("MSGID_WVH_2E32DD89"), available);
			}
		}
		
		/// <summary>
		/// Shows the Resource Usage for the Org - MSSQL Data
		/// </summary>
		protected void CreateMSSQLDiskSpaceSection()
		{
			// "MSSQL"
			Table DiskSpace = this.AddTable(_("MSGID_WVH_CAF0E60"), "mssqldiskspace", 2);
			// Mirrors the disk space section, but with its own row and chart IDs so both sections
			// can be on the page and be found separately.
			TableCell DSModcell = DiskSpace.Rows[0].Cells[0];
			Table DSModTable = CreateTable(null, 0, 0);
			DSModcell.Controls.Add(DSModTable);
			DSModTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_37C1EA5A"),
			                              "totalOrgMSSQLDiskSpace"));
										  
			DSModTable.Rows.Add(new RightAlignTwoColRow(_("MSGID_WVH_81EB64"),
			                              "usedOrgMSSQLDiskSpace"));
			
			TwoColRow AvailDiskRow = new RightAlignTwoColRow(_("MSGID_WVH_2E32DD89"),
			                                     "availableOrgMSSQLDiskSpace");
			DSModTable.Rows.Add(AvailDiskRow);
			
			
			TableCell DDSGcell = DiskSpace.Rows[0].Cells[1];

			PieChart DiskUsePie = new PieChart(260, 70);
			DiskUsePie.ID = "mssqldiskSpacePie";
			DiskUsePie.chartWidthPercentage = 0.4;
			DiskUsePie.thicknessPercentage = 0.2;
			DDSGcell.Controls.Add(DiskUsePie);
		}
		
		protected void SetDataMSSQLDiskSpaceSection()
		{
			VirtualServiceComponentData m_sqlInfo = ServiceAccess.GetVirtualServiceComponentData("mssql");
		
			IProvEngineConn conn = ConnectionManager.CurrentProvEngine();

			// Asks the provisioning engine to run GetDBSize for the mssql component on the current
			// site, with null arguments. The result is unboxed to double.
			double m_sqlDBSize = (double)conn.InvokeSvcMethodOnSite(m_sqlInfo.VirtualServiceComponentID,"GetDBSize",(object[])null);
			
			// TotalDatabaseSize is read from the component config as text and parsed. A value of
			// -1 is treated as unlimited, as with the web disk quota.
			double total_quota = double.Parse(m_sqlInfo.config["TotalDatabaseSize"].ToString());
			
			// Resource Usage section
			Table diskspace = this.FindControl("mssqldiskspace") as Table;
			
			// organization general information row
			IDictionary items = new Hashtable();
			if (total_quota == -1)
			{
				items["totalOrgMSSQLDiskSpace"] = "Unlimited";
				items["availableOrgMSSQLDiskSpace"] = "Unlimited";
			}
			else
			{
				items["totalOrgMSSQLDiskSpace"] = total_quota.ToString("F2");
				items["availableOrgMSSQLDiskSpace"] = (total_quota - m_sqlDBSize).ToString("F2");
			}
			items["usedOrgMSSQLDiskSpace"] = m_sqlDBSize.ToString("F2");
			TwoColRow.SetValues(diskspace, items);
			
			if (total_quota != -1)
			{
				// use a pie chart to submit the quota div bar
				PieChart pieChart = (PieChart)diskspace.FindControl("mssqldiskSpacePie");
				double used = m_sqlDBSize;
				double available = total_quota - m_sqlDBSize;
				// As in the web disk chart, usage over the quota leaves an available slice of 0
				// rather than a negative one.
				if (m_sqlDBSize > total_quota)
					available = 0;
			
				pieChart.Add(_("MSGID_WVH_81EB64"), used);
				pieChart.Add(_("MSGID_WVH_2E32DD89"), available);
			}
		}


		/// <summary>
		/// Shows the Resource Usage for the Org - Bandwidth and Data Transfer
		/// </summary>
		protected void CreateDataTransferSection()
		{
			// Left cell: a plan heading, a dropdown and a cell for totals. Right cell: a cell for
			// per-service details. A BandwidthHelper fills both.
			Table DataTransfer = this.AddTable(_("MSGID_WVH_1490C43A"), "datatransfer",2);
			
			TableCell DTLcell = DataTransfer.Rows[0].Cells[0];
			
			Table DTLTable = CreateTable(null, 0, 0);
			DTLTable.ID = "leftDataTransferTbl";
			DTLcell.Controls.Add(DTLTable);
			
			TableRow gsl = new TableRow();
			DTLTable.Rows.Add(gsl);
			TableCell gslc = new TableCell();
			gsl.Cells.Add(gslc);
			
			EncLabel dataPlan = new EncLabel(_("MSGID_WVH_239F82B"),"subhead");																				
			gslc.Controls.Add(dataPlan);
			
			gslc.Controls.Add(HtmlUtil.nbsp());
			
			DropDownList DDL = new DropDownList();
			DDL.ID = "dataTransferSelection";
 		    // AutoPostBack makes a selection change post the page at once. SelectedIndexChanged
 		    // then triggers OnDataTransferRefresh.
 		    DDL.AutoPostBack = true;
			DDL.SelectedIndexChanged += new EventHandler(OnDataTransferRefresh);
			gslc.Controls.Add(DDL);
			
		
 			// Add the BandWidthHelper
			BandwidthHelper bh = new BandwidthHelper();
			bh.ID = "bandwidthWidthHelper";
			// pass the datatranstableselection
			bh._selection = DDL;
			
			TableRow bwhd = new TableRow();
			DTLTable.Rows.Add(bwhd);			
			
			TableCell bwp = new TableCell();
			bwhd.Cells.Add(bwp);
		
			bh._totalContainer = bwp;
			
			//The DataTrans search Area
			TableCell DTRcell = DataTransfer.Rows[0].Cells[1];
			
			Table DTRTable = CreateTable(null, 0, 0);
			DTRTable.ID = "rightDataTransferTbl";			
			DTRcell.Controls.Add(DTRTable);
			
			TableRow bws = new TableRow();
			DTRTable.Rows.Add(bws);			
			
			TableCell bwsc = new TableCell();
			bws.Cells.Add(bwsc);			
			
			
			bh._svcContainer = bwsc;

			// The helper goes into the same cell as the dropdown, after all its containers are
			// assigned.
			gslc.Controls.Add(bh);
			
			// makes that data transfer work with post back
			bh.Load += new EventHandler(bwHelper_Load);
			
		}
		
		private void bwHelper_Load(object sender, System.EventArgs e)
		{
			if (this.Page.IsPostBack)
			{
				// sender is the helper itself, since this handler is only attached to its Load
				// event.
				BandwidthHelper bwh = (BandwidthHelper)sender;
				bwh.Refresh();
			}
		}
		
		/// <summary>
		/// On a postback from the dropdown, the helper may be refreshed twice: once in its Load
		/// handler and again here.
		/// </summary>
		protected void OnDataTransferRefresh(object sender, EventArgs e)
		{
			// The Selection has changed, refresh the data transfer component
			// either the host (webhosting) or the service selection.
			Table DataTransfer = FindControl("datatransfer") as Table;
			BandwidthHelper bwh = DataTransfer.FindControl("bandwidthWidthHelper") as BandwidthHelper;
			bwh.Refresh();
		}

		protected void SetDataDataTransferSection()
		{
 			Table DataTransfer = FindControl("datatransfer") as Table;
		}
		
		// Show the network details for the org, this has now changed, to data out of the backend
		protected void CreateNetworkSettingsSection()
		{
			// From the siteconfig
			Table networksettings = this.AddTable(_("MSGID_WVH_D1ED09B"), "networksettings", 2);
			// Left cell shows host name, default gateway and IP address. Right cell shows domain
			// name, primary DNS and netmask.
			TableCell leftcell = networksettings.Rows[0].Cells[0];
			Table t0_0 = CreateTable(null, 0, 0);
			leftcell.Controls.Add(t0_0);

			t0_0.Rows.Add(new TwoColRow(_("MSGID_WVH_3B3B5418"),
			                              "hostname"));
			t0_0.Rows.Add(new TwoColRow(_("MSGID_WVH_35E06BF2"),
                                          "DefaultGateway"));										  
            
   			t0_0.Rows.Add(new TwoColRow(_("MSGID_WVH_173F26B8"),
			                              "ipaddress"));										  
										  
			TableCell rightcell = networksettings.Rows[0].Cells[1];
			Table t0_1 = CreateTable(null, 0, 0);
			rightcell.Controls.Add(t0_1);
			t0_1.Rows.Add(new TwoColRow(_("MSGID_WVH_326FDB2"),
			                              "domainname"));
										  
			t0_1.Rows.Add(new TwoColRow(_("MSGID_WVH_34E65C8F"),
			                              "primarydns"));
										  
			t0_1.Rows.Add(new TwoColRow(_("MSGID_WVH_32D64D39"),
			                              "netmask"));
		}
		
		protected void SetDataNetworkSettingsSection()
		{

			// dictionary
			EDictionary webhostSvcConfig = ServiceAccess.GetVirtualServiceConfig("WebHosting");
			// Host name, gateway, domain and DNS come from the backend's web hosting details. The
			// IP address and netmask come from the WebHosting service config.
			WebHostingVSCBackend ovb = new WebHostingVSCBackend();
			EDictionary whinfo = ovb.GetWebHostingDetails();
			
			
			Table networksettings = FindControl("networksettings") as Table;
			
			// settings informations
			IDictionary items = new Hashtable();
			string ipaddress = webhostSvcConfig["ip"] as string;
			string ipaddressdesc = ipaddress;
			// IsIpbased is unboxed to bool, so the entry must exist. When it is true, the IP is
			// wrapped in a localized format string. Otherwise the bare IP is shown.
			if ((bool)webhostSvcConfig["IsIpbased"] == true)
			{
				ipaddressdesc = String.Format(_("MSGID_WVH_DD64910"), ipaddress);
			}
			items["hostname"] = whinfo["ServerHostname"] as string;
			items["defaultgateway"] = whinfo["DefaultGateway"] as string;
			items["domainname"] = whinfo["ServerDomain"] as string;
			items["primarydns"] = whinfo["PrimaryDNS"] as string;
			items["ipaddress"] = ipaddressdesc;
			items["netmask"] = webhostSvcConfig["netmask"] as string;
			
			TwoColRow.SetValues(networksettings, items);
		}
		
		
		
		/// <summary>
		/// Displays the contact/alert details for the organization
		/// </summary>
		protected void CreateContactInformationSection()
		{
			Table contactinformation = this.AddTable(_("MSGID_WVH_2AD6C9FA"), "contactinformation", 2);
			
			TableCell leftcell = contactinformation.Rows[0].Cells[0];
			
			Table t0_0 = CreateTable(null, 0, 0);
			leftcell.Controls.Add(t0_0);
			t0_0.Rows.Add(new TwoColRow(_("MSGID_WVH_1FD600FC"),
			                              "contactname"));
										    										  
			t0_0.Rows.Add(new TwoColRow(_("MSGID_WVH_12FE6F66"),
			                              "phone"));
										  
			
			TableCell rightcell = contactinformation.Rows[0].Cells[1];
			Table t0_1 = CreateTable(null, 0, 0);
			rightcell.Controls.Add(t0_1);
					 
			t0_1.Rows.Add(new TwoColRow(_("MSGID_WVH_24075A65"),
			                              "email"));
			
   			t0_1.Rows.Add(new TwoColRow(_("MSGID_WVH_13EB74EE"),
			                              "alerts"));
		}
		
		protected void SetDataContactInformationSection()
		{		
				// site object
			SiteData webhostSiteInfo = Globals.WorkingSiteInfo().Site;
			
			// All of the items for this section
			EDictionary settings = ((SiteAdminPage)this.Page).Settings;
			
			Table ContactInformation = this.FindControl("contactinformation") as Table;
			
			// organization general information row
			IDictionary items = new Hashtable();
			items["contactname"] = webhostSiteInfo.ContactName;
			items["phone"] = webhostSiteInfo.ContactPhone;
			items["email"] = webhostSiteInfo.ContactEmail;
			
			// Alerts are only set when the page settings contain them.
			if (settings.ContainsKey("alerts"))
				items["alerts"] = settings["alerts"];
			
       		TwoColRow.SetValues(ContactInformation, items);
		}
		
		// No longer used
		protected void CreateOptionsSection()
		{
			Table options = this.AddTable(_("MSGID_WVH_D4930A6"), "options", 1);
			TableCell optionsCell = options.Rows[0].Cells[0];
			
			OptionsTable optionsTable = new OptionsTable();
			optionsCell.Controls.Add(optionsTable);
			optionsTable.ID = "optionsCtrl";
			optionsTable.ColumnCount = 6;
		}
		
		// No longer used
		protected void SetDataOptionsSection()
		{
			Table options = FindControl("options") as Table;
			OptionsTable optionsTable = options.FindControl("optionsCtrl") as OptionsTable;
		}



		protected void CreatePowerToolsSection()
		{
			Table powertools = this.AddTable(_("MSGID_WVH_15E7070E"), "powertools", 1);
			TableCell DSModcell = powertools.Rows[0].Cells[0];
			
			OptionsTable powerTools = new  OptionsTable();
			powerTools.ID = "powerToolsCtrl";
			DSModcell.Controls.Add(powerTools);
			powerTools.ColumnCount = 6;
			
		}
		
		protected void SetDataPowerToolsSection()
		{
			// Without a powertools component, both rows of the section are hidden and no backend
			// query is made.
			if (ServiceAccess.HasVirtualServiceComponent("powertools") == false)
			{				
				HideTable("powertools");	
				return;
			}
			
			Table powertools = FindControl("powertools") as Table;
			OptionsTable powerTools = powertools.FindControl("powerToolsCtrl") as OptionsTable;
			
			string ltext;
			bool lvalue;

			foreach (EDictionary powerToolsDict in GetPowerToolsList())
			{			
				ltext = powerToolsDict["DisplayName"] as string;
				// Each entry must hold a DisplayName string and a Status flag, which become one
				// field in the grid.
				lvalue = (bool)powerToolsDict["Status"];
				
				powerTools.Fields.Add(ltext, lvalue);
			}

		}

		/// <summary>
		/// The list is cached in ViewState under "PowerToolsList", so the backend is queried once
		/// and later postbacks reuse the cached array. It returns null, without caching, when no
		/// powertools component data is found.
		/// </summary>
		protected EDictionary[] GetPowerToolsList()
	   {
		 	// Check if in viewstate exist, if not query the backend and add a ViewState 	

		 	object o = ViewState["PowerToolsList"];

			if (o == null)
			{

				IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
				VirtualServiceComponentData svc 
					= ServiceAccess.GetVirtualServiceComponentData("powertools");
					
				if (svc == null) 
					return null;

				// The query passes a one-element array whose only argument is null. The result is
				// stored in ViewState and in o in one assignment.
				o = ViewState["PowerToolsList"] 
					=	(EDictionary[])conn.
					InvokeSvcMethodOnSite(svc.VirtualServiceComponentID,
					              "GetPowerToolsListAsDictionary",
											new object[1]);
					
		 	}
		 
		 	return (EDictionary[]) o;
			
		}
	

		/// <summary>
		/// Relies on the "_subtitlerow" and "_tablerow" ID suffixes that AddTable gives each
		/// section's two rows.
		/// </summary>
		private void HideTable(string id)
		{
			TableRow subtitlerow = FindControl(id + "_subtitlerow") as TableRow;
			subtitlerow.Visible = false;
			
			TableRow tablerow = FindControl(id + "_tablerow") as TableRow;
			tablerow.Visible = false;
	

		}
	
		/// <summary>
		/// With zero columns the section table has no rows or cells.
		/// </summary>
		private Table AddTable(string title, string id)
		{
			return AddTable(title, id, 0);
		}
		
		private Table AddTable(string title, string id, int columnCount)
		{
			SubtitleTableRow subtitleRow = new SubtitleTableRow(title);
			subtitleRow.ID = id + "_subtitlerow";	
			Rows.Add(subtitleRow);

			TableRow tableRow = new TableRow();
			Rows.Add(tableRow);
			tableRow.ID = id + "_tablerow";
			
			TableCell cell = new TableCell();
			tableRow.Cells.Add(cell);
			cell.Width = Unit.Percentage(100);
			
			// Any positive column count produces exactly one row. A zero or negative count
			// produces an empty table.
			int rowCount = (columnCount > 0? 1: 0);
			// The section table is created as a NamingContainerTable. The data methods then look
			// up controls through the section table's FindControl, using the ID given here.
			Table table = CreateTable(null, rowCount, columnCount, true);
			table.ID = id;
			cell.Controls.Add(table);
			
			return table;
		}
	
		private static Table CreateTable(string cssclass, int rowCount, int columnCount)
		{
			return CreateTable(cssclass, rowCount, columnCount, false);
		}
		
		private static Table CreateTable(string cssclass, int rowCount, int columnCount, bool namingContainer)
		{
			Table t = null;
			if (namingContainer)
			{
				t = new NamingContainerTable();
			}
			else
			{
				t = new Table();
			}
			
			if (cssclass != null)
			{
				t.CssClass= cssclass;
			}
			t.Width = Unit.Percentage(100);	
			// Each column gets an equal share of the width. For example, 2 columns gives 50% each,
			// and 3 gives about 33.3%. With no columns the value stays 100 but no cells are made.
			double percentage = ((columnCount > 0)? ((double)100) / columnCount : 100);

			for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
			{
				TableRow row = new TableRow();
				t.Rows.Add(row);
				
				for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
				{
					TableCell cell = new TableCell();			
					cell.VerticalAlign = VerticalAlign.Top;
					cell.Width = Unit.Percentage(percentage);
					row.Cells.Add(cell);
				}
			}			
			return t;
		}

	# region MainControl Events
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			
			// Header text, description and icon are set during init, before child controls are
			// built.
			this.TitleRow.Text = _("MSGID_WVH_8D882C6");
          	this.TitleRow.Description = _("MSGID_WVH_117DCC8");
			this.TitleRow.ImageUrl = Globals.IconPath + "site-family.gif";
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Builds every section's controls, without data. This runs on first requests and on
			// postbacks alike.
			CreateSections();
		}
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			
			// Only the first request fills the sections. EnsureChildControls guarantees the
			// controls and the webhosting field exist before PrepareSectionData looks them up.
			if (Page.IsPostBack == false)
			{
				// * Bind the data in the control *
				EnsureChildControls();
				PrepareSectionData();
			}
		}

			
	#endregion
	}
}
