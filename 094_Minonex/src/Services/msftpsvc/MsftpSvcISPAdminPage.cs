/*
 * Base page for ISP admin pages of the FTP service component instance, giving them a shared
 * MsftpSvcSCIBackend.
 */
using System;
using Minonex.CP.ispadmin;
using Minonex.CP.Lib;
using Minonex.Lib;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Summary description for MsftpSvcISPAdminPage.
	/// </summary>
	public class MsftpSvcISPAdminPage : ServiceComponentInstancePage
	{
		private MsftpSvcSCIBackend _SCIBackend;

		/// <summary>
		/// Creates the backend on first access and reuses it afterwards. Every access throws while
		/// its Config is null.
		/// </summary>
		protected virtual MsftpSvcSCIBackend SCIBackend
		{
			get
			{
				if (_SCIBackend == null) 
				{
					_SCIBackend					= new MsftpSvcSCIBackend();
				}

				if (_SCIBackend.Config == null) 
				{
					throw new Exception(_("MSGID_WVH_128EAD2C"));
				}
				return(_SCIBackend);
			}
		}

	}
}
