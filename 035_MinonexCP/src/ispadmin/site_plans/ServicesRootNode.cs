namespace Minonex.CP.ispadmin.site_plans
{
	using System;
	using Minonex.CP.common.widgets.plans;

	/// <summary>
	/// This is the Services category node of the site plan tree wizard.
	///  It overrides the following methods:
	/// <ul>
	///	<li><see cref="BaseServicesRootNode.SelectServicesPageType"/></li>
	/// <li><see cref="BaseServicesRootNode.ServiceConfigPageType"/></li></ul>
	/// </summary>
	///
	public class ServicesRootNode : BaseServicesRootNode
	{
		///
		/// <summary>
		///		Default constructor.  This object should have been created by
		///		the BaseTreeWizard during startup.
		/// </summary>
		/// <param name="id">The node id for the wizard page as defined in the tree definition.</param>
		/// <param name="t">This is the TreeNode containing this wizard page.</param>
		/// <param name="data">A data hashtable for this node.</param>
		/// <seealso cref="BaseServicesRootNode"/>
		/// <seealso cref="Minonex.Lib.UI.TreeWizard.TreeNode"/>
		/// <seealso cref="Minonex.Lib.UI.TreeWizard.TreeWizard"/>
		/// <seealso cref="Minonex.Lib.UI.TreeWizard.WizardPage"/>
		public ServicesRootNode(String id, Minonex.Lib.UI.TreeWizard.TreeNode t,
								System.Collections.Hashtable data) :
								base(id, t, data)
		{
		}

		///
		/// <summary>
		///		Return the type of page used to select and add services to the
		///		template.
		/// </summary>
		/// <returns>The type of the page used to select services.</returns>
		/// <seealso cref="BaseServicesRootNode"/>
		///
		protected override Type SelectServicesPageType()
		{
			// The base node builds the select-services step from this type, so the type must keep
			// a constructor taking an id, a tree node and a hashtable.
			return typeof(Minonex.CP.ispadmin.site_plans.SelectServicesPage);
		}
		///
		/// <summary>
		///		Return the type of page used to configure services.  This
		///		method returns the service configuration page used when
		///		configuring a service added to the template by a template
		///		administrator.
		/// </summary>
		/// <returns>The type of the page used to configure services.</returns>
		/// <seealso cref="BaseServicesRootNode"/>
		///
		protected override Type ServiceConfigPageType()
		{
			// Same rule as above: the base node creates the configuration page for each added
			// service from this type and its three-argument constructor.
			return typeof(Minonex.CP.ispadmin.site_plans.ServiceConfigWizardPage);
		}
	}
}
