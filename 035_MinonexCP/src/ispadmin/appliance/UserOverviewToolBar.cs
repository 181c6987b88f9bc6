/*
 * Toolbar with one item linking to edit_sitedatapath.aspx, passing the site data path given to the
 * constructor in the query string.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;

namespace Minonex.CP.ispadmin.appliance
{
	/// toolbar for user overview page
	public class UserOverviewToolBar : IEToolbar
	{
		string sitedatapath = "";
		
		public UserOverviewToolBar(string sitedatapath )
		{
			this.sitedatapath = sitedatapath;
		}

		protected override void OnInit(EventArgs e)
		{
			AddItem(_("MSGID_18ECF4E5"), "edit_sitedatapath.aspx?sitedatapath="	+ sitedatapath, "add");
		}	
	}
}
