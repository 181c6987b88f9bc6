/*
 * Modal form that adds or edits one cross-posting target in the current blog's
 * CrossPostingSettings array. The SettingID query value picks the mode. A GUID found in the array
 * loads that entry and later overwrites it, while an empty GUID appends a new entry with a fresh
 * ID. After Weblogs.Update saves the blog, a startup script resubmits the parent window's form and
 * the modal closes.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;
using Modal = CommunityServer.ControlPanel.Controls.Modal;

namespace CommunityServer.ControlPanel.Blogs {
	public class RemoteMetaBlogSettingsForm : BaseBlogPage {

		protected ResourceLinkButton SaveButton;
		protected StatusMessage Status;
		protected TextBox Url;
		protected TextBox AppKey;
		protected TextBox Username;
		protected TextBox Password;
		protected TextBox AppendMessage;
		protected RadioButtonList MessageLocation;

		private void Page_Load(object sender, System.EventArgs e) {
			if (!IsPostBack) {
				// Guid.Empty means no setting was named, so the fields stay blank for a new entry.
				Guid id = CSContext.Current.GetGuidFromQueryString("SettingID");
				if (id != Guid.Empty) {
					RemoteMetaBlogSettings[] settings = CurrentWeblog.CrossPostingSettings;
					int index = GetSettingIndex(id, settings);

					if (index != -1) {
						Url.Text = settings[index].Url;
						AppKey.Text = settings[index].AppKey;
						Username.Text = settings[index].Username;
						Password.Text = settings[index].Password;
						AppendMessage.Text = settings[index].Message;
					}


				}
			}
		}


		protected override void OnInit(EventArgs e) {
			SaveButton.Click += new System.EventHandler(SaveButton_Click);

			this.Load += new System.EventHandler(Page_Load);

			base.OnInit(e);
			RefreshCurrentWeblog();
		}
		

		private void SaveButton_Click(object sender, System.EventArgs e) {
			if (Page.IsValid) {

				RemoteMetaBlogSettings[] settings;

				Guid settingID = CSContext.Current.GetGuidFromQueryString("SettingID");
				if (settingID != Guid.Empty) {
					settings = CurrentWeblog.CrossPostingSettings;
					int index = GetSettingIndex(settingID, settings);

					// An ID not found changes nothing, but the unchanged array is still saved
					// below.
					if (index != -1) {

						settings[index].Url = Url.Text.Trim();
						settings[index].AppKey = AppKey.Text;
						settings[index].Username = Username.Text;
						settings[index].Password = Password.Text;
						settings[index].Message = AppendMessage.Text;
					}

				} else {

					settings = CurrentWeblog.CrossPostingSettings;

					int newIndex = 0;
					// With no settings yet, a one-slot array is made and newIndex stays 0.
					if (settings == null) {
						settings = new RemoteMetaBlogSettings[1];
					} else {
						// Grows the array by one. With 3 existing entries, they are copied into
						// slots 0–2 and the new setting goes into slot 3.
						newIndex = settings.Length;
						RemoteMetaBlogSettings[] newSettings = new RemoteMetaBlogSettings[newIndex + 1];
						for (int i = settings.GetLowerBound(0); i <= settings.GetUpperBound(0); i++) {
							newSettings[i] = settings[i];
						}
						settings = newSettings;
					}

					RemoteMetaBlogSettings setting = new RemoteMetaBlogSettings();
					setting.ID = Guid.NewGuid();
					setting.Url = Url.Text.Trim();
					setting.AppKey = AppKey.Text;
					setting.Username = Username.Text;
					setting.Password = Password.Text;
					setting.Message = AppendMessage.Text;

					settings[newIndex] = setting;
				}

				CurrentWeblog.CrossPostingSettings = settings;
				Weblogs.Update(CurrentWeblog);

				// Looks up this page's form ClientID in the top window and submits that form, so
				// the grid behind the modal reloads with the saved list.
				Page.ClientScript.RegisterStartupScript(typeof(RemoteMetaBlogSettingsForm), "reloadgrid", "<script type=\"text/javascript\">\n// <![CDATA[\nwindow.top.document.getElementById('" + Page.Form.ClientID + "').submit();\n// ]]>\n</script>", false);
				Modal.ClosePage(this);
			}
		}


		/// <summary>
		/// Linear search by ID that returns the array index, or -1 when no entry matches. An empty
		/// array also yields -1.
		/// </summary>
		private int GetSettingIndex(Guid settingID, RemoteMetaBlogSettings[] settings) {
			for (int i = settings.GetLowerBound(0); i <= settings.GetUpperBound(0); i++) {
				if (settingID == settings[i].ID) {
					return i;
				}
			}
			return -1;
		}
	}
}
