namespace Minonex.CP.siteadmin.usertemplates
{
	using System;
	using System.Collections;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.TreeWizard;
	using Minonex.CP.common.widgets.plans;

	/// <summary>The user template's name, description and whether it is enabled.</summary>
	public class UserTemplateInfoPage : BaseTemplateInfoPage
	{
		public UserTemplateInfoPage(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

		public override void Initialize(Hashtable initData)
		{
			Title = _("MSGID_607");
			Description = _("MSGID_1167");
		}
	}

	/// <summary>The services node of the user template wizard: the site's services, each with its settings.</summary>
	public class ServicesRootNode : BaseServicesRootNode
	{
		public ServicesRootNode(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

		protected override Type SelectServicesPageType()
		{
			return typeof(BaseTemplateSelectServicesPage);
		}

		protected override Type ServiceConfigPageType()
		{
			return typeof(BaseTemplateServiceConfigPage);
		}
	}

	/// <summary>The user template as entered, read-only.</summary>
	public class SummaryWizardPage : BaseTemplateSummaryPage
	{
		public SummaryWizardPage(string id, TreeNode t, Hashtable data) : base(id, t, data) { }
	}
}
