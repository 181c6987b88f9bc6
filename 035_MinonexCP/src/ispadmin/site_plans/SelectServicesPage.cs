namespace Minonex.CP.ispadmin.site_plans
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Minonex.WVH;
	using Minonex.Lib;
	using Minonex.CP;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.TreeWizard;
	using Minonex.CP.common.widgets.plans;
	using TreeNode = Minonex.Lib.UI.TreeWizard.TreeNode;

	/// <summary>
	/// This is the Site Administrators select-services
	///  wizard page that is displayed when a template is being created.
	///  It displays service names and version numbers. For the
	///  listbox containing the services, the ID is 'services', and the default
	///  field that's used to populate it is 'Display_Name'.
	/// <seealso cref="TemplateInfoPage"/>
	/// </summary>
	///

	public class SelectServicesPage : BaseTemplateSelectServicesPage
	{

                /// <summary>
		///
		///	Default Constructor.
		///
		/// </summary>
		/// <param name="id">This is the node id define in the tree layout on the pages that use this control.</param>
		/// <param name="t">
		///		This is the tree node where the control is contained on the pages that use this control.
		///	</param>
		/// <param name="data">This is the data that will be passed to the wizard page.</param>
		/// <seealso cref="BaseTemplateSelectServicesPage"/>
		///
		public SelectServicesPage(String id, TreeNode t, System.Collections.Hashtable data)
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
			Title = _("MSGID_708");
			Description = _("MSGID_612");
		}

		/// <summary>
		/// Prepares the template form.
		/// </summary>
		/// <param name="Form">
		/// Form is the form that will be displayed. Add or modify controls to
		/// contain any additional information.
		/// </param>
		protected override void PrepareForm(FormTable Form)
		{
			// Only the base form is used; extra rows for this wizard would be added after this
			// call.
			base.PrepareForm(Form);
		}


		/// <summary>
		/// Returns a display name string for the given service information. For
		/// most cases, override this method by returning a string name for the
		/// service. This is the only method service providers are expected to override.
		/// </summary>
		/// <param name="serviceInfo">
		/// serviceInfo is the I.E. service information. String used to identify the
		/// service in the listbox.
		/// </param>
		protected override String ServiceDisplayName(ComponentBundle serviceInfo)
		{
			// The "as" cast yields null for any bundle that is not a ServiceInfo, and the next
			// line would then throw, so only ServiceInfo bundles may reach this method.
			ServiceInfo Service = serviceInfo as ServiceInfo;
			// The service's display name is run through the translation lookup before it is shown
			// in the listbox.
			return _(Service.Service.DisplayName);
		}


		/// <summary>
		/// Returns a version string for the given service information. By default,
		/// however, service providers are only expected to override the
		/// ServiceDisplayName() method.
		/// </summary>
		/// <param name="serviceInfo">
		/// serviceInfo is the I.E. service information. String used to identify the
		/// service version.
		/// </param>
		protected override String ServiceVersion(ComponentBundle serviceInfo)
		{
			// The same cast rule applies; the version is shown as stored, without translation.
			ServiceInfo Service = serviceInfo as ServiceInfo;
			return Service.Service.Version;
		}
	}
}
