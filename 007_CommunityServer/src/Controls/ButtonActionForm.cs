using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	#region ButtonActionForm

	/// <summary>
	/// Form that runs its configured Actions, using the form's DataSource, when the referenced
	/// button is clicked.
	/// </summary>
	public class ButtonActionForm : WrappedFormBase
	{
		#region Private

		private IButton Button;
		private Actions _actions;

		/// <summary>
		/// The id of a valid IButton control to use for submissions
		/// </summary>      
		public string ButtonId
		{
			get { return (ViewState["ButtonId"] as string) ?? string.Empty; }
			set { ViewState["ButtonId"] = value; }
		}

		/// <summary>
		/// The actions to take when the button the button control is clicked
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Defines the actions to take when the button is clicked")]
		[Browsable(false)]
		[DefaultValue(null)]
		public virtual Actions Actions
		{
			get { return _actions; }
			set
			{
				// unattach the old one (if available)
				if (_actions != null)
				{
					this.Controls.Remove(_actions);
				}

				// store the value
				_actions = value;

				// attach the new one (if available)
				if (_actions != null)
				{
					this.Controls.Add(_actions);
				}
			}
		}

		#endregion

		protected override void AddPropertyControls()
		{
			if (this.Actions != null)
			{
				this.Controls.Add(this.Actions);
			}


			base.AddPropertyControls();
		}

		protected override void AttachChildControls()
		{
			Button = CSControlUtility.Instance().FindButtonControl(this, ButtonId);

			if (Button == null)
			{
				throw new InvalidOperationException("ButtonId must be a valid IButton control to render a ButtonActionForm");
			}

			Button.Click += new EventHandler(Button_Click);
		}

		private void Button_Click(object sender, EventArgs e)
		{
			// Page validation counts only when the button triggers validation; the form's own
			// IsValid check always runs.
			if ((Button.CausesValidation && !Page.IsValid) || !IsValid())
			{
				return;
			}

			// if there are no action specified, don't continue
			if (this.Actions != null)
			{
				// Actions get whatever DataSource the base form resolves; this class doesn't
				// override it.
				this.Actions.Execute(this, this.DataSource);
			}
		}
	}

	#endregion
}
