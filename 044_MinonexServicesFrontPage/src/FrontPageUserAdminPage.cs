/*
 * Base page for user-level FrontPage pages; VSCUBackend creates one backend on first use and,
 * unlike the admin base pages, does not check its config.
 */
using Minonex.CP.useradmin;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using System.Web.UI.WebControls;
namespace Minonex.Services.FrontPage
{
	public class FrontPageUserAdminPage : VirtualServiceComponentUserPage
	{
		private FrontPageVSCUBackend _VSCUBackend; 
		protected virtual FrontPageVSCUBackend VSCUBackend
		{
			get
			{
				if (_VSCUBackend == null)
					_VSCUBackend = new FrontPageVSCUBackend(); 
				return _VSCUBackend; 
			}
		}
	}
}
