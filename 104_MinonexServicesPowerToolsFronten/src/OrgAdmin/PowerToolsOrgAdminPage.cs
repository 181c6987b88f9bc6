/*
 * Base page that lazily creates one backend per page instance and throws whenever its Config is
 * null. Every derived page therefore fails with a disabled-service message until the service is
 * configured.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.siteadmin;
using Minonex.CP.Lib.Pages;
using Minonex.CP.Lib;
using Minonex.WVH;

namespace Minonex.Services.PowerTools.Frontend.OrgAdmin
{
	public class PowerToolsOrgAdminPage : VirtualServiceComponentOrgAdminPage
	{
		private PowerToolsVSCBackend _VSCBackend;

		protected virtual PowerToolsVSCBackend VSCBackend
		{
			get
			{
				if (_VSCBackend == null)
				{
					_VSCBackend = new PowerToolsVSCBackend();
				}
				if(_VSCBackend.Config == null)
					throw new Exception("The service is currently disabled. Please contact your Administrator for enabling.");

				return _VSCBackend;
			}
		}
	}
}
