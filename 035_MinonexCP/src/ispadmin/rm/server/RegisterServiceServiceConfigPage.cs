using System.Web.UI;
using System.Collections;

using Minonex.Lib.UI.TreeWizard;
using Minonex.CP.common;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.ispadmin.rm.server
{
	/// <summary>
	/// Wizard page to configure the selected service components when registering a server.
	/// </summary>
	public class RegisterServiceServiceConfigPage : WizardPage
	{
		// Controls
		private	ServiceComponentInstancesOptionsTable		_configTable;
		
		public RegisterServiceServiceConfigPage(string id, TreeNode t, Hashtable data)
		: base(id, t, data)
		{
			return;
		}

		public override void Initialize(Hashtable initData)
		{
			Title = _("MSGID_1171");
			Description = _("MSGID_293");
		}

		new public RegisterServerWizard Wizard
		{
			get	{ return (RegisterServerWizard)base.Wizard; }
		}

		protected ServiceInfo ServiceInfo
		{
			get
			{
				return Wizard.SelectedServiceInfoWithSelectedComponents;
			}
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			// The table is built from the wizard's selected service and its selected components,
			// so it reflects whatever the earlier wizard pages chose.
			_configTable = new ServiceComponentInstancesOptionsTable(ServiceInfo);
			// Turned off so this page accepts having no component options set.
			_configTable.EnforceAtLeastOneComponent = false;
			_configTable.ServiceComponentFormCreator = new ServiceComponentOptionsFormCreator(this.GetServiceComponentOptionsForm);
			
			Controls.Add(_configTable);
		}
		
		/// <summary>
		/// Called by ServiceComponentInstancesOptionsTable to get a form for the selected service component.
		/// </summary>
		/// <returns>The Form, or null if none</returns>
		private ServiceComponentForm GetServiceComponentOptionsForm(ComponentData svccomp)
		{
			// The component is looked up by name and version together; a pair with no registered
			// instance yields no form.
			IServiceComponentInstance ci = ServiceManager.GetServiceComponentInstance(new ServiceComponentID(svccomp.ComponentName, svccomp.ComponentVersion));
			if (ci == null)
				return null;
	
			// Use this service component instance's form handler.
			return ci.CreateForm();
		}
		
		protected override void LoadPageData(IDictionary data)
		{
			// Setup service config for selected components.
			IDictionary serviceConfig = data["config"] as IDictionary;
			// Before the child controls exist the table is null, and a wizard with no saved
			// "config" entry has nothing to restore, so both cases are skipped.
			if(_configTable != null && serviceConfig != null)
			{
			    _configTable.SetServiceComponentConfigs(serviceConfig);
			}
		}
		
		protected override void SavePageData(IDictionary data)
		{
			// put the service configs into wizard data
			if(_configTable != null)
			{
				// Overwrites any earlier "config" entry, so the table's current values always
				// replace what a previous visit stored.
				data["config"] = _configTable.GetServiceComponentConfigs();
			}
		}
	}
}
