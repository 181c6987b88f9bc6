/*
 * Form that deletes an API key, but only for the signed-in user who owns it. AttachChildControls
 * finds the submit button by SubmitButtonId and hooks its click. DataBind hides the form when
 * there is no key, when the user is anonymous, or when the key belongs to another user. The click
 * handler checks validation, checks ownership again, deletes the key and then runs SuccessActions
 * with the current user.
 */
using System;
using System.ComponentModel;
using System.Web.UI;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// The form used to delete an ApiKey
	/// </summary>
	public class DeleteApiKeyForm : WrappedFormBase
	{
		protected IButton SubmitButton;

		#region Public Properties

		[DefaultValue(null)]
		[Description("Defines the action to take after the form is processed successfully")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(false)]
		public virtual Actions SuccessActions
		{
			get => _successActions;
			// Replacing the action set removes the previous set from Controls before the new one
			// is added, so the old set does not stay a child control.
			set
			{
				//remove current action set
				if (_successActions != null)
					Controls.Remove(_successActions);

				_successActions = value;

				//add new action set
				if (_successActions != null)
					Controls.Add(_successActions);
			}
		}
		private Actions _successActions;

		private ApiKey _apiKey;

		/// <summary>
		/// Gets or sets the api key.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_apiKey == null)
				{
					// The key is cached after the first lookup, so later reads return the same
					// object without another lookup.
					_apiKey = CSControlUtility.Instance().GetCurrentApiKey(this);
				}

				return _apiKey;
			}
			set
			{
				// Null also throws here, because `is` is false for null.
				if (value is ApiKey)
					_apiKey = value as ApiKey;
				else
					throw new InvalidCastException("DataSource must be a valid ApiKey object");
			}
		}

		public string SubmitButtonId
		{
			get => (string)ViewState["SubmitButtonId"] ?? string.Empty;
			set => ViewState["SubmitButtonId"] = value;
		}

		#endregion

		protected override void AttachChildControls()
		{
			SubmitButton = CSControlUtility.Instance().FindButtonControl(this, this.SubmitButtonId);

			// A missing ID or a control that is not an IButton throws, so the form never renders
			// without a working submit button.
			if (SubmitButton == null)
				throw new InvalidOperationException("SubmitButtonId must be a valid IButton control to render a DeleteApiKeyForm");

			SubmitButton.Click += SubmitButton_Click;
		}

		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
				Controls.Add(SuccessActions);
			base.AddPropertyControls();
		}

		public override void DataBind()
		{
			base.DataBind();

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);

			ApiKey apiKey = DataSource as ApiKey;
			if (apiKey == null || context.User.IsAnonymous || context.User.UserID != apiKey.UserId)
			{
				AutomatedVisible = false;
			}
		}

		/// <summary>
		/// Called when the submit button is clicked
		/// </summary>
		protected virtual void SubmitButton_Click(object sender, EventArgs e)
		{
			if (SubmitButton.CausesValidation && !Page.IsValid)
				return;

			if (!IsValid())
				return;

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
			ApiKey apiKey = DataSource as ApiKey;

			// Ownership is checked here on its own, apart from DataBind's visibility check. With
			// no key, or with another user's key, the handler returns without deleting anything or
			// running the actions.
			if (!(apiKey != null && apiKey.UserId == context.User.UserID))
				return;

			ApiKeys.DeleteApiKey(apiKey);

			// allow the wrapped form to execute its success actions
			if (SuccessActions != null)
			{
				SuccessActions.Execute(this, context.User);
			}
		}
	}
}
