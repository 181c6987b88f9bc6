/*
 * Builds reseller-admin screens for organizations, organization plans and reseller services.
 * OrgOverviewPage shows a read-only site form followed by one usage-only quota table per reseller
 * service of the site's unit. AddOrgSummaryWizardPage is the last step of the organization wizard
 * and shows the wizard's site data read-only. OrgTemplateSingularToolbar turns edit, suspend,
 * activate and remove commands into provisioning-engine calls, then redirects. service_list binds
 * a ServiceList fliplist to an SvcsListData table built from the reseller's services, and handles
 * remove commands posted back from it.
 */
using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Fliplist = Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.Portal;
using Minonex.ResourceManager;
using Minonex.CP.Lib;
using Minonex.CP.Lib.CustomLinks;
using Minonex.CP.ispadmin.reseller;
using Minonex.CP.ispadmin.rm;

namespace Minonex.CP.ispadmin.sites
{
    /// <summary>
    /// InitializePageData dereferences m_site_form, which only RenderCanvas assigns, so it relies
    /// on RenderCanvas having run first.
    /// </summary>
    public class OrgOverviewPage : OrgBasePage
	{
		public OrgOverviewPage()
		{
		}

		private SitesForm m_site_form;

		protected override void InitializePageData()
		{
			m_site_form.LoadForm(this.SiteInfo);
		}

		protected override void RenderCanvas()
		{
			SetDiveInToolbar(new SingularToolbar());
			
			Html html = new Html();

			m_site_form = new SitesForm();
			m_site_form.Title = _("MSGID_347");		// _("Disk Allocation")
			// DisplayOnly with no buttons makes the disk allocation block a read-only summary.
			m_site_form.Mode = FormTableMode.DisplayOnly;
			m_site_form.HasButtons = false;
			HelpId="overview_organization_site";
			html += m_site_form;
			html += HtmlUtil.Br();

			// Fetches one capacity entry per reseller service for the site's organizational unit;
			// each entry becomes its own table below.
			ResellerServiceInfo[] r = GetResellerServiceInfoList(SiteInfo);

			foreach(ResellerServiceInfo s in r)
			{
				// Only the usage column is switched on, so each table shows current consumption
				// without allocated, available or sold figures.
				SiteServiceInfo_QuotaTable t = new SiteServiceInfo_QuotaTable(s,SiteInfo);
				t.ShowUsage = true;
				t.ShowAllocated = false;
				t.ShowAvailable = false;
				t.ShowSold = false;

                // Tables with nothing to show are skipped, so services without quota rows add
                // neither an empty table nor a line break.
                if (!t.IsEmpty)
                {
                    html += t;
                    html += HtmlUtil.Br();
                }
		    }

            SetHtml(html);
        }

		private ResellerServiceInfo[] GetResellerServiceInfoList(SiteInfo s)
		{
			// Any failure, including one from the engine call, is rethrown as an
			// InternalErrorException with a generic message, and the original exception is kept as
			// the inner exception.
			try 
			{   
				RoleData roleData = new RoleData(s.Site.RoleID);
				return ConnectionManager.CurrentProvEngine().GetResellerCapacity(s.Site.OUID,null);
			}
			catch (Exception e) 
			{
				throw new InternalErrorException(_("MSGID_582"), e); 	// _("Sorry, something went wrong. Please contact support for further help.")
			}
		}
	}

	/// <summary>
	/// Page linking to all the other AddOrganizationPages
	/// </summary>
	public class AddOrgSummaryWizardPage : Minonex.Lib.UI.Wizard.WizardPage 
	{
		public AddOrgSummaryWizardPage(Minonex.Lib.UI.Wizard.Wizard wizard) : base (wizard)
		{
			Title = _("MSGID_645");		// _("Final Confirm")
			Description = _("MSGID_995");	// _("Please review the options you have chosen. Click Finish to commit these options, or go back to modify your selection.")
		}

		protected FormTable Form;
		protected SitesForm _planForm;

