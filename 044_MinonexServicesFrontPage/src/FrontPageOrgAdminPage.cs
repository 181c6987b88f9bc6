/*
 * Base page for org-admin FrontPage pages; VSCBackend creates its backend on first use and throws
 * a localized error whenever that backend's Config is null.
 */
using Minonex.CP.siteadmin;
using Minonex.CP.Lib;
using System;

namespace Minonex.Services.FrontPage
{
	public class FrontPageOrgAdminPage : VirtualServiceComponentOrgAdminPage
	{
		private FrontPageVSCBackend _VSCBackend; 
		protected virtual FrontPageVSCBackend VSCBackend
		{
			get
			{
				if (_VSCBackend == null)
					_VSCBackend = new FrontPageVSCBackend(); 
				if (_VSCBackend.Config == null)
					throw new Exception(_("MSGID_WVH_128EAD2C")); 
				return _VSCBackend; 
			}
		}
	}
}
