namespace Minonex.CP.ispadmin
{
	using System;
	using System.Collections;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.WVH;
	using ServicePlugin = Minonex.WVH.ServicePlugin;
	using Minonex.CP.Lib;

	/// <summary>
	/// "About..." form showing service version information
	/// </summary>
	public class AboutServiceForm : FormTable
	{
		/// <summary>
		/// rname of service
		/// </summary>
		private ServiceInfo service;

		/// <summary>
		/// list with all the version entries
		/// </summary>
		private ArrayList version_list;

		/// <summary>
		/// Display About Service Form
		/// </summary>
		/// <param name="svc">service object</param>
		public AboutServiceForm(ServiceInfo svc)		
		{
			// With a null service both fields stay null, and OnInit and LoadForm then render no
			// version rows.
			if(svc != null)
			{
				this.service = svc;
				this.version_list = new ArrayList();
			}
		}

		/// <summary>
		/// Sets up all the rows in the form we're about to display.
		/// (Only done once, when then page loads).
		/// </summary>
		/// <param name="e">This form's FormTableEvent object</param>
		protected override void OnInit(EventArgs e)
		{
			if(this.service != null)
			{
				ServiceComponentID id = new ServiceComponentID
					(this.service.Service.Name, 
					this.service.Service.Version);

				// The lookup key is the component ID text followed by the plugin type name, for
				// example the ID string plus "Frontend".
				Minonex.CP.services.VersionInfo pInfo = 
					Minonex.CP.services.PluginManager.Instance.GetVersionInfo
					(id.ToString() + ServicePlugin.PluginType.Frontend.ToString());

				// Component versions are gathered only when the frontend plugin exists, so a
				// service with no frontend shows no rows at all.
				if(pInfo != null)
				{
					this.version_list.Add(pInfo);

					// Get the frontend version information
					// for all the components
					foreach (ServiceComponentData scom in this.service.ServiceComponents)
					{
						id = new ServiceComponentID(scom.Name, scom.Version);
						pInfo = Minonex.CP.services.PluginManager.Instance.GetVersionInfo
							(id.ToString() + ServicePlugin.PluginType.Component.ToString());

						if (pInfo != null)
						{
							this.version_list.Add(pInfo);
						}
					}
				}

				// Set up all the rows  in the form we're about to display. 
				// (Only done once, when then page loads).
				foreach (Minonex.CP.services.VersionInfo pinfo in this.version_list)
				{
					// The UID prefixes every row name so that rows from different plugins do not
					// collide.
					string appendtext = pinfo.UID.ToString();
					FormTableRow row;

					switch(pinfo.ComponentType)
					{
						case ServicePlugin.PluginType.Provisioning :
						case ServicePlugin.PluginType.Status :
						case ServicePlugin.PluginType.Component :
						case ServicePlugin.PluginType.BillingConfig :
						{
							row = new TextBoxRow(appendtext+"product", pinfo.UID.ToString());
							this.Rows.Add(row);
							break;
						}
						case ServicePlugin.PluginType.Frontend :
						default :
						{
							// Frontend and unknown types get a service-name row plus a version
							// row; the other types get only a version row labelled with the UID.
							row = new TextBoxRow(appendtext+"service", this._("MSGID_980"));
							this.Rows.Add(row);

							row = new TextBoxRow(appendtext+"product", this._("MSGID_537"));
							this.Rows.Add(row);
							break;
						}
					}

					if(pinfo.AssemblyCopyright != null && !pinfo.AssemblyCopyright.Equals(string.Empty))
					{
						row = new TextBoxRow(appendtext+"copyright", this._("MSGID_411"));
						this.Rows.Add(row);
					}

					if(pinfo.AssemblyDescription != null && !pinfo.AssemblyDescription.Equals(string.Empty))
					{
						row = new TextBoxRow(appendtext + "description", this._("MSGID_535"));
						this.Rows.Add(row);
					}
				}
			}

			this.HasButtons = false;
		}

		/// <summary>
		/// Populates this form with all the dynamic data we plan to display.
		/// (Done every time the form is loaded).
		/// </summary>
		public void LoadForm()
		{
			if(this.service != null)
			{
				Hashtable attributes = new Hashtable();

				// display all our information
				foreach (Minonex.CP.services.VersionInfo pinfo in this.version_list)
				{
					string appendtext = pinfo.UID.ToString();

					// Components get no service-name value, which matches the Component case in
					// OnInit that creates no service row.
					if(pinfo.ComponentType != ServicePlugin.PluginType.Component && 
						!attributes.ContainsKey(appendtext + "service")) 
					{
						attributes.Add(appendtext+"service", this._(this.service.Service.DisplayName));
					}

					// Guards the add, because two entries with the same UID would make
					// Hashtable.Add throw on a duplicate key.
					if(!attributes.ContainsKey(appendtext + "product"))
					{
						attributes.Add(appendtext + "product", pinfo.AssemblyVersion);
					}

					if(pinfo.AssemblyCopyright != null && !pinfo.AssemblyCopyright.Equals(string.Empty))
					{
						attributes.Add(appendtext + "copyright", pinfo.AssemblyCopyright);
					}

					if(pinfo.AssemblyDescription != null && !pinfo.AssemblyDescription.Equals(string.Empty))
					{
						attributes.Add(appendtext + "description", 
							pinfo.AssemblyDescription);
					}
				}
				this.SetFormProperties(attributes);
			}
		}
	}
}
