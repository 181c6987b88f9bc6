/*
 * Provides a form that deletes one entry comment. AttachChildControls must find the button named
 * by DeleteButtonId and wire its click, or it throws. DataBind hides the form when there is no
 * comment or the user lacks delete permission on the comment's folder, and otherwise may add a
 * confirm prompt to the button. On click the form validates, checks access again, deletes the
 * comment, then runs SuccessActions with that comment.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Files.Components;

namespace CommunityServer.Files.Controls
{
	/// <summary>
	/// A wrapped form that can delete an entry comment
	/// </summary>
	public class DeleteEntryCommentForm : WrappedFormBase
	{
		private Actions _successActions;
		/// <summary>
		/// The setter removes any previous Actions from Controls before adding the new one, so only
		/// the current instance stays a child.
		/// </summary>
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		DefaultValue(null),
		Description("Defines the action to take after the form is processed successfully")
		]
		public virtual Actions SuccessActions { get { return _successActions; } set { if(_successActions != null) Controls.Remove(_successActions); _successActions = value; if(_successActions != null) Controls.Add(_successActions); } }

		/// <summary>
		/// These settings are stored in ViewState, and each returns an empty string when unset.
		/// </summary>
		public string DeleteButtonId { get { return (string)ViewState["DeleteButtonId"] ?? string.Empty; } set { ViewState["DeleteButtonId"] = value; } }
		public string ConfirmationResourceName { get { return (string)ViewState["ConfirmationResourceName"] ?? string.Empty; } set { ViewState["ConfirmationResourceName"] = value; } }
		public string ConfirmationResourceFile { get { return (string)ViewState["ConfirmationResourceFile"] ?? string.Empty; } set { ViewState["ConfirmationResourceFile"] = value; } }
		public string ConfirmationText { get { return (string)ViewState["ConfirmationText"] ?? string.Empty; } set { ViewState["ConfirmationText"] = value; } }

		/// <summary>
		/// This stays null until AttachChildControls assigns it, and DataBind and the click handler
		/// both use it.
		/// </summary>
		public IButton DeleteButton;
		#region DataSource

		private EntryComment _entryComment;
		public override object DataSource
		{
			get
			{
				// When no comment was assigned, it is resolved from the current context once and
				// then cached.
				if(_entryComment == null)
					_entryComment = FileControlUtility.Instance().GetCurrentEntryComment(this);
				return _entryComment;
			}
			set
			{
				// Any other value, including null, throws.
				if(value is EntryComment)
					_entryComment = value as EntryComment;
				else
					throw new InvalidCastException("DataSource must be a valid EntryComment object");
			}
		}
		#endregion
		#region WrappedFormBase Members

		protected override void AttachChildControls()
		{
			DeleteButton = FileControlUtility.Instance().FindButtonControl(this, DeleteButtonId);
			if ( DeleteButton == null )
			{
				// The exception is thrown rather than returning, so the form cannot exist without
				// a working delete button.
				throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a DeleteEntryCommentForm");
			}
			DeleteButton.Click += new EventHandler(DeleteButton_Click);
		}

		protected override void AddPropertyControls()
		{
			if(SuccessActions != null)
				Controls.Add(SuccessActions);
			base.AddPropertyControls ();
		}

		public override void DataBind()
		{
			base.DataBind();

			EntryComment comment = DataSource as EntryComment;
			if (comment == null)
			{
				AutomatedVisible = false;
				return;
			}

			// See if the user has permissions
			Folder folder = (comment.Section as Folder) ?? Folders.GetFolder(comment.SectionID);

			CSContext cs = FileControlUtility.Instance().GetCurrentCSContext(Page);
			// If the check fails, the whole form is hidden rather than just the button.
			bool isValid = Permissions.ValidatePermissions(folder, Permissions.FILE_GALLERY_DELETE, cs.User);
			if (!isValid)
			{
				AutomatedVisible = false;
				return;
			}

			// A resource name takes precedence over ConfirmationText. The text is
			// JavaScript-encoded because it is placed inside a quoted script string. If neither is
			// set, no prompt is added.
			if (!string.IsNullOrEmpty(ConfirmationResourceName))
			{
				DeleteButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ResourceManager.GetString(ConfirmationResourceName, ConfirmationResourceFile)) + "');";
			}
			else if (!string.IsNullOrEmpty(ConfirmationText))
			{
				DeleteButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ConfirmationText) + "');";
			}
		}
		#endregion

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			// Page validation applies only when the button causes validation, and the form's own
			// IsValid check always runs.
			if(DeleteButton.CausesValidation && !Page.IsValid)
				return;
			if(!IsValid())
				return;

			EntryComment comment = DataSource as EntryComment;
			if (comment == null)
			{
				AutomatedVisible = false;
				return;
			}

			// See if the user has permissions
			Folder folder = (comment.Section as Folder) ?? Folders.GetFolder(comment.SectionID);

			CSContext cs = FileControlUtility.Instance().GetCurrentCSContext(Page);
			// Access is checked again at click time, separately from the visibility check made in
			// DataBind.
			Permissions.AccessCheck(folder, Permissions.FILE_GALLERY_DELETE, cs.User);

			// The deletion uses both the comment's PostID and its parent entry's ID.
			EntryComments.DeleteComment(comment.PostID, comment.ParentID);

			// The actions receive the comment that was just deleted.
			if(SuccessActions != null)
				SuccessActions.Execute(this, comment);
		}
	}
}
