namespace Minonex.CP.ispadmin.site_plans
{
	using System;
	using System.Collections;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.TreeWizard;
	using Minonex.WVH;
	using Minonex.CP.common.widgets.plans;

	/// <summary>
	/// Adding an organization template: its name and description, the services it gives with their
	/// settings, then the summary. PlanInfo is the SitePlanInfo for the engine.
	/// </summary>
	public class OrgTemplateWizard : PlanWizard
	{
		public OrgTemplateWizard() : base(FormTableMode.Add, -1) { }

		protected override TreeNode Root()
		{
			return new PlanTreeRoot(typeof(TemplateInfoPage), typeof(ServicesRootNode), typeof(BaseTemplateSummaryPage));
		}

		protected override Type PlanInfoType
		{
			get { return typeof(SitePlanInfo); }
		}

		protected override PlanDefInfo LoadPlanInfo(IProvEngineConn pe, int planID)
		{
			return pe.GetSiteTemplateInfo(new PlanDefKey(planID));
		}
	}

	/// <summary>The settings an organization template gives one service.</summary>
	public class ServiceConfigWizardPage : BaseTemplateServiceConfigPage
	{
		public ServiceConfigWizardPage(string id, TreeNode t, Hashtable data) : base(id, t, data) { }
	}
}
