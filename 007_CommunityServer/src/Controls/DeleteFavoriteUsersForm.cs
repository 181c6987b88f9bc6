/*
 * A form control that lets a signed-in user remove users from their favorites by checking boxes.
 * AttachChildControls finds the submit button named by SubmitButtonId and hooks its click. The
 * click handler reads every posted value under UserCheckboxName and deletes each one as a user
 * favorite of the current user. It then runs SuccessActions. The control hides itself for
 * anonymous users.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.HtmlControls;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.Components;

namespace CommunityServer.Controls
{
	public class DeleteFavoriteUsersForm : WrappedFormBase
	{
		private Actions _successActions;

		protected IButton SubmitButton;

		[Description("Defines the action to take after the form is processed successfully"), Browsable(false), PersistenceMode(PersistenceMode.InnerProperty), DefaultValue(null)]
		public virtual Actions SuccessActions
		{
			get { return _successActions; }

			set
			{
				// The previous actions are removed before the new value is added, so reassigning
				// the property leaves a single Actions child in Controls.
				if (_successActions != null)
				{
					Controls.Remove(_successActions);
				}

				_successActions = value;

				if (_successActions != null)
				{
					Controls.Add(_successActions);
				}
			}
		}

		public string UserCheckboxName
		{
			// When unset, the checkbox field name falls back to "UserCheckBox", so markup must use
			// that name unless it is set here.
			get { return (string)ViewState["UserCheckboxName"] ?? "UserCheckBox"; }
			set { ViewState["UserCheckboxName"] = value; }
		}

		public string SubmitButtonId
		{
			get { return (string)ViewState["SubmitButtonId"] ?? string.Empty; }
			set { ViewState["SubmitButtonId"] = value; }
		}


		protected override void AttachChildControls()
		{
			SubmitButton = CSControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
			if(SubmitButton == null)
			{
				// A missing or wrong SubmitButtonId fails while child controls are attached,
				// before any click can be handled.
				throw new InvalidOperationException("SubmitButtonId must be a valid IButton control to render a DeleteFavoriteUsersForm");
			}

			SubmitButton.Click += new EventHandler(SubmitButton_Click);
		}

		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
			{
				Controls.Add(SuccessActions);
			}

			base.AddPropertyControls();
		}



		public override bool Visible
		{
			get
			{
				CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
				if (context.User.IsAnonymous)
				{
					return false;
				}

				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		protected virtual void SubmitButton_Click(object sender, EventArgs e)
		{
			// Page validation is only required when the button triggers validation; IsValid() is
			// the form's own check and always applies.
			if (!SubmitButton.CausesValidation || Page.IsValid)
			{
				if (IsValid())
				{
					CSContext cx = CSControlUtility.Instance().GetCurrentCSContext(Page);
					// GetValues returns one value for each checked box under that name, or null
					// when none is checked; null skips both the deletes and SuccessActions.
					String[] UserIDs = Page.Request.Form.GetValues(UserCheckboxName);
					if (UserIDs != null)
					{
						foreach (string userID in UserIDs)
						{
							// Int32.Parse throws on a non-numeric value, and any deletes done for
							// earlier values stay done.
							Favorites.DeleteFavorite(FavoriteType.User, cx.User.UserID, Int32.Parse(userID));
						}

						if (SuccessActions != null)
						{
							SuccessActions.Execute(this, cx.User);
						}
					}
				}
			}
		}

	}
}
