/*
 * Writes an edited user service back to the engine. It rebuilds the component list from the
 * options form and sends the whole service in one update. On success it redirects to the overview;
 * on any error it shows a localized message and stays on the page.
 */
using System;
using System.Collections;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.CP.siteadmin.users
{
	public partial class service_edit
	{
		/// <summary>
		/// Saves the user's service as the form holds it: the service's options, the components kept (ticked)
		/// with their options, and the site's components newly ticked; then back to the overview, as cancel goes.
		/// </summary>
		private void UpdateUser()
		{
			try
			{
				VirtualServiceUserInfo service = VirtualServiceUserInfo;
				service.Service.config = _options.GetServiceConfig();
				IDictionary configs = _options.GetServiceComponentConfigs();
				ArrayList components = new ArrayList();
				// Records every component the user already had, ticked or not, so the second loop
				// adds only site components that are new to the user.
				Hashtable had = new Hashtable();
				foreach (VirtualServiceComponentUserData component in service.Components)
				{
					had[component.ServiceComponentID.ID] = component;
					// A user component the form returned no settings for is left out of the saved
					// list.
					if (configs.Contains(component.ServiceComponentID.ID))
					{
						component.config = configs[component.ServiceComponentID.ID] as EDictionary;
						components.Add(component);
					}
				}
				foreach (VirtualServiceComponentData siteComponent in VirtualServiceInfo.VirtualServiceComponents)
					if (configs.Contains(siteComponent.ServiceComponentID.ID) && !had.Contains(siteComponent.ServiceComponentID.ID))
					{
						// A newly ticked site component is given only its two ids and its
						// settings.
						VirtualServiceComponentUserData component = new VirtualServiceComponentUserData();
						component.ServiceComponentID = siteComponent.ServiceComponentID;
						component.VirtualServiceComponentID = siteComponent.VirtualServiceComponentID;
						component.config = configs[siteComponent.ServiceComponentID.ID] as EDictionary;
						components.Add(component);
					}
				service.Components = (VirtualServiceComponentUserData[])components.ToArray(typeof(VirtualServiceComponentUserData));
				ProvEngine.UserUpdateServices(UserKey, new VirtualServiceUserInfo[] { service });
				// Passing false lets the response finish instead of aborting the thread, so the
				// redirect does not land in the catch below.
				Response.Redirect("overview.aspx", false);
			}
			catch (Exception ex)
			{
				SetErrorMessage(_("MSGID_890"), ex);
			}
		}
	}
}
