namespace Minonex.CP.siteadmin
{
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.CP.services;
	using Minonex.WVH;
	using ServicePlugin = Minonex.WVH.ServicePlugin;

	using System;
	using System.Collections;

	/// <summary>
	/// AboutServiceForm.
	/// </summary>
	public class AboutServiceForm : FormTable
	{
		#region Instance Variables
		/***********************************************************
		 * Instance Variables of AboutServiceForms
		 */
		private ServiceInfo service;
		/// <summary>
		/// Filled in OnInit and read again in LoadForm. It is only created when a service is given,
		/// so both methods check service before using it.
		/// </summary>
		private ArrayList version_list;
		#endregion Instance Variables

		#region Constructor
		/***********************************************************
		 * Constructor of AboutServiceForms
		 */
		public AboutServiceForm(ServiceInfo svc)
		{
			if( svc != null)
			{
				service = svc;
				version_list = new ArrayList();
			}
		}
		#endregion Constructor
		#region Inherited Functions
		#region OnInit
		protected override void OnInit(EventArgs e)
		{
			if( service != null)
			{
				ServicePlugin.PluginType servComponent = ServicePlugin.PluginType.Service;
				ServiceComponentID svc_id = new ServiceComponentID(service.Service.Name, service.Service.Version);
				// The lookup key is the component ID's string with the plugin type appended. If
				// the service itself has no version record, its components are not looked up at
				// all.
				VersionInfo v_info = PluginManager.Instance.GetVersionInfo(svc_id.ToString() + servComponent);
				if( v_info != null)
				{
					version_list.Add(v_info);

					foreach( ServiceComponentData svcData in service.ServiceComponents)
					{
						servComponent = ServicePlugin.PluginType.ServiceComponent;
						svc_id = new ServiceComponentID(svcData.Name, svcData.Version);
						v_info = PluginManager.Instance.GetVersionInfo(svc_id.ToString() + servComponent);
						if( v_info != null)
						{
							version_list.Add(v_info);
						}
					}
				}

				string uid;
				foreach(VersionInfo vInfo in version_list)
				{
					uid = vInfo.UID.ToString();
					// Packages and any type not listed get a service-name row and a version row.
					// Component and resource types get only a version row, labelled with the UID
					// itself.
					switch( vInfo.ComponentType)
					{
						case ServicePlugin.PluginType.Resource:
						case ServicePlugin.PluginType.ResourceInstance:
						case ServicePlugin.PluginType.ServiceComponent:
						case ServicePlugin.PluginType.VirtualServiceComponent:
							FormTableRow textProduct = new TextBoxRow(uid + "product", vInfo.UID.ToString());
							Rows.Add(textProduct);
							break;
						case ServicePlugin.PluginType.Package:
						default:
							FormTableRow textService = new TextBoxRow(uid + "service", _("MSGID_980"));
							Rows.Add(textService);
							FormTableRow textProductVersion = new TextBoxRow(uid + "product", _("MSGID_537"));
							Rows.Add(textProductVersion);
							break;
					}
					if( vInfo.AssemblyCopyright != null && !vInfo.AssemblyCopyright.Equals(String.Empty))
					{
						FormTableRow textCopyright = new TextBoxRow(uid + "copyright", _("MSGID_411"));
						Rows.Add(textCopyright);
					}
					if( vInfo.AssemblyDescription != null && !vInfo.AssemblyDescription.Equals(String.Empty))
					{
						FormTableRow textDescription = new TextBoxRow(uid + "description", _("MSGID_535"));
						Rows.Add(textDescription);
					}
				}
			}
		}
		#endregion OnInit
		#endregion Inherited Functions

		#region LoadForm
		/// <preamble>
		/// Populates the form with the version, copyright and
		/// description of the service and its components.
		/// </preamble>
		public void LoadForm()
		{
			if( service != null)
			{
				Hashtable dict = new Hashtable();
				foreach(VersionInfo vInfo in version_list)
				{
					string uid = vInfo.UID.ToString();
					// ContainsKey keeps a repeated UID from adding the same key twice, because
					// Hashtable.Add throws on a duplicate key.
					if( vInfo.ComponentType != ServicePlugin.PluginType.ServiceComponent
						&& !dict.ContainsKey(uid + "service") )
					{
						dict.Add(uid + "service", _(service.Service.DisplayName));
					}
					if( !dict.ContainsKey(uid + "product"))
					{
						dict.Add(uid + "product", vInfo.AssemblyVersion);
					}
					if( vInfo.AssemblyCopyright != null && !vInfo.AssemblyCopyright.Equals(String.Empty))
					{
						dict.Add(uid + "copyright", vInfo.AssemblyCopyright);
					}
					if( vInfo.AssemblyDescription != null && !vInfo.AssemblyDescription.Equals(String.Empty))
					{
						dict.Add(uid + "description", vInfo.AssemblyDescription);
					}
				}
				SetFormProperties(dict);
			}
		}
		#endregion LoadForm

	}//class AboutServiceForm
}//namespace Minonex.CP.siteadmin
