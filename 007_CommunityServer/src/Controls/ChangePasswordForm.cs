using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Form for Changing User Password Values
	/// </summary>
	[PersistChildren(false), ParseChildren(true), DefaultProperty("SuccessActions")]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal),
	AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[PartialCaching(0)]
	public class ChangePasswordForm : WrappedFormBase
	{
		#region Properties

		/// <summary>
		/// Defines the actions to take when the password is changed successfully
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty), Browsable(false), DefaultValue(null), Description("Defines the actions to take when the password is changed successfully")]
		public virtual Actions SuccessActions
		{
			get { return _successActions; }
			// Replaces any previous actions control so only one stays in the collection.
			set
			{
				if(_successActions != null)
				{
					Controls.Remove(_successActions);
				}

				_successActions = value;

				if(_successActions != null)
				{
					Controls.Add(_successActions);
				}
			}
		}
		private Actions _successActions;

		/// <summary>
		/// The id for the current user's password
		/// </summary>
		public string CurrentPasswordTextBoxId
		{
			get { return (string)ViewState["CurrentPasswordTextBoxId"] ?? string.Empty; }
			set { ViewState["CurrentPasswordTextBoxId"] = value; }
		}

		/// <summary>
		/// The id for the new password textbox
		/// </summary>
		public string NewPasswordTextBoxId
		{
			get { return (string)ViewState["NewPasswordTextBoxId"] ?? string.Empty; }
			set { ViewState["NewPasswordTextBoxId"] = value; }
		}

		/// <summary>
		/// The id for the change password button
		/// </summary>
		public string ChangePasswordButtonId
		{
			get { return (string)ViewState["ChangePasswordButtonId"] ?? string.Empty; }
			set { ViewState["ChangePasswordButtonId"] = value; }
		}

		/// <summary>
		/// The id for the custom change password validation control
		/// </summary>
		public string ChangePasswordCustomValidatorId
		{
			get { return (string)ViewState["ChangePasswordCustomValidatorId"] ?? string.Empty; }
			set { ViewState["ChangePasswordCustomValidatorId"] = value; }
		}
		#endregion

		#region Protected Controls
		/// <summary>
		/// The textbox to use for the current password
		/// </summary>
		protected TextBox CurrentPasswordTextBox;

		/// <summary>
		/// The textbox to use for the new password
		/// </summary>
		protected TextBox NewPasswordTextBox;

		/// <summary>
		/// The button to use to save the new password
		/// </summary>
		protected IButton ChangePasswordButton;

		/// <summary>
		/// The CustomValidator to use for Password Validation
		/// </summary>
		protected CustomValidator ChangePasswordCustomValidator;
		#endregion

		/// <summary>
		/// Finds the CurrentPasswordTextBox, NewPasswordTextBox, and ChangePasswordButton controls
		/// </summary>
		protected override void AttachChildControls()
		{
			CurrentPasswordTextBox = CSControlUtility.Instance().FindControl(this, CurrentPasswordTextBoxId) as TextBox;
			NewPasswordTextBox = CSControlUtility.Instance().FindControl(this, NewPasswordTextBoxId) as TextBox;
			ChangePasswordButton = CSControlUtility.Instance().FindButtonControl(this, ChangePasswordButtonId);
			ChangePasswordCustomValidator = CSControlUtility.Instance().FindControl(this, ChangePasswordCustomValidatorId) as CustomValidator;

			// All four controls are required; the validator carries the password-rule error
			// messages.
			if(CurrentPasswordTextBox == null || NewPasswordTextBox == null || ChangePasswordButton == null || ChangePasswordCustomValidator == null)
				throw new InvalidOperationException("CurrentPasswordTextBoxId, NewPasswordTextBoxId, ChangePasswordButtonId, and ChangePasswordCustomValidatorId must be valid controls to render an ChangePasswordForm");

			// A private token request changes the password without the old one, so the field is
			// hidden and given filler text to pass any required-field validation.
			if(CSControlUtility.Instance().GetCurrentCSContext(this.Page).IsPrivateTokenRequest)
			{
				CurrentPasswordTextBox.Visible = false;
				CurrentPasswordTextBox.Text = "NotRequired";
			}

			ChangePasswordButton.Click += new EventHandler(ChangePasswordButton_Click);
		}

		/// <summary>
		/// Adds the actions controls collection for inner properties
		/// </summary>
		protected override void AddPropertyControls()
		{
			if(SuccessActions != null)
			{
				Controls.Add(SuccessActions);
			}
			base.AddPropertyControls();
		}

		protected override void OnInit(EventArgs e)
		{
			// Runs on init, before any postback handling, so the form is never processed over an
			// insecure connection or for an anonymous user.
			base.OnInit (e);
			// we require a secure connection in change password
			CSControlUtility.Instance().EnsureSecureConnection(Context);
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			// Token requests must be allowed here, otherwise private-token password resets could
			// not reach this form.
			csContext.AllowTokenRequests(true);
			if(csContext.User.IsAnonymous) throw new CSException(CSExceptionType.UserNotLoggedIn);
		}

		/// <summary>
		/// Processes the user's submitted changed password request
		/// </summary>
		private void ChangePasswordButton_Click(object sender, System.EventArgs e)
		{
			if((ChangePasswordButton.CausesValidation && !Page.IsValid) || !IsValid())
				return;

			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			bool changeSuccessful = false;
			string currentPassword = "";
			string error = "";

			// The membership check runs on the trimmed text; the site regex below runs on the
			// untrimmed text.
			if (!Users.PasswordIsMembershipCompliant(NewPasswordTextBox.Text.Trim(), out error))
			{
				ChangePasswordCustomValidator.IsValid = false;
				ChangePasswordCustomValidator.ErrorMessage = error;
				return;
			}

			if (!string.IsNullOrEmpty(csContext.SiteSettings.PasswordRegex) && !Regex.IsMatch(NewPasswordTextBox.Text, csContext.SiteSettings.PasswordRegex))
			{
				ChangePasswordCustomValidator.IsValid = false;
				ChangePasswordCustomValidator.ErrorMessage = ResourceManager.GetString("ChangePassword_InvalidRegExContent");
				return;
			}


			if(csContext.User != null)
			{
				if(csContext.User.Member != null && csContext.User.Member.IsLockedOut)
					throw new CSException(CSExceptionType.UserIsSuspended);

				// On a token request the current password stays empty and the token stands in for
				// it.
				if(!csContext.IsPrivateTokenRequest)
				{
					currentPassword = CurrentPasswordTextBox.Text;
				}

				changeSuccessful = csContext.User.ChangePassword(currentPassword, NewPasswordTextBox.Text);
			}

			if(changeSuccessful)
			{
				User user = csContext.User;

				// The temporary token is deleted only after a successful change, so a failed
				// attempt leaves it usable.
				if(csContext.IsPrivateTokenRequest)
					TemporaryUserTokens.Delete(user.UserID, new Guid(csContext.PrivateToken));

				//Sign In User
				if(	user.AccountStatus == UserAccountStatus.Approved ||
					(user.AccountStatus == UserAccountStatus.Banned && csContext.SiteSettings.EnableBannedUsersToLogin) )
				{
					if(!csContext.SiteSettings.AllowLogin && !user.IsAdministrator)
						throw new CSException(CSExceptionType.SiteLoginDisabled);

					HttpCookie authCookie = System.Web.Security.FormsAuthentication.GetAuthCookie(user.Username, true);

					UserCookie myUserCookie = user.GetUserCookie();
					// Writes a persistent auth cookie for 30 days.
					myUserCookie.WriteCookie(authCookie, 30, true);

					UserInvitation invitation = CSControlUtility.Instance().GetCurrentUserInvitation(Page);
					if(invitation != null)
					{
						// With a pending invitation this redirects to its acceptance page, so
						// SuccessActions do not run on that path.
						CSControlUtility.Instance().LeaveSecureConnection(Globals.GetSiteUrls().AcceptUserInvitation(invitation.InvitationKey), Context);
					}
				}

				//Execute actions
				if(SuccessActions != null)
				{
					SuccessActions.Execute(this, user);
				}
			}
			else
				throw new CSException(CSExceptionType.PasswordChangeFailed);
		}
	}
}
