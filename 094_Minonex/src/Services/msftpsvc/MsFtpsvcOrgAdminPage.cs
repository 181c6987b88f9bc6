using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.CP.siteadmin;

namespace Minonex.Services.msftpsvc
{
	//OrgAdminPage
	public class MsFtpsvcOrgAdminPage : VirtualServiceComponentOrgAdminPage
	{
		private MsFtpSvcVSCBackend _VSCBackend;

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
	}
}