		/// <summary>
		/// Returning null marks this as the final wizard page, with no step after it.
		/// </summary>
		public override Type NextPage
		{
			get { return null; }
		}

		protected virtual void SetDefaultPageData(IDictionary data)
		{ }
		
	
		/// <summary>
		/// The cast requires the hosting wizard to be an OrgWizard; any other wizard type throws
		/// InvalidCastException. It also needs _planForm, which CreateChildControls creates.
		/// </summary>
		protected override void LoadPageData(IDictionary data)
		{
			OrgWizard wiz = (OrgWizard) Wizard;
			_planForm.LoadForm(wiz.SiteInfo);
		}

		/// <summary>
		/// The page only displays data, so nothing is written back to the wizard dictionary.
		/// </summary>
		protected override void SavePageData(IDictionary data) {}

		protected override void CreateChildControls ()
		{
			_planForm = new SitesForm();
			_planForm.Title = _("MSGID_270");		// _("Disk Quotas")
			// The help context varies with whether the current login is a reseller administrator.
			_planForm.Help = new ContextHelp("add_organization_step5", ConnectionManager.CurrentProvEngine().Login.IsResAdmin);
			_planForm.Mode = FormTableMode.DisplayOnly;
			_planForm.HasButtons = false;
			Controls.Add(_planForm);
		}
	}

}

namespace Minonex.CP.ispadmin.site_plans
{
	/// <summary>FormTable for either creating a new plan or editing an existing one</summary>
	public class OrgPlanForm : FormTable
	{
		public OrgPlanForm()
		{
			// Only display settings are made here; title, help and rows are added in OnInit.
			Mode = FormTableMode.DisplayOnly;
			HasButtons = false;
		}

		protected override void OnInit (System.EventArgs e)
		{

			Title = _("MSGID_1110");
			Help = new ContextHelp("add_organization_plan_step4", ConnectionManager.CurrentProvEngine().Login.IsResAdmin);

			Rows.Add(new SubtitleRow(_("MSGID_270")));

			// The row keys "name" and "description" must match the Hashtable keys that LoadForm
			// fills.
			Rows.Add(new TextBoxRow("name", _("MSGID_1035")));

			Rows.Add(new TextBoxRow("description", _("MSGID_535")));
		}

		public void LoadForm(SitePlanInfo planInfo)
		{
			// A null plan leaves the form with its empty rows.
			if (planInfo != null)
			{
				Hashtable data = new Hashtable();

				data["name"] = planInfo.Plan.Name;
				data["description"] = planInfo.Plan.Description;

				SetFormProperties(data);
			}
		}
	}

	public class OrgTemplateSingularToolbar : IEToolbar
	{
		private string _param;
		private PlanDefInfo _planInfo;
		private PlanDefKey _planDefID;

		public OrgTemplateSingularToolbar(PlanDefInfo info)
		{
			MenuPosition = Position.RIGHT;
			NeedSeparator = true;
			ToolbarCommand += new CommandEventHandler (OnToolbarCommand);
			_planInfo = info;
			_planDefID = info.Plan.PlanDefID;
			// With a plan definition ID of 42, for example, _param is "?planDefID=42"; it is
			// appended to the edit link and to the overview redirect.
			_param = string.Format("?planDefID={0}", ((Key)info.Plan.PlanDefID).ID);
		}

		protected override void OnInit (System.EventArgs e)
		{
			// Items are added only when Globals.IsMarketing is true; otherwise the toolbar stays
			// empty.
			if (Globals.IsMarketing)
			{
				AddItem (_("MSGID_31"), "edit_org_template.aspx" + _param, "edit");
				// Exactly one of suspend or activate is offered, depending on the plan's current
				// Enabled flag; the command names are matched in OnToolbarCommand.
				if (_planInfo.Plan.Enabled)
					AddItem(_("MSGID_552"), "suspend");
				else 
					AddItem(_("MSGID_947"), "activate");

				AddItem (_("MSGID_22"), "remove");
			}
		}

