/*
 * Page showing an organization plan's overview: a FormTable with name, description and enabled,
 * followed by one ServicePlanConfigOverviewTable per service plan config. RenderCanvas builds the
 * controls and records each table by service ID; InitializePageData then fills the form and each
 * table from PlanInfo.
 */
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.CP.Lib;
using Minonex.CP.common;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.site_plans
{
	/// <summary>
	/// Site plan template user interface for overview of a new site created from a plan
	/// </summary>
	public class overview_user_template : OrgTemplatePage
	{
		private FormTable _form;
		private IDictionary _options;

		/// <summary>
		/// Depends on _form and _options created by RenderCanvas; a plan config whose service ID
		/// has no table is skipped.
		/// </summary>
		protected override void InitializePageData()
		{
			IDictionary data = new Hashtable();
			data["name"] = PlanInfo.Plan.Name;
			data["description"] = PlanInfo.Plan.Description;
			data["enabled"] = PlanInfo.Plan.Enabled;
			_form.SetFormProperties(data);

			foreach(ServicePlanConfigInfo spcinfo in PlanInfo.ServicePlanConfigs) 
			{
				ServicePlanConfigOverviewTable table = _options[spcinfo.ServiceID.ID] as ServicePlanConfigOverviewTable;
				if (table != null) 
				{
					table.SetConfig(spcinfo);
				}
			}
		}

		protected override void RenderCanvas()
		{	
			SetDiveInToolbar(new OrgTemplateSingularToolbar(PlanInfo));

			Html form = new Html();
			
			_form = new FormTable();
			HelpId = "overview_organization_plan";
			_form.Title = _("MSGID_1110");
			_form.Mode = FormTableMode.Edit;
			_form.HasButtons = false;	// Not to render table buttons
			_form.Rows.Add(new SubtitleRow(_("MSGID_270")));
			_form.Rows.Add(new TextBoxRow("name", _("MSGID_1035")));
			_form.Rows.Add(new TextBoxRow("description", _("MSGID_535")));
			// The icon path is read from login-level data and converted with ToString, so it must
			// be present there.
			CheckBoxRow enabledRow = new CheckBoxRow("enabled", _("MSGID_992"), Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString());
			enabledRow.EmbeddedHelpMsg = _("MSGID_4F3FEE5");
			_form.Rows.Add(enabledRow);
			form += _form;
			 
			_options = new Hashtable();
			// Reseller services of the working organization unit supply the display names for each
			// table.
			ResellerServiceInfo[] services = Minonex.CP.Lib.ResellerAdminGlobals.WorkingOU().Services;
			
			foreach(ServicePlanConfigInfo spcinfo in PlanInfo.ServicePlanConfigs) 
			{
				form += HtmlUtil.Br(1);
				ServicePlanConfigOverviewTable options = new ServicePlanConfigOverviewTable(spcinfo, services);
				// Keyed by integer service ID; a later config with the same service ID replaces
				// the earlier table here, though both are added to the page.
				_options[spcinfo.ServiceID.ID] = options;
				form += options;
			}
			
			SetHtml(form);
		}
	}
}
