/*
 * Add-capacity version of the capacity page: it sets the header and button texts, leaves
 * `_isRevoke` false, and implements `UpdateCapacity` by delegating the quotas through the
 * provisioning engine. A private helper reads the reseller's finite disk and MSSQL storage limits
 * for WebHosting.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
	
namespace Minonex.CP.ispadmin.reseller
{
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Controls;

	using Minonex.CP.Lib;

	using Minonex.WVH;
	using Minonex.ResourceManager;
	using Minonex.Lib;
	using Minonex.Lib.DataBase;

	using Minonex.Lib.Reporting;

	/// <summary>
	/// Access to this page requires the Operations secondary login role.
	/// </summary>
	[SecRoleAccess (SecondaryLoginRole.Operations)]
	public class reseller_add_capacity : ResellerAddRevokeCapacityBasePage
	{
		public reseller_add_capacity()
		{
			this._columnHeaderText = _("MSGID_281");
			this._buttonText = _("MSGID_920");
		}

		protected override void UpdateCapacity (PoolData pool, QuotaGroupData quotagroup, OUKey ouid, QuotaData[] quotas)
		{
			try { 
				WVH.IProvEngineConn pe = CP.ConnectionManager.CurrentProvEngine();
				pe.DelegateCapacity (pool, quotagroup, ouid, quotas);
			}  
			catch (Exception errorOccured) {
				SetErrorMessage (_("MSGID_2467BEB8"), errorOccured);
				// Rethrowing after setting the message sends the failure on to `ChangeCapacity`'s
				// catch, so the redirect does not run.
				throw;
			}
		}

		/// <summary>
		/// Both outputs stay -1 unless a finite quota of the matching type is found in the
		/// reseller's capacity for the WebHosting service.
		/// </summary>
		private void GetResellerDiskQuotaConfig(IProvEngine pe, OUKey ouid, out long DiskQuota, out long MSSQLDiskQuota)
		{
			DiskQuota = -1;
			MSSQLDiskQuota = -1;
			ResellerServiceInfo[] resinfo = pe.GetResellerCapacity(ouid , null) ;/* perhaps a role key would be better */                    
			for (int i=0; i < resinfo.Length;i++ ){
				if ( resinfo[i].Service.ServiceName == "WebHosting" ) {
					foreach (QuotaData quota in resinfo [i].Quotas )	{
				
						if ( quota.quotaTypeId.ToUpper() == "F0758450-3059-459E-8549-999EFD94A8E9"  /* DiskQuota */
							&& quota.isFinite ) {
							DiskQuota = (int) quota.limit;
							// Stops at the first finite match, so any later disk quotas of the
							// same type are ignored.
							break;
						}
					}
					foreach (ResellerServiceComponentData c in resinfo [i].ServiceComponents )	
					{
						if( c.Name  == "mssql" ) 
						{
							foreach (QuotaData quota in c.Quotas)
							{
								if (quota.quotaTypeId.ToUpper () == "09A6BB31-810A-4E5E-A7CC-53BAC8141F55" /* MSSQL Storage*/
									&& quota.isFinite) 
								{
									MSSQLDiskQuota = (int) quota.limit ;
									break;
								}
							}
						}
					}
				}
			}
		}
	}
}
