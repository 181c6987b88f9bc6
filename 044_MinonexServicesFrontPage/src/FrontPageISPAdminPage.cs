/*
 * Base page for ISP-admin FrontPage pages; SCIBackend creates one backend lazily per page object
 * and throws a localized error on every read while that backend has no config.
 */
using Minonex.CP.siteadmin;
using Minonex.CP.ispadmin;
using Minonex.CP.Lib;

using Minonex.Lib.UI;
using System;

namespace Minonex.Services.FrontPage
{
	public class FrontPageISPAdminPage : ServiceComponentInstancePage
	{
		private FrontPageSCIBackend _SCIBackend; 
		protected virtual FrontPageSCIBackend SCIBackend
		{
			get
			{
				if (_SCIBackend == null)
					_SCIBackend = new FrontPageSCIBackend(); 
				if (_SCIBackend.Config == null)
					throw new Exception(_("MSGID_WVH_128EAD2C")); 
				return _SCIBackend; 
			}
		}
	}
}
