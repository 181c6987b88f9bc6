/*
 * Sets up the shared add/revoke capacity page for revoking, and supplies UpdateCapacity, which
 * sends the revocation to the provisioning engine under the reseller's role. A private helper
 * reads the reseller's current finite disk and MSSQL disk quotas from the WebHosting capacity
 * data.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH.PluginHelper;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.ResourceManager;

namespace Minonex.CP.ispadmin.reseller 
{
	/// <summary>
	/// Summary description for reseller_revoke_capacity.
	/// </summary>
	[SecRoleAccess(SecondaryLoginRole.CLASSID)]
	public class reseller_revoke_capacity : ResellerAddRevokeCapacityBasePage
	{
		public reseller_revoke_capacity()
		 : base()
		{
			// Set in the constructor so the base page uses revoke labels and behaviour.
			_buttonText = _("MSGID_920");
			_columnHeaderText = _("MSGID_1107");
			_isRevoke = true;
		}

		protected override void UpdateCapacity(
			PoolData pool, QuotaGroupData quotagroup,
			OUKey ouid, QuotaData[] quotas)
		{
			try
			{
				// The reseller is identified to the engine by a role built from its RoleID.
				RoleData roleData = new RoleData(ResellerInfo.Reseller.RoleID);
				IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
				provEngine.RevokeCapacity(pool, roleData,
					quotagroup, quotas);
			}
			catch (Exception ex)
			{
				SetErrorMessage(_("MSGID_2467BEB8"), ex);
				// After the message is set, the exception is rethrown so the caller also sees the
				// failure.
				throw;
			}
		}
		// We need to figure out if we already have any
		// capacity so we know how much
		// we can revoke at maximum.
		private void GetResellerDiskQuotaConfig(
			IProvEngine pe, OUKey ouid,
			out long DiskQuota,
			out long MSSQLDiskQuota)
		{
			// -1 stays in place when no matching finite quota is found.
			DiskQuota = -1;
			MSSQLDiskQuota = -1;

			ResellerServiceInfo[] resServices = pe.GetResellerCapacity(ouid, null);
			for ( int i = 0; i < resServices.Length; ++i )
			{
				if ( resServices[i].Service.ServiceName == "WebHosting" )
				{
					foreach ( QuotaData q in resServices[i].Quotas )
					{
						// Only finite quotas of this type count, and the first match ends the
						// search.
						if ( q.quotaTypeId.ToUpper() == "F0758450-3059-459E-8549-999EFD94A8E9" && q.isFinite )
						{
							DiskQuota = (int) q.limit;
							break;
						}
					}
					foreach ( ResellerServiceComponentData compData 
							  in resServices[i].ServiceComponents )
					{
						// The MSSQL disk quota is read only from the component named "mssql".
						if ( compData.Name == "mssql" )
						{
							foreach ( QuotaData q in compData.Quotas )
							{
								if ( q.quotaTypeId.ToUpper() == "09A6BB31-810A-4E5E-A7CC-53BAC8141F55" && q.isFinite )
								{
									MSSQLDiskQuota = (int) q.limit;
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
