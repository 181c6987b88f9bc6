/*
 * Deletes one user folder when its submit button is clicked, then runs optional success actions.
 * The folder comes from the current context unless one is assigned. The same permission test,
 * based on ownership or administrator rights plus site file storage, hides the form in DataBind.
 * IsValid applies that test again, so UserFiles.DeleteFolder is reached only on a postback the
 * current user is allowed to make.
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
	public class DeleteUserFolderForm : WrappedFormBase
	{
		protected IButton SubmitButton;

		private Actions _successActions = null;
		private UserFolder _userFolder = null;

        [Browsable(false),
        Description("Defines the action to take after the form is processed successfully"),
        DefaultValue(null),
        PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual Actions SuccessActions
		{
			get {return _successActions;}
			// The old actions instance is removed from the child controls before the new one is
			// added, so only one is attached.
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
				if (_userFolder == null)
				{
					// When the context has no current folder the field stays null, and the lookup
					// repeats on later reads.
					_userFolder = CSControlUtility.Instance().GetCurrentUserFolder(this);
				}

				return _userFolder;
			}
			set
			{
				if (value is UserFolder)
				{
					_userFolder = value as UserFolder;
					return;
				}

				throw new InvalidCastException("DataSource must be a valid UserFolder object");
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
				throw new InvalidOperationException("SubmitButtonId must be a valid IButton control to render a DeleteUserFolderForm");

			SubmitButton.Click += new EventHandler(SubmitButton_Click);
		}

		protected override void AddPropertyControls()
		{
			// Added ahead of the base property controls so the actions are the first child in the
			// collection.
			if (SuccessActions != null)
				Controls.Add(SuccessActions);

			base.AddPropertyControls();
		}

		public override void DataBind()
		{
			base.DataBind();

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
			UserFolder userFolder = DataSource as UserFolder;

			// Any one failing condition hides the form. For example, an administrator may delete
			// folder owner 7's folder, but a non-administrator user 12 may not, and nobody may
			// while file storage is disabled.
			if ((userFolder == null) ||
				(context.User.IsAnonymous) ||
				((context.User.UserID != userFolder.UserID) && !context.User.IsAdministrator) ||
				(!context.SiteSettings.EnableUserFileStorage))
			{
				AutomatedVisible = false;
			}
		}

		protected virtual void SubmitButton_Click(object sender, EventArgs e)
		{
			// Both page validation (only for validating buttons) and this form's IsValid must pass
			// before anything is deleted.
			if ((SubmitButton.CausesValidation && !this.Page.IsValid) || (!IsValid()))
				return;

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
			UserFolder userFolder = DataSource as UserFolder;

			if (userFolder != null)
			{
				UserFiles.DeleteFolder(userFolder);

                // The current user, rather than the removed folder, is passed to the actions.
                if (SuccessActions != null)
					SuccessActions.Execute(this, context.User);
			}
		}

        public override bool IsValid()
        {
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
			UserFolder userFolder = DataSource as UserFolder;

			// Mirrors the visibility rules in DataBind; base validation runs only when none of
			// these conditions applies.
			if ((userFolder == null) ||
				(context.User.IsAnonymous) ||
				((context.User.UserID != userFolder.UserID) && !context.User.IsAdministrator) ||
				(!context.SiteSettings.EnableUserFileStorage))
			{
				return false;
			}
			
			return base.IsValid ();
        }
	}
}
