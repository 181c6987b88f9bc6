namespace CommunityServer.Controls
{
	// group all the System includes at the top.
	using System;
	using System.Web;
	using System.Web.Caching;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	// Include the CSControl namespaces
	using CommunityServer.Components;
using PasswordRecovery = CommunityServer.Components.PasswordRecovery;


	/// <summary>
	/// Defines a ForgottenPassword form.
	/// </summary>
	public class ForgottenPasswordForm : WrappedFormBase
	{
        /// <summary>
        /// Indicates the password recovery method used by the form
        /// </summary>
        PasswordRecovery recoveryMethod;

        /// <summary>
        /// Indicates if the security question and answer should be shown
        /// </summary>
        bool showQuestionAnswer;

		/// <summary>
		/// TextBox that contains the user's email address
		/// </summary>
		private TextBox EmailAddressTextBox;

		/// <summary>
        /// Button allowing the user to have the password sent
        /// </summary>
		private IButton SendPasswordButton;

        /// <summary>
        /// Button allowing the user to proceed to the secondary data for password recovery.
        /// </summary>
		private IButton NextButton;

		/// <summary>
        /// Text containing the security question
        /// </summary>
		private IText QuestionText;

		/// <summary>
        /// TextBox that contains the user's security answer
        /// </summary>
		private TextBox AnswerTextBox;
        private Actions _successActions;


        /// <summary>
        /// Defines the actions to take when the user is invited successfully
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [System.ComponentModel.Description("Defines the actions to take when the user is invited successfully")]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            set
            {
                if (_successActions != null)
                    this.Controls.Remove(_successActions);
                _successActions = value;
                if (_successActions != null)
                    this.Controls.Add(_successActions);
            }
        }

		/// <summary>
        /// Gets or Sets the ValidationGroup identifier for securit answer validations
        /// </summary>
		public string AnswerValidationGroup
		{
			get
			{
				return (ViewState["AnswerValidationGroup"] ?? string.Empty) as string;
			}
			set
			{
				ViewState["AnswerValidationGroup"] = value;
			}
		}

		/// <summary>
        /// Gets or Sets the ValidationGroup identifier for email address validations
        /// </summary>
		public string EmailValidationGroup
		{
			get
			{
				return (ViewState["EmailValidationGroup"] ?? string.Empty) as string;
			}
			set
			{
				ViewState["EmailValidationGroup"] = value;
			}
		}

		/// <summary>
        /// Gets or Sets the Id of the email address textbox
        /// </summary>
		public string EmailAddressTextBoxId
		{
			get
			{
				return (ViewState["EmailAddressTextBoxId"] ?? string.Empty) as string;
			}
			set
			{
				ViewState["EmailAddressTextBoxId"] = value;
			}
		}

		/// <summary>
        /// Gets or Sets the Id for the button to send the password to the email address
        /// </summary>
		public string SendPasswordButtonId
		{
			get
			{
				return (ViewState["SendPasswordButtonId"] ?? string.Empty) as string;
			}
			set
			{
				ViewState["SendPasswordButtonId"] = value;
			}
		}

		/// <summary>
        /// Gets or Sets the Id for the button that sends a user to the security answer prompt
        /// </summary>
		public string NextButtonId
		{
			get
			{
				return (ViewState["NextButtonId"] ?? string.Empty) as string;
			}
			set
			{
				ViewState["NextButtonId"] = value;
			}
		}

		/// <summary>
        /// Gets or Sets the Id for the text component that contains the security question
        /// </summary>
		public string QuestionTextId
		{
			get
			{
				return (ViewState["QuestionTextId"] ?? string.Empty) as string;
			}
			set
			{
				ViewState["QuestionTextId"] = value;
			}
		}

		/// <summary>
        /// Gets or Sets the Id of the textbox that contains the security answer
        /// </summary>
		public string AnswerTextBoxId
		{
			get
			{
				return (ViewState["AnswerTextBoxId"] ?? string.Empty) as string;
			}
			set
			{
				ViewState["AnswerTextBoxId"] = value;
			}
		}

		/// <summary>
		/// Override to add the success actions control to the forms controls
		/// </summary>
		protected override void AddPropertyControls()
		{
            if (this.SuccessActions != null)
                this.Controls.Add(this.SuccessActions);
			base.AddPropertyControls ();
		}

        /// <summary>
        /// Attaches the child controls in this control.
        /// </summary>
		protected override void AttachChildControls ()
		{
			EmailAddressTextBox = CSControlUtility.Instance().FindControl(this, EmailAddressTextBoxId) as TextBox;
			SendPasswordButton = CSControlUtility.Instance().FindButtonControl(this, SendPasswordButtonId);
            NextButton = CSControlUtility.Instance().FindButtonControl(this, NextButtonId);
            QuestionText = CSControlUtility.Instance().FindTextControl(this, QuestionTextId);
            AnswerTextBox = CSControlUtility.Instance().FindControl(this, AnswerTextBoxId) as TextBox;

            if (this.EmailAddressTextBox == null || this.SendPasswordButton == null || this.NextButton == null || this.QuestionText == null || this.AnswerTextBox == null)
                throw new InvalidOperationException("EmailAddressTextBoxId, SendPasswordButtonId, NextButtonId, QuestionTextId, and AnswerTextBoxId must be valid controls to render a ForgottenPasswordForm");

            this.NextButton.Click += new EventHandler(NextButton_Click);
            this.SendPasswordButton.Click += new EventHandler(SendPasswordButton_Click);
		}

		/// <summary>
		/// Sets the visibility of the buttons based on the password recovery method
        /// and shows the security question and answer when requested.
		/// </summary>
		public override void DataBind ()
		{
            base.DataBind();

            if (this.recoveryMethod == PasswordRecovery.EmailReset || this.recoveryMethod == PasswordRecovery.EmailUID)
            {
                this.NextButton.Visible = false;
                this.SendPasswordButton.Visible = true;
            }
            else
            {
                this.NextButton.Visible = true;
                this.SendPasswordButton.Visible = false;
            }

            if (this.showQuestionAnswer)
            {
                this.QuestionText.Visible = true;
                this.AnswerTextBox.Visible = true;

                User u = Users.FindUserByEmail(this.EmailAddressTextBox.Text);
                if (u == null || string.IsNullOrEmpty(u.PasswordQuestion))
                {
                    if (this.SuccessActions != null)
                        this.SuccessActions.Execute(this, this.EmailAddressTextBox.Text);

                    return;
                }

                this.QuestionText.Text = u.PasswordQuestion;
            }
            else
            {
                this.QuestionText.Visible = false;
                this.AnswerTextBox.Visible = false;
            }
		}

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.recoveryMethod = CSControlUtility.Instance().GetCurrentCSContext(this.Page).SiteSettings.PasswordRecovery;
        }

		#region Event Handlers

        private void SendPasswordButton_Click(object sender, EventArgs e)
		{
			if(!SendPasswordButton.CausesValidation || Page.IsValid)
			{
				if(IsValid() && CSControlUtility.Instance().IsValid(EmailValidationGroup, Page))
				{
					User user = Users.FindUserByEmail(EmailAddressTextBox.Text);
                    if(user == null || user.IsAnonymous)
                    {
                        if(SuccessActions != null)
                            SuccessActions.Execute(this, EmailAddressTextBox.Text);
                    }
                    else if (this.recoveryMethod == PasswordRecovery.EmailReset)
                    {
                        user.ResetPassword();

                        if (SuccessActions != null)
                            SuccessActions.Execute(this, EmailAddressTextBox.Text);
                    }
                    else if (this.recoveryMethod == PasswordRecovery.EmailUID)
                    {
                        user.SendChangePasswordUID();
                        if (SuccessActions != null)
                            SuccessActions.Execute(this, EmailAddressTextBox.Text);
                    }
                    else if (CSControlUtility.Instance().IsValid(AnswerValidationGroup, Page))
					{
                        user.ResetPassword(AnswerTextBox.Text);
                        if (SuccessActions != null)
                            SuccessActions.Execute(this, EmailAddressTextBox.Text);
					}
				}
			}
		}

        private void NextButton_Click(object sender, EventArgs e)
		{
			if(!NextButton.CausesValidation || Page.IsValid)
			{
				if(IsValid() && CSControlUtility.Instance().IsValid(EmailValidationGroup, Page))
				{
					this.showQuestionAnswer = true;
					DataBind();
				}
			}
		}

		#endregion
    }
}
