namespace Minonex.CP.ispadmin.site_plans
{
	using System;

	using Minonex.WVH;
	using Minonex.Lib.UI.TreeWizard;
	using Minonex.Lib.UI.FormTable;
	using Minonex.CP.common.widgets.plans;
	using Minonex.Lib;


	/// <summary>
	/// The template wizard page asking the admin to name the plan.
	/// <seealso cref="BaseTemplateInfoPage">base class</seealso>.
	/// </summary>
	public class TemplateInfoPage: BaseTemplateInfoPage
	{
		/// <summary>
		///		Default constructor.
		/// </summary>
		/// <param name="id">The node id for the wizard page (as defined on the node itself).</param>
		/// <param name="t">The tree node containing this wizard page</param>
		/// <param name="data">Data for this wizard page.</param>
		/// <seealso cref="BaseTemplateInfoPage"/>
		/// <seealso cref="TreeNode"/>
		public TemplateInfoPage(String id, TreeNode t, System.Collections.Hashtable data)
								: base(id, t, data)
		{
		}

		///
		/// <summary>
		///	Implements the TreeWizard.WizardPage that enables page initialization at runtime.
		/// </summary>
		/// <param name="initData">a hashtable containing the initialization data.</param>
		///
		/// <seealso cref="WizardPage" />
		/// <seealso cref="TreeNode" />
		/// <seealso cref="TreeWizard" />
		public override void Initialize(System.Collections.Hashtable initData)
		{
			// Title and description are set here at runtime rather than in the constructor, as the
			// tree wizard calls Initialize after the page exists.
			Title = _("MSGID_607");
			Description = _("MSGID_1167");
		}

		///
		/// <summary>
		///		Provide additional form controls that make up this wizard.
		/// </summary>
		/// <param name="Form">The form table used to *add* additional controls.</param>
		/// <seealso cref="BaseTemplateInfoPage"/>
		/// <seealso cref="TemplateInfoPage"/>
		///
		protected override void PrepareForm(FormTable Form)
		{
			// Name | textbox | It's the name
			Form.Rows.Add(new TextBoxRow("name", _("MSGID_1168"),
										FormTableFlags.Required, true));

			// Description | textbox | It's a description
			Form.Rows.Add(new TextBoxRow("description", _("MSGID_535")));
		}
	}
}