		private void OnToolbarCommand (object sender, CommandEventArgs e)
		{
			// Unrecognised command names fall through to default and do nothing.
			switch (e.CommandName)
			{
				case "activate":
					SuspendResumePlan(true, _("MSGID_852"));
					break;
				case "suspend":
					SuspendResumePlan(false, _("MSGID_124"));
					break;
				case "remove":
					RemovePlan();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// remove the current plan, and forward to list_templates.aspx
		/// </summary>
		private void RemovePlan()
		{
			try 
			{
				IProvEngine engine = ConnectionManager.CurrentProvEngine();
				engine.DeleteSiteTemplate(_planDefID);

				// Passing false lets the request finish instead of aborting the thread. The
				// redirect is reached only after the delete succeeds; otherwise the catch shows
				// the error on the current page.
				Context.Response.Redirect("list_org_templates.aspx", false);
			}
			catch (Exception ex) 
			{
				Page.SetErrorMessage (_("MSGID_743"), ex);
			}
		}

		protected void SuspendResumePlan(bool enabled, string errorMsg)
		{
			try 
			{
				// The flag is changed on the held plan info before the save. After the save, the
				// redirect returns to the same plan's overview.
				_planInfo.Plan.Enabled = enabled;
				IProvEngineConn engine = ConnectionManager.CurrentProvEngine();
				engine.SetSiteTemplateInfo(_planInfo as SitePlanInfo);

				Context.Response.Redirect("overview_org_template.aspx" + _param, false);
			}
			catch (Exception ex) 
			{
				Page.SetErrorMessage (errorMsg, ex);
			}
		}

	}
}

namespace Minonex.CP.ispadmin.reseller
{
	/// <summary>
	/// This class sets up the layout of the list of services
	/// </summary>
	public class ServiceList : Minonex.Lib.UI.Fliplist.Fliplist
	{
		public ServiceList()
		{
		}

		protected override void OnInit(System.EventArgs e)
		{
			ID = "services";
			Title = _("MSGID_931");		// _("Services")

			// field name, column name, toggling enabled, reviewable, hyperlinked
			AddColumn("ServiceName", _("MSGID_980"), true, false, false);	// _("Service")
			AddColumn("ServiceVersion", _("MSGID_537"));					// _("Version")

			Fliplist.ActionsColumn actions = new Fliplist.ActionsColumn("ServiceID", _("MSGID_892"));		// _("Manage")
			// The "removesvc" action ID matches a boolean column in SvcsListData that enables the
			// button row by row; only reseller administrators get the action.
			if (ConnectionManager.CurrentProvEngine().Login.HasRole(SecondaryLoginRole.RESELLER_ADMIN))
				actions.Actions += new Fliplist.Action("removesvc", Fliplist.ActionType.REMOVE);
			actions.Command += new CommandEventHandler (ParentCommandHandler);
			actions.ItemStyle.Width = new Unit(160, UnitType.Pixel);
			AddColumn(actions);

			// ascending or descending
			SortField = "ServiceName";
		}
	}
}

namespace Minonex.CP.ispadmin.reseller
{
	/// <summary>
	/// Code behind for service_list
	/// </summary>
	public class service_list : ResellerBasePage
	{
		private ServiceList list;

		protected override void RenderCanvas()
		{
			Html html = new Html();

			// setup list
            list = new ServiceList();
		    list.ShowAlwaysAllItems = true;
			HelpId = "overview_organization_services";
			list.NoItemsText = _("MSGID_907");		// _("No Services Found")
			// The data source takes a snapshot of ResellerInfo.Services when it is constructed.
			list.DataSource = new SvcsListData(ResellerInfo);
			list.Command += new CommandEventHandler(this.Action_Command);
			// The Add Service link appears only for the reseller administrator role.
			if (RequireRole(SecondaryLoginRole.RESELLER_ADMIN))
				list.GlobalActions.Add(new ToolbarLink(_("MSGID_95"), "add_svc.aspx"));		// _("Add Service")

			html += list;
			SetHtml(html);
		}

