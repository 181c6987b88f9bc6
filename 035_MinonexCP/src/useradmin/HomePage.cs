/*
 * User admin home page that shows the shortcut panel for the current user. When the branding
 * helper returns custom HTML for "useradmin", that HTML is added below the panel after a line
 * break.
 */
namespace Minonex.CP.useradmin
{
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.WVH;
	
	public class HomePage : UserAdminPage
	{
		public override void RenderForm()
		{
			Html html = new Html();

			UserAdminShortcuts userAdminShortcuts =new UserAdminShortcuts(this.UserInfo);
			html += userAdminShortcuts;

            string strBranding = global::BrandingHelper.GetISPCustomizedHtml("useradmin");
            // A null result adds nothing.
            if (strBranding != null)
            {
                html += new LiteralControl("<br>" + strBranding);
            }

			this.SetHtml(html);
		}
	}
}
