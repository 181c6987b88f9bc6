/*
 * Signs the visitor out when the page loads and, if an administrator was impersonating someone,
 * logs that administrator back in. For an authenticated request OnLoad clears the forms,
 * user-cookie, OpenID and role sign-in state, then either runs SuccessActions or falls through to
 * LoginImpersonator. An anonymous request goes straight to LoginImpersonator. Each Actions
 * property keeps its value as a child control, so assigning a new one swaps it in the control
 * tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	#region LogOutForm

	public class LogOutForm : WrappedFormBase
	{
		Actions _successActions;
		Actions _impersonatedSuccessActions;

		/// <summary>
		/// Defines the actions to take when the user is logged out successfully
		/// </summary>
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(false)]
		[Description("Defines the actions to take when the user is logged out successfully")]
		public virtual Actions SuccessActions
		{
			get { return _successActions; }
			// Replacing the value first removes the old Actions from Controls, and assigning null
			// only detaches it.
			set
			{
				// unattach the old one (if available)
				if (_successActions != null)
				{
					this.Controls.Remove(_successActions);
				}

				// store the value
				_successActions = value;

				// attach the new one (if available)
				if (_successActions != null)
				{
					this.Controls.Add(_successActions);
				}
			}
		}

		/// <summary>
		/// Defines the actions to take when the an admin is impersonating another user and is logging out of that users account.
		/// </summary>
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(false)]
		[Description("Defines the actions to take when the an admin is impersonating another user and is logging out of that users account.")]
		public virtual Actions ImpersonatedSuccessActions
		{
			get { return _impersonatedSuccessActions; }
			set
			{
				// unattach the old one (if available)
				if (_impersonatedSuccessActions != null)
				{
					this.Controls.Remove(_impersonatedSuccessActions);
				}

				// store the value
				_impersonatedSuccessActions = value;

				// attach the new one (if available)
				if (_impersonatedSuccessActions != null)
				{
					this.Controls.Add(_impersonatedSuccessActions);
				}
			}
		}
		#region Child Controls

		protected override void AttachChildControls()
		{
		}

		#endregion

		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
			{
				this.Controls.Add(SuccessActions);
			}

			base.AddPropertyControls();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

			if (Context.Request.IsAuthenticated)
			{
				FormsAuthentication.SignOut();

				// The cookie is built for the current username, passed through AlterAuthCookie,
				// and then handed to the user's UserCookie for deletion.
				HttpCookie cookie = FormsAuthentication.GetAuthCookie(context.User.Username, true);
				cookie = AlterAuthCookie(cookie);
				UserCookie accessCookie = context.User.GetUserCookie();
				accessCookie.DeleteCookie(cookie);


                //Remove the OpenID cookie
                OpenIdHelper openIDHelper = new OpenIdHelper();
                openIDHelper.RemoveOpenIdCookie();  


				CommunityServer.Components.Roles.SignOut();
				if (Context.Items.Contains("PassportUID"))
				{
					System.Web.Security.PassportIdentity passport = new PassportIdentity();
					// Redirect with endResponse true ends the request, so a Passport sign-out
					// skips SuccessActions and LoginImpersonator.
					Context.Response.Redirect(passport.LogoutURL(), true);
				}

				// When SuccessActions are set they replace LoginImpersonator on this path, so an
				// impersonating administrator is not logged back in here.
				if (SuccessActions != null)
				{
					SuccessActions.Execute(this, context.User);
				}
				else
				{

					LoginImpersonator();
				}
			}
			else
			{
				// An anonymous request still tries LoginImpersonator, which does nothing unless
				// the context has an administrator impersonator.
				LoginImpersonator();
			}


		}

		/// <summary>
		/// Hook for subclasses to change the auth cookie before it is deleted. The default returns
		/// the cookie unchanged.
		/// </summary>
		protected virtual HttpCookie AlterAuthCookie(HttpCookie cookie)
		{
			return cookie;
		}


		/// <summary>
		/// Logs the event, expires the Impersonator cookie, makes the administrator the context
		/// user, raises UserValidated, writes a non-persistent auth cookie and then runs
		/// ImpersonatedSuccessActions. It does nothing when there is no impersonator or the
		/// impersonator is not an administrator.
		/// </summary>
		protected void LoginImpersonator()
		{
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);

			if (context.Impersonator !=null)
			{
				User imperUser = context.Impersonator;

				if (imperUser.IsAdministrator)
				{
					string log = "The user " + imperUser.Username + " has stopped impersonating and is now logged back in.";
					EventLogs.Info(log, "Security", 601);

					HttpCookie impCookie = context.Context.Request.Cookies["Impersonator"];
					if (impCookie != null)
					{
						// Giving the cookie a past expiry and adding it back to the response makes
						// the browser drop it.
						impCookie.Expires = new DateTime(1999,10,12);
						context.Context.Response.Cookies.Add(impCookie);
					}
					// context.User is switched before GetUserCookie below, so the new cookie is
					// written for the administrator.
					context.User = imperUser;
					CSEvents.UserValidated(imperUser);

					AutoLoginCookie accessCookies = new AutoLoginCookie();
					HttpCookie cookie = FormsAuthentication.GetAuthCookie(imperUser.Username, false);
					UserCookie accessCookie = context.User.GetUserCookie();
					accessCookie.WriteCookie(cookie, 30, accessCookies.GetValue());
					if (ImpersonatedSuccessActions != null)
					{
						ImpersonatedSuccessActions.Execute(this, context.User);
					}

				}
			}
		}

	}

	#endregion
}
