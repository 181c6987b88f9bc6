/*
 * Edit page for one Power Tool instance. It resolves the instance key from the query string or
 * from the login-level store. Its form currently renders only a fixed notice label, not editable
 * options.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.CP.siteadmin;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.PowerTools.Frontend.OrgAdmin
{
	public class Edit : PowerToolsOrgAdminPage
	{
		protected PowerToolInstanceKey _ptikey;

		protected PowerToolTypeKey TypeID
		{
			get { return this.ViewState["pttkey"] as PowerToolTypeKey; }
			set { this.ViewState["pttkey"] = value; }
		}

		/// <summary>
		/// Overview redirects here with no query string, so the key that page saved under
		/// PowerTool_PTInstanceID is reused. A non-numeric ptinstanceid makes int.Parse throw.
		/// </summary>
		protected override void ReadQueryString()
		{
			if (Request["ptinstanceid"] != null)
			{
				int instid = int.Parse(Request["ptinstanceid"]);
				_ptikey = new PowerToolInstanceKey(instid);
				Globals.LoginLevelData["PowerTool_PTInstanceID"] = _ptikey;
			}
			else
			{
				PowerToolInstanceKey ptikey
					= Globals.LoginLevelData["PowerTool_PTInstanceID"] as PowerToolInstanceKey;
				if (ptikey != null)
				{
					_ptikey = ptikey;
				}
			}
			base.ReadQueryString ();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
		}

		public override void RenderForm()
		{
			Html controller = new Html();
			controller += new Minonex.Lib.UI.Controls.EncLabel("Not supported for beta");
			SetHtml(controller);
		}

		private static bool IsReconfigure(PowerToolOption op)
		{
			return op.Reconfigure;
		}

		private void HandleButtonClick(object sender,CommandEventArgs e)
		{
		}
	}
}
