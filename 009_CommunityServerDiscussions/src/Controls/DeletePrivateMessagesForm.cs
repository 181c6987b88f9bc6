/*
 * Form control that deletes the private message threads whose checkboxes the current user ticked.
 * AttachChildControls binds the click of the named submit button. On click, the posted checkbox
 * values are parsed as IDs and deleted for the user, the message count is invalidated, and the
 * optional SuccessActions run. The form hides itself from anonymous users.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class DeletePrivateMessagesForm : WrappedFormBase
	{
		protected IButton SubmitButton;
		private Actions _successActions;

		/// <summary>
		/// Defines the action to take after the form is processed successfully
		/// </summary>
		[Description("Defines the action to take after the form is processed successfully")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null), Browsable(false)]
		public virtual Actions SuccessActions
		{
			get { return _successActions; }
			// Removes the old actions control before adding the new one so only the current one
			// stays a child.
			set
			{
				if (_successActions != null)
					Controls.Remove(_successActions);
				_successActions = value;
				if (_successActions != null)
					Controls.Add(_successActions);
			}
		}

		public string ThreadCheckboxName
		{
			// Every ticked box posted under this name supplies one thread ID.
			get { return (string)ViewState["ThreadCheckboxName"] ?? "ThreadCheckBox"; }
			set { ViewState["ThreadCheckboxName"] = value; }
		}

		public string SubmitButtonId
		{
			get { return (string)ViewState["SubmitButtonId"] ?? string.Empty; }
			set { ViewState["SubmitButtonId"] = value; }
		}

		protected override void AttachChildControls()
		{
			SubmitButton = ForumControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
			if (SubmitButton == null)
				throw new InvalidOperationException("SubmitButtonId must be a valid IButton control to render a DeletePrivateMessagesForm");

			SubmitButton.Click += SubmitButton_Click;
		}

		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
				Controls.Add(SuccessActions);

			base.AddPropertyControls();
		}

		/// <summary>
		/// Controls if this control should be rendered to the page.
		/// </summary>
		public override bool Visible
		{
			get
			{
                CSContext ctx = ForumControlUtility.Instance().GetCurrentCSContext(Page);

                // Don't show the form to an anonymous visitor
                if (ctx.User.IsAnonymous)
                    return false;

                return base.Visible;
			}
			set { base.Visible = value; }
		}

		protected virtual void SubmitButton_Click(object sender, EventArgs e)
		{
			// Read as (button validates and page is invalid) or the form's own IsValid fails;
			// either one stops the delete.
			if (SubmitButton.CausesValidation && !Page.IsValid || !IsValid())
				return;

			string[] delete = Page.Request.Form.GetValues(ThreadCheckboxName);
			// With nothing ticked, nothing is deleted and SuccessActions do not run.
			if (delete != null && delete.Length > 0)
			{
				var deleteList = new ArrayList();
				foreach (string id in delete)
				{
					// Each value must be an integer string, otherwise Int32.Parse throws.
					deleteList.Add(Int32.Parse(id));
				}

				CommunityServer.Components.User user = CSControlUtility.Instance().GetCurrentCSContext(Page).User;
                PrivateMessages.DeletePrivateMessages(user.UserID, deleteList);
                // Invalidated only after a delete has actually been made.
                UserMessages.InvalidateMessageCount(user.UserID);

				if (SuccessActions != null)
					SuccessActions.Execute(this, user);
			}
		}
	}
}
