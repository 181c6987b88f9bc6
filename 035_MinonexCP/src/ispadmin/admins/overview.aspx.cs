/*
 * Admin overview page that, for users holding the Admin secondary-login role, renders an AdminForm
 * without buttons in overview mode and later fills it with the current admin user's data.
 */
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.ResourceManager;

namespace Minonex.CP.ispadmin.admins
{
	public class overview :  AdminBasePage
	{
		private AdminForm m_admin_form = null;

		protected override void InitializePageData()
		{
			EnsureChildControls();
			// The form exists only if the role check passed in RenderCanvas.
			if (m_admin_form != null)
				m_admin_form.LoadForm(AdminInfo.User);
		}

		protected override void RenderCanvas()
		{
			SetDiveInToolbar(new SingularToolbar(AdminInfo.User));

			Html body = new Html();
			if (RequireRole(SecondaryLoginRole.Admin))
			{
				m_admin_form = new AdminForm();
				HelpId = "overview_admin";
				m_admin_form.Mode = FormTableMode.Overview;
				m_admin_form.HasButtons = false;
				body += m_admin_form;
			}

			SetHtml(body);
		}
	}
}
