using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using System.Text;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Form that generates a new API key for the current user.
	/// </summary>
	public class CreateApiKeyForm : WrappedFormBase
	{
		private System.Web.UI.WebControls.TextBox NameTextBox;
        private IButton GenerateButton;

		/// <summary>
		/// Actions run after a key is created; they are kept as a child control so they take part
		/// in the control tree.
		/// </summary>
		private Actions _successActions = null;

        [Browsable(false),
        Description("Defines the actions to take when the user is logged in successfully"),
        DefaultValue(null),
        PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual Actions SuccessActions
		{
			get {return _successActions;}
			set
			{
				// The previous actions control is removed before replacing it so two sets never
				// sit in the collection.
				if(_successActions != null)
					Controls.Remove(_successActions);

				_successActions = value;

				if(_successActions != null)
					Controls.Add(_successActions);
			}
		}

        /// <summary>
        /// Gets or sets the control id to utilize for the key name textbox
        /// </summary>
        public string NameTextBoxId
        {
            get { return (string)ViewState["NameTextBoxId"] ?? string.Empty; }
            set { ViewState["NameTextBoxId"] = value; }
        }

        /// <summary>
        /// Gets or sets the control id to utilize for the generate button
        /// </summary>
        public string GenerateButtonId
        {
            get { return (string)ViewState["GenerateButtonId"] ?? string.Empty; }
            set { ViewState["GenerateButtonId"] = value; }
        }

		/// <summary>
		/// Controls utilized ValidationGroups must be the first child control(s) in the controls collection. All other controls will be inserted before these, due to the "dialog" nature of the CommunityServer.Controls.BalloonBox() form
		/// </summary>
		protected override void AddPropertyControls()
		{
            // Added before the base property controls, in line with the ordering rule in the
            // summary above.
            if (SuccessActions != null)
				Controls.Add(SuccessActions);

			base.AddPropertyControls ();
		}

		public override void DataBind ()
		{
			base.DataBind ();

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);

			// Anonymous users get no form at all, since a key needs a user to belong to.
			if(!context.IsAuthenticated)
				AutomatedVisible = false;
		}

		protected override void AttachChildControls()
		{
			NameTextBox = CSControlUtility.Instance().FindControl(this, NameTextBoxId) as System.Web.UI.WebControls.TextBox;
            GenerateButton = CSControlUtility.Instance().FindButtonControl(this, GenerateButtonId);

			if(NameTextBox == null || GenerateButton == null)
                throw new InvalidOperationException("NameTextBoxId and GenerateButtonId must be valid controls to render an ApiKeyForm");

            GenerateButton.Click += new EventHandler(GenerateButton_Click);
		}

		private void GenerateButton_Click(object sender, EventArgs e)
		{
			if(GenerateButton.CausesValidation && !Page.IsValid)
				return;

			CSContext cs = CSControlUtility.Instance().GetCurrentCSContext(Page);

			ApiKey api = new ApiKey();

			// Prefers a user supplied by the surrounding data context and falls back to the
			// signed-in user.
			User user = cs.GetCurrent<User>();
			if(user != null)
				api.UserId = user.UserID;
			else
				api.UserId = cs.User.UserID;

			// The name is scrubbed before storage because it is shown back to users later.
			api.Name = HtmlScrubber.Clean(NameTextBox.Text, true, true);
			api.DateCreated = System.DateTime.Now;
			api.Enabled =true;
			// Key material comes from a cryptographic generator rather than Random so values are
			// not predictable.
			byte[] randomBytes = new byte[8];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(randomBytes);
			}

			System.Text.StringBuilder theresult= new System.Text.StringBuilder(8);
			for(int i=0;i<8;i++)
			{
				// Each byte maps to one of 36 characters: 0 to 9 become '0' to '9' (plus 48) and
				// 10 to 35 become 'a' to 'z' (plus 87). For example byte 200 gives 200 % 36 = 20,
				// and 20 + 87 = 107, which is 'k'. Because 256 is not a multiple of 36, the values
				// 0 to 3 come up slightly more often.
				int c = randomBytes[i] % 36;
				if(c< 10)
				{
					c+=48;
				}
				else
				{ 
					c+=87;
				}
				theresult.Append(Convert.ToChar(c));
			}
			
			// The result is always exactly 8 lowercase letters or digits.
			api.Value = theresult.ToString();

			ApiKeys.CreateApiKey(api);

            // Actions receive the new key, so a follow-up action can display its value.
            if (SuccessActions != null)
                SuccessActions.Execute(this, api);
		}
	}
}
