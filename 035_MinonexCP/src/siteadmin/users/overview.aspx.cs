/*
 * Shows a read-only overview of one user. RenderCanvas builds a view-mode UsersForm plus one
 * options panel per user service, keeping each panel in _options under its service ID.
 * InitializePageData, run on first load only, fills the form and hands each panel its service
 * configuration through that ID. RenderForm installs the user toolbar before the base rendering.
 */
using System.Collections;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.CP.siteadmin.users
{
	public class ViewUser : UserPage
	{
		private UsersForm _form;
		private IDictionary _options;

		protected override void InitializePageData()
		{
			_form.LoadForm(UserInfo);

			foreach (VirtualServiceUserInfo service in UserInfo.Services)
			{
				VirtualServiceUserOptions options = _options[((Key)((ComponentBundle)service).ServiceID).ID] as VirtualServiceUserOptions;
				if (options != null)
				{
					options.SetConfig(service);
				}
			}
		}

		public override void RenderForm()
		{
			SetDiveInToolbar(new UserSingularToolbar(UserInfo));
			base.RenderForm();
		}

		protected override void RenderCanvas()
		{
			Html html = new Html();

			_form = new UsersForm();
			HelpId = "overview_user";
			_form.Title = _("MSGID_403");
			_form.Mode = FormTableMode.View;
			_form.HasButtons = false;

			html += _form;
			html += HtmlUtil.Br();

			_options = new Hashtable();

			foreach (VirtualServiceUserInfo service in UserInfo.Services)
			{
				html += HtmlUtil.Br(1);
				VirtualServiceUserOptions options = new VirtualServiceUserOptions(service, SiteInfo);
				_options[((Key)((ComponentBundle)service).ServiceID).ID] = options;
				html += options;
			}

			SetHtml(html);
		}
	}
}