		protected void Action_Command(object sender, CommandEventArgs e)
		{
			// The argument comes from the ServiceID column bound to the actions column; a
			// non-numeric value makes Convert.ToInt32 throw. The ID is put in Session before any
			// command is dispatched.
			int svrID = Convert.ToInt32(e.CommandArgument);
		
			Session["serviceID"] = svrID;

			// Only the command name "remove" triggers a deletion; any other command just leaves
			// the ID in Session.
			switch(e.CommandName) 
			{			
				case "remove":
					// remove stuff
					try 
					{
						RemoveService(svrID);				
					}
					catch (Exception ee) 
					{
						// The error is stored in the session so it survives the redirect that
						// follows, which reloads the list either way.
						SetSessionErrorMessage(_("MSGID_442"), ee);		// _("Unable to delete service")
					}
					Response.Redirect("service_list.aspx");
					break;
			}
		}

		private void RemoveService(int serviceid)
		{
			// Searches linearly by ServiceID.ID and deletes only the first match, using a
			// one-element key array built from the reseller PKID and the service ID.
			ArrayList services = new ArrayList(this.ResellerInfo.Services);
			foreach (ResellerServiceInfo serviceInfo in services)
			{
				if (serviceInfo.Service.ServiceID.ID == serviceid)
				{
					ResellerServiceKey[]  ResellerServiceKeyArray = new ResellerServiceKey[1];
					ResellerServiceKeyArray[0] = new ResellerServiceKey(this.ResellerInfo.Reseller.PKID,serviceid);
					ProvEngine.ResellerDeleteServices(ResellerInfo.Reseller.OUID, ResellerServiceKeyArray);
					return;
				}
			}

			// When no service matches, no exception is thrown; an error message is set instead, so
			// the caller's catch is not entered.
			CannotAccessServicesException ce = new CannotAccessServicesException();
			SetErrorMessage (	_("MSGID_1139"), // _("Given servce with Id {0} doesnt exists"),
								ce );

		}
	}

	/// <summary>The data to display in the service list flip list</summary>
	public class SvcsListData : Minonex.Lib.DataSource
	{
		private ResellerServiceInfo[] m_editServiceList;
		private ResellerInfo resellerinfo;

		public SvcsListData(ResellerInfo resellerinfo) 
		{
			this.resellerinfo = resellerinfo;
			// The array is captured here, so the table reflects the services as they were when the
			// page was built.
			m_editServiceList=resellerinfo.Services;
		}

		protected override DataView GetData()
		{
			DataTable		dataTable = new DataTable("Fliplist Data Table");
			// uid field is required
			dataTable.Columns.Add (new DataColumn("uid", typeof(int)));
			dataTable.Columns.Add (new DataColumn("ServiceName", typeof(string)));
			dataTable.Columns.Add (new DataColumn("ServiceVersion", typeof(string)));
			dataTable.Columns.Add (new DataColumn("ServiceID", typeof(int)));

			// fliplist columns needed to disable and enable buttons (by id)
			dataTable.Columns.Add (new DataColumn("addsvc", typeof(bool)));
			dataTable.Columns.Add (new DataColumn("editsvc", typeof(bool)));
			dataTable.Columns.Add (new DataColumn("removesvc", typeof(bool)));
			dataTable.Columns.Add ("movesvc", typeof(bool));

			// put it in the data source
			for (int i=0; i<m_editServiceList.Length; i++) 
			{
				
				ResellerServiceInfo serviceInfo = m_editServiceList[i];
				
				DataRow row = dataTable.NewRow();
				// The uid is the array position (0, 1, 2…), not the service ID; the real ID goes
				// in the ServiceID column.
				row["uid"] = i;
				// The display name is passed through the localisation lookup _() before it is
				// shown.
				row["ServiceName"] = _(serviceInfo.Service.ServiceDisplayName);
				row["ServiceVersion"] = serviceInfo.Service.ServiceVersion;
				row["ServiceID"] = serviceInfo.Service.ServiceID.ID;			
				row["addsvc"] = false;
				row["editsvc"] = true;
				row["removesvc"] = true;
				dataTable.Rows.Add(row);
			}
			return dataTable.DefaultView;
			
		}
	}
}
