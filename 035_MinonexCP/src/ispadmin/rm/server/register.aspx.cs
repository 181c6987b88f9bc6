/*
 * Hosts the admin wizard that registers a server. On submit, it creates a pool first if the wizard
 * asks for one, reusing the existing pool when the name already exists. It then builds the service
 * component keys and configurations and passes them with the quotas to the provisioning engine.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.rm.server
{
	[ SecRoleAccess(SecondaryLoginRole.Admin) ]
	public class register : ISPAdminPage
	{
		RegisterServerWizard _wizard;

		public override void RenderForm()
		{
			Html html = new Html();
			_wizard = new RegisterServerWizard();
			_wizard.Title = _("MSGID_52");
			_wizard.Submit += new EventHandler(WizardSubmit);
			_wizard.CancelUrl = "resource_list.aspx";
			_wizard.DoneUrl = "resource_list.aspx";
			html += _wizard;
			SetHtml(html);
		}

		private void WizardSubmit(object sender, EventArgs e)
		{
			try
			{
				ResourceData resData = _wizard.ResourceData;
				QuotaData[] quotas = _wizard.Quotas;
				PoolData pool = _wizard.PoolData;
				IProvEngineConn IPV = ConnectionManager.CurrentProvEngine();

				if(this._wizard.ShouldCreateNewPool)
				{
					try 
					{ 
						pool = IPV.AddPool(pool); 
					}
					catch (SDPException ex) 
					{
						// A duplicate key means the pool already exists, so it is fetched instead;
						// any other engine error is rethrown.
						if (ex.ExcDetails.Type == "Minonex.WVH.DBDuplicateKeyException")
							pool = IPV.GetPool(pool);
						else 
							throw;
					}
				}
				resData.poolId = pool.id;

				IDictionary servConfig = _wizard.ServiceComponentInstanceConfig;
				ServiceInfo servInfo = _wizard.SelectedServiceInfoWithSelectedComponents;

				int count = servInfo.ServiceComponents.Length;
				ServiceComponentKey[] servcompKeys = new ServiceComponentKey[count];
				EDictionary[] servcompConfigs = new EDictionary[count];

				// Without per-component configuration, every selected component is registered and
				// its config entries stay null.
				if(servConfig.Count == 0)
				{
					int k = 0;
					foreach(ServiceComponentData servcomData in servInfo.ServiceComponents)
						servcompKeys[k++] = servcomData.ServiceComponentID;
				}
				else
				{
					int i = 0;
					IDictionaryEnumerator enumerator = servConfig.GetEnumerator();
					while(enumerator.MoveNext())
					{
						// The dictionary keys are integer component IDs; keys and configs share an
						// index, so they stay paired.
						servcompKeys[i] = new ServiceComponentKey((int)enumerator.Key);
						servcompConfigs[i] = enumerator.Value as EDictionary;
						++i;
					}
				}

				resData = IPV.RegisterServer(resData, servcompKeys, servcompConfigs, quotas);
			}
			catch (Exception ex)
			{
				// The error message is set before the exception is rethrown.
				SetErrorMessage( _("MSGID_859"), ex);
				throw;
			}
		}
	}
}
