/*
 * Admin page whose Page_Load, wired in InitializeComponent, builds the child controls only on the
 * first, non-postback request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.Controls;

using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.Services.w3svc 
{
	public class listAppPools : W3SvcISPAdminPage 
	{
		private listApplicationPools apppools;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				EnsureChildControls();
								
			}
		}

		protected override void OnInit(EventArgs e)
		{
			// Wires the Load handler before base.OnInit, so it is attached before the Load event
			// fires.
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.ID="w3svclistApplPools";
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
