/*
 * A base page for w3svc user pages. It builds one W3SvcVSCUBackend per page instance on first use
 * and refuses access while that backend has no configuration.
 */
using System;
using System.CodeDom;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.DirectoryServices;

using Minonex.CP;
using Minonex.CP.useradmin;
using Minonex.Lib.UI;
using Minonex.Lib.UI.ACP;
using Minonex.Lib.UI.CP;
using Minonex.Lib.UI.Controls;
using Minonex.WVH;
using Minonex.WVH.Configuration;

namespace Minonex.Services.w3svc
{
	/// <summary>
	/// Base page for w3svc user pages.
	/// </summary>
	
	public class W3svcUserAdminPage : VirtualServiceComponentUserPage {
		/// <summary>
		/// Shortcut for getting the current backend.
		/// </summary>
		private W3SvcVSCUBackend _VSCUBackend;
		protected virtual W3SvcVSCUBackend VSCUBackend {
			get {
				
				// The backend is created once and then reused. The Config check below still runs
				// on every access, so a null Config throws each time.
				if (_VSCUBackend == null) {
					_VSCUBackend = new W3SvcVSCUBackend();
				}

				if (_VSCUBackend.Config == null) {
					throw new Exception("The service is currently disabled. Please contact your Administrator for enabling.");
				}
				return _VSCUBackend;
			}
		}

	}


}
