using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.CP.useradmin;
using Minonex.CP.common;

namespace Minonex.Services.msftpsvc
{
	public class MsFtpsvcUserAdminPage : VirtualServiceComponentUserPage 
	{
		private MsFtpSvcVSCBackend _VSCBackend;

		private MSFTPUserBackendWrapper _VSCUBackend;

		//To protect the access to the _VSCBackend object
		protected virtual MsFtpSvcVSCBackend VSCBackend
		{
			get
			{
				if (_VSCBackend == null)
				{
					_VSCBackend = new MsFtpSvcVSCBackend();
				}
				//check to make sure the object is valid
				if (_VSCBackend.Config == null)
				{
					throw new Exception(_("MSGID_WVH_1A2B00D6"));
				}
				return _VSCBackend;
			}
		}
		/// <summary>
		/// User-level backend, built and checked the same way; Page_Load and the save step both
		/// depend on its Config.
		/// </summary>
		protected virtual MSFTPUserBackendWrapper VSCUBackend
		{
			get
			{
				if (_VSCUBackend == null)
				{
					_VSCUBackend = new MSFTPUserBackendWrapper();
				}
				//check to make sure the object is valid
				if (_VSCUBackend.Config == null)
				{
					throw new Exception(_("MSGID_WVH_1A2B00D6"));
				}
				return _VSCUBackend;
			}
		}
	}
}
