/*
 * Provides the avatar part of a user profile form. AttachChildControls locates the URL text box,
 * enable checkbox, upload button and file input by configured IDs. DataBind fills them from the
 * bound User on first load. The upload button stores the posted image and points the user's avatar
 * URL at it straight away. ApplyChangesBeforeCommit copies the URL and enable flag onto the object
 * being saved. The subform is hidden for anonymous users or when avatars are disabled site-wide.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Summary description for UserAvatarSubForm.
	/// </summary>
	public class UserAvatarSubForm : WrappedSubFormBase
	{
		#region Declarations
		private TextBox AvatarUrlTextBox;
		private CheckBox EnableAvatarCheckBox;
		private IButton UploadAvatarButton;
		private HtmlInputFile UploadAvatarHtmlInputFile;
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets/Sets a the control ID of the site AvatarUrlTextBoxId
		/// </summary>
		public string AvatarUrlTextBoxId
		{
			get { return (string)ViewState["AvatarUrlTextBoxId"] ?? string.Empty; }
			set { ViewState["AvatarUrlTextBoxId"] = value; }
		}

		/// <summary>
		/// Gets/Sets a the control ID of the site EnableAvatarCheckBoxId
		/// </summary>
		public string EnableAvatarCheckBoxId
		{
			get { return (string)ViewState["EnableAvatarCheckBoxId"] ?? string.Empty; }
			set { ViewState["EnableAvatarCheckBoxId"] = value; }
		}

		/// <summary>
		/// Gets/Sets a the control ID of the site UploadAvatarButtonId
		/// </summary>
		public string UploadAvatarButtonId
		{
			get { return (string)ViewState["UploadAvatarButtonId"] ?? string.Empty; }
			set { ViewState["UploadAvatarButtonId"] = value; }
		}

		/// <summary>
		/// Gets/Sets a the control ID of the site UploadAvatarHtmlInputFileId
		/// </summary>
		public string UploadAvatarHtmlInputFileId
		{
			get { return (string)ViewState["UploadAvatarHtmlInputFileId"] ?? string.Empty; }
			set { ViewState["UploadAvatarHtmlInputFileId"] = value; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// The data source for this control
		/// </summary>
		public override object DataSource
		{
			get	{return base.DataSource; }
			set
			{
				// A User or null is accepted. Anything else throws InvalidCastException.
				if (value is User || value == null)
					base.DataSource = value; 
				else
					throw new InvalidCastException("DataSource must be a valid User object");
			}
		}
		#endregion

		#region Protected Methods
		protected override void AttachChildControls()
		{
			AvatarUrlTextBox = CSControlUtility.Instance().FindControl(this, this.AvatarUrlTextBoxId) as TextBox;
			EnableAvatarCheckBox = CSControlUtility.Instance().FindControl(this, this.EnableAvatarCheckBoxId) as CheckBox;
			UploadAvatarButton = CSControlUtility.Instance().FindButtonControl(this, this.UploadAvatarButtonId);
			UploadAvatarHtmlInputFile = CSControlUtility.Instance().FindControl(this, this.UploadAvatarHtmlInputFileId) as HtmlInputFile;
			// The button and file input go together: exactly one being found throws, and neither
			// being found disables uploading. Missing text box or checkbox controls are tolerated
			// and skipped later.
			if ((UploadAvatarButton == null) != (UploadAvatarHtmlInputFile == null))
				throw new InvalidOperationException("UploadAvatarButtonId and UploadAvatarHtmlInputFileId must either both be valid controls or both be undefined");

			if (UploadAvatarButton != null)
				UploadAvatarButton.Click += new EventHandler(UploadAvatarButton_Click);

		}
		#endregion


		#region Event Handlers
		public override void DataBind()
		{
			base.DataBind();
			User user = DataSource as User;
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

			// Hides the subform when no User is bound or avatars are not available to this user.
			if (user == null || !IsEnabled())
			{
				this.AutomatedVisible = false;
				return;
			}

			if (this.AvatarUrlTextBox != null)
				this.AvatarUrlTextBox.Visible = csContext.SiteSettings.EnableRemoteAvatars;

			// Initial values are set only on first load, so posted edits are not overwritten on
			// postback.
			if (!Page.IsPostBack)
			{
				if (EnableAvatarCheckBox != null)
				{
					// An avatar that is not approved cannot be switched on: the box is unchecked
					// and disabled.
					if (!user.IsAvatarApproved)
					{
						EnableAvatarCheckBox.Enabled = false;
						EnableAvatarCheckBox.Checked = false;
					}
					else
					{
						EnableAvatarCheckBox.Enabled = true;
						EnableAvatarCheckBox.Checked = user.EnableAvatar;
					}
				}

				if (this.AvatarUrlTextBox != null)
					this.AvatarUrlTextBox.Text = Components.Globals.HtmlDecode(user.AvatarUrl);
			}
		}

		private void UploadAvatarButton_Click(object sender, EventArgs e)
		{
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

			try
			{
				// A user with a writable profile is loaded here, separate from the DataSource
				// user, and saved at the end of this handler.
				User user = Users.GetUserWithWriteableProfile();
				Avatars.UpdateAvatar(user.UserID, UploadAvatarHtmlInputFile.PostedFile.InputStream);

				// The ticks value changes on every upload, so the new avatar URL differs from the
				// previous one.
				user.AvatarUrl = "users/avatar.aspx?userid=" + user.UserID + "&lastmodified=" + DateTime.Now.Ticks;
				if (this.AvatarUrlTextBox != null && csContext.SiteSettings.EnableRemoteAvatars)
					this.AvatarUrlTextBox.Text = user.AvatarUrl;
				Users.UpdateUser(user);
			}
			catch
			{
				// Any failure, including a request without a posted file, is rethrown as a
				// CSException of type ImageUploadGeneric.
				throw new CSException(CSExceptionType.ImageUploadGeneric);
			}
		}

		public override void ApplyChangesBeforeCommit(object activeObject)
		{
			User user = activeObject as User;

			// Nothing is copied when the target is not a User or the form is invalid.
			if(user == null || !IsValid())
				return;

			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
			// Text that fails the HTTP URL check is ignored and the stored avatar URL stays
			// unchanged.
			if(this.AvatarUrlTextBox != null && csContext.SiteSettings.EnableRemoteAvatars && Components.Globals.IsValidHttpUrl(this.AvatarUrlTextBox.Text))
				user.AvatarUrl = AvatarUrlTextBox.Text;

			if (EnableAvatarCheckBox != null)
				user.EnableAvatar = EnableAvatarCheckBox.Checked; 
		}

		public override bool IsEnabled()
		{
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
			// Requires both a signed-in user and avatars enabled in the site settings.
			return !csContext.User.IsAnonymous && csContext.SiteSettings.EnableAvatars;
		}
		#endregion
	}
}
