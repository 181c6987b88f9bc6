/*
 * Deletes one stored user file when its submit button is clicked, then runs optional success
 * actions. The file comes from the current context unless one is assigned. DataBind hides the form
 * from users who may not delete the file. IsValid repeats the same permission test, so every
 * postback is checked again before UserFiles.DeleteUserFile runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class DeleteUserFileForm : WrappedFormBase
	{
		protected IButton SubmitButton;

		private Actions _successActions = null;
		private UserFile _userFile = null;

        [Browsable(false),
        Description("Defines the action to take after the form is processed successfully"),
        DefaultValue(null),
        PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual Actions SuccessActions
		{
			get {return _successActions;}
			// Replacing the actions removes the previous instance from the child controls, so at
			// most one set is attached.
			set
			{
				if(_successActions != null)
					Controls.Remove(_successActions);

				_successActions = value;

				if(_successActions != null)
					Controls.Add(_successActions);
			}
		}

		/// <summary>
		/// Gets or sets the data source
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_userFile == null)
				{
					// A null lookup is not cached and is retried on the next read.
					_userFile = CSControlUtility.Instance().GetCurrentUserFile(this);
				}

				return _userFile;
			}
			set
			{
				if (value is UserFile)
				{
					_userFile = value as UserFile;
					return;
				}

				throw new InvalidCastException("DataSource must be a valid UserFile object");
			}
		}

		/// <summary>
		/// Gets or sets the control id to utilize for the submit button
		/// </summary>
		public string SubmitButtonId
		{
			get { return (string)ViewState["SubmitButtonId"] ?? string.Empty; }
			set { ViewState["SubmitButtonId"] = value; }
		}

		protected override void AttachChildControls()
		{
			SubmitButton = CSControlUtility.Instance().FindButtonControl(this, this.SubmitButtonId);

			if (SubmitButton == null)
				throw new InvalidOperationException("SubmitButtonId must be a valid IButton control to render a DeleteUserFileForm");

			SubmitButton.Click += new EventHandler(SubmitButton_Click);
		}

		protected override void AddPropertyControls()
		{
			// Success actions are added before the base property controls, so they come first in
			// the collection.
			if (SuccessActions != null)
				Controls.Add(SuccessActions);

			base.AddPropertyControls();
		}

		public override void DataBind()
		{
			base.DataBind();

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
			UserFile userFile = DataSource as UserFile;

			// Hidden when there is no file, the user is anonymous, the user neither owns the file
			// nor is an administrator, or file storage is switched off. For example, user 12
			// viewing a file with UserID 7 sees the form only as an administrator.
			if ((userFile == null) ||
				(context.User.IsAnonymous) ||
				((context.User.UserID != userFile.UserID) && !context.User.IsAdministrator) ||
				(!context.SiteSettings.EnableUserFileStorage))
			{
				AutomatedVisible = false;
			}
		}

		protected virtual void SubmitButton_Click(object sender, EventArgs e)
		{
			// IsValid re-applies the permission rules, so a postback is refused whenever the
			// current user may not delete this file.
			if ((SubmitButton.CausesValidation && !this.Page.IsValid) || (!IsValid()))
				return;

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
			UserFile userFile = DataSource as UserFile;

			if (userFile != null)
			{
				UserFiles.DeleteUserFile(userFile);

                // The actions receive the current user, not the deleted file.
                if (SuccessActions != null)
					SuccessActions.Execute(this, context.User);
			}
		}

        public override bool IsValid()
        {
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
			UserFile userFile = DataSource as UserFile;

			// Same four conditions as DataBind; only when all of them pass does the base
			// validation decide the result.
			if ((userFile == null) ||
				(context.User.IsAnonymous) ||
				((context.User.UserID != userFile.UserID) && !context.User.IsAdministrator) ||
				(!context.SiteSettings.EnableUserFileStorage))
			{
				return false;
			}
			
			return base.IsValid ();
        }
	}
}
