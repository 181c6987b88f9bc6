/*
 * Form that updates the accessing user's status message. AttachChildControls finds the text box
 * and submit button by their view-state IDs, fills the box with a localized prompt and wires the
 * click handler. OnLoad adds client script that clears that prompt on focus and restores it on
 * blur when the box is empty. On click, text that is empty or still the prompt is ignored.
 * Otherwise the status message from DataSource is updated, with sub-forms run before and after and
 * success actions last.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls
{
	public class UpdateStatusMessageForm : WrappedFormBase
	{
        protected TextBox StatusTextBox;

		protected IButton SubmitButton;

		Actions _successActions = null;
		StatusMessage _statusMessage = null;

		[
		PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		Description("Defines the action to take after the form is processed successfully"),
		DefaultValue(null)
		]
		public virtual Actions SuccessActions
		{
			get
			{
				return _successActions;
			}
			set
			{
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

		public string StatusTextBoxId
		{
			get
			{
				object result = ViewState["StatusTextBoxId"];
				return (result != null) ? (string)result : string.Empty;
			}
			set { ViewState["StatusTextBoxId"] = value; }
		}


		public string SubmitButtonId
		{
			get
			{
				object result = ViewState["SubmitButtonId"];
				return (result != null) ? (string)result : string.Empty;
			}
			set { ViewState["SubmitButtonId"] = value; }
		}


		public string SubFormIds
		{
			get { return base.InternalSubFormIds; }
			set { base.InternalSubFormIds = value; }
		}


		public override object DataSource
		{
			get
			{
				if (_statusMessage == null)
				{
					// Loaded with the second argument true and cached after the first non-null
					// result.
					_statusMessage = MessagingControlUtility.Instance().GetCurrentStatusMessage(this, true);
				}
				return _statusMessage;
			}

			set
			{
				if (value is StatusMessage)
				{
					_statusMessage = value as StatusMessage;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid StatusMessage object");
				}
			}
		}

		public override void DataBind()
		{
			base.DataBind();
			CSContext csContext = MessagingControlUtility.Instance().GetCurrentCSContext(Page);

			// If user is anonymous, hide form
			if (csContext.User.IsAnonymous)
			{
				// Only an anonymous accessing user hides the form; no message check happens here.
				AutomatedVisible = false;
			}
		}
		
		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
			{
				Controls.Add(SuccessActions);
			}
			
			base.AddPropertyControls();
		}
		
		protected override void AttachChildControls()
		{
			StatusTextBox = MessagingControlUtility.Instance().FindControl(this, StatusTextBoxId) as TextBox;
			SubmitButton = MessagingControlUtility.Instance().FindButtonControl(this, SubmitButtonId);

            // Both controls are required; if either is missing, rendering stops with an exception.
            if ((StatusTextBox == null) || (SubmitButton == null))
            {
                throw new InvalidOperationException("StatusTextBoxId and SubmitButtonId must be valid controls to render an " +
                    "UpdateStatusMessageForm");
            }

            // Set on every attach; the click handler and the client script compare against this
            // same resource text.
            StatusTextBox.Text = ResourceManager.GetString("ActivityMessage_UpdateStatus");
            StatusTextBox.CssClass = "maskedInput";
            SubmitButton.Click += SubmitButton_Click;
		}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The prompt text is inserted directly into the script literals so the browser can
            // compare against it.
            var behaviorJs =
            @"
                function textboxOnFocus(control)
                {
                    if(control.value == """ + ResourceManager.GetString("ActivityMessage_UpdateStatus") + @""")
                        control.value = """";
                }
                function textboxOnBlur(control)
                {
                    if(control.value == """")
                        control.value = """ + ResourceManager.GetString("ActivityMessage_UpdateStatus") + @""";
                }
            ";

            // Registered under a fixed type and key, so several forms on one page add the script
            // only once.
            Page.ClientScript.RegisterStartupScript(GetType(), "textbox-status", behaviorJs, true);
            StatusTextBox.Attributes.Add("onblur", "textboxOnBlur(this);");
            StatusTextBox.Attributes.Add("onfocus", "textboxOnFocus(this);");
        }

        /// <summary>
        /// Exits when validation fails or when the box still holds the untouched prompt.
        /// </summary>
        void SubmitButton_Click(object sender, EventArgs e)
        {
            if ((SubmitButton.CausesValidation && !Page.IsValid) || !IsValid())
                return;

            // Clicking button without changing 'What's your status?' will fail
            if (StatusTextBox.Text == ResourceManager.GetString("ActivityMessage_UpdateStatus"))
                return;

            CSContext csContext = MessagingControlUtility.Instance().GetCurrentCSContext(Page);
            StatusMessage message = DataSource as StatusMessage;
            // With no status message from DataSource or an empty box, nothing is saved and no
            // actions run.
            if ((message != null) && (!string.IsNullOrEmpty(this.StatusTextBox.Text)))
            {
                ExecuteSubFormsBeforeCommit(message);
                // Update checks, sanitizes and saves the text, then takes the message Id and
                // creation date from the stored record.
                message.Update(StatusTextBox.Text);
                ExecuteSubFormsAfterCommit(message);
                if (SuccessActions != null)
                {
                    SuccessActions.Execute(this, message);
                }
            }
        }
	}
}
