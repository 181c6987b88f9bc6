/*
 * A read-only overview of the web service configuration, with a toolbar link to config_edit.aspx.
 * RenderForm builds the form in view mode without buttons, and on the first request OnLoad fills
 * it from VSCBackend.Config.
 */
using System;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.Lib;

namespace Minonex.Services.w3svc {
	public class w3svc_config_overview : W3svcOrgAdminPage {
		//Form header - top part
		private W3SVCForm m_W3SVCForm;

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if (!this.Page.IsPostBack) {
				// m_W3SVCForm is assigned only in RenderForm, so the next line depends on
				// EnsureChildControls having run it.
				this.EnsureChildControls();
				m_W3SVCForm.LoadForm(VSCBackend.Config);
			}
		}

		public override void RenderForm() {
			this.SetDiveInToolbar(new ConfigSingularToolbar());
			Html html = new Html();

			m_W3SVCForm = new W3SVCForm(VSCBackend.Config);
			m_W3SVCForm.Title = _("MSGID_WVH_681ABA0");
			m_W3SVCForm.Mode = FormTableMode.View;
			m_W3SVCForm.HasButtons = false;
			this.HelpId = "iis_overview";

			html += m_W3SVCForm;
			SetHtml(html);
		}

		#region Toolbars
		internal class ConfigSingularToolbar : IEToolbar {

			protected override void OnInit(EventArgs e) {
				this.AddItem(_("MSGID_WVH_3763DA31"), "config_edit.aspx", "Configure");
			}
		}
		#endregion
	}
}
