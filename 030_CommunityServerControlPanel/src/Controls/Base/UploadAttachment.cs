/*
 * Base control for a templated attachment dialog that lets a user either upload a file or link to
 * a URL, for a section supplied by the derived class. AttachChildControls binds the template's
 * controls by ID. DataBind, run on every load, shows only the modes that the user's permissions
 * allow. Save_Click validates through the overridable IsFileValid and checks permission again. It
 * then registers the attachment as temporary under a new GUID and emits a script that hands its
 * details to the parent window.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Controls.Base
{
	public abstract class UploadAttachment : TemplatedWebControl
	{
		HtmlInputFile File;
		TextBox Url;
		RadioButton UploadFile, LinkToUrl;
		Control LocalAttachmentArea, RemoteAttachmentArea;
		IText Instructions;
		IButton Save, Cancel;

		/// <summary>
		/// Supplies the section whose permissions decide which attachment modes are allowed, and
		/// whose ID the attachment receives.
		/// </summary>
		protected abstract Section Section { get; }

		protected override void AttachChildControls()
		{
			File = (HtmlInputFile)FindControl("File");
			Url = (TextBox)FindControl("Url");
			UploadFile = (RadioButton)FindControl("UploadFile");
			LinkToUrl = (RadioButton)FindControl("LinkToUrl");
			Save = FindButton("Save");
			// The cancel button's template ID is "Close" and it is optional. A Save button must
			// exist, because InitializeChildControls subscribes to it without a null check.
			Cancel = FindButton("Close");
			LocalAttachmentArea = FindControl("LocalAttachmentArea");
			RemoteAttachmentArea = FindControl("RemoteAttachmentArea");
			Instructions = FindText("Instructions");

			InitializeChildControls();
		}

		private void InitializeChildControls()
		{
			Save.Click += new EventHandler(Save_Click);
			if (Cancel != null)
			{
				Cancel.Click += new EventHandler(Cancel_Click);
				// Cancelling skips page validation, so the dialog can close even when fields are
				// invalid.
				Cancel.CausesValidation = false;
			}
		}

		public virtual bool AllowRemoteAttachment
		{
			get { return Permissions.ValidatePermissions(Section, Permission.REMOTE_ATTACHMENT, CSContext.Current.User); }
		}

		public virtual bool AllowLocalAttachment
		{
			get { return Permissions.ValidatePermissions(Section, Permission.LOCAL_ATTACHMENT, CSContext.Current.User); }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			DataBind();
		}

		public override void DataBind()
		{
			base.DataBind();

			// update the labels
			Save.Text = ResourceManager.GetString("Save");
			if (Cancel != null)
				Cancel.Text = ResourceManager.GetString("Cancel");

			// hide the areas where they are not permitted to link or attach
			if (!AllowLocalAttachment && LocalAttachmentArea != null)
			{
				LocalAttachmentArea.Visible = false;
			}

			if (!AllowRemoteAttachment && RemoteAttachmentArea != null)
			{
				RemoteAttachmentArea.Visible = false;
			}

			// update the general instructions
			if (AllowLocalAttachment && AllowRemoteAttachment)
			{
				if (Instructions != null)
				{
					Instructions.Text = ResourceManager.GetString("UploadAttachment_Description");
				}
			}
			else if (AllowLocalAttachment)
			{
				if (Instructions != null)
				{
					Instructions.Text = ResourceManager.GetString("UploadAttachment_Description_FileOnly");
				}

				// since there is only one option for them to pick, hide it
				UploadFile.Checked = true;
				UploadFile.Visible = false;
			}
			else if (AllowRemoteAttachment)
			{
				if (Instructions != null)
				{
					Instructions.Text = ResourceManager.GetString("UploadAttachment_Description_UrlOnly");
				}

				// since there is only one option for them to pick, hide it
				LinkToUrl.Checked = true;
				LinkToUrl.Visible = false;
			}
			else
			{
				if (Instructions != null)
				{
					Instructions.Text = ResourceManager.GetString("UploadAttachment_Description_NoAccess");
				}

				Save.Visible = false;
			}
		}

		/// <summary>
		/// Hook for derived classes; contentLengthBytes is 0 for URLs. A false result with an empty
		/// message falls back to the generic error text.
		/// </summary>
		protected virtual bool IsFileValid(string filename, bool isRemote,int contentLengthBytes, ref string message)
		{
			message = string.Empty;
			// no restrictions by default
			return true;
		}

		protected virtual void Save_Click(object sender, EventArgs e)
		{
			string filename;
			if(LinkToUrl.Checked)
			{
				filename = Url.Text;
			}
			else
			{
				filename = File.PostedFile.FileName;
			}

			// check that the file is valid
			string errorMessage = string.Empty;
			if (IsFileValid(filename, LinkToUrl.Checked, LinkToUrl.Checked ? 0 : File.PostedFile.ContentLength, ref errorMessage))
			{
				PostAttachment attachment = null;

				if (LinkToUrl.Checked)
				{
					// verify that they have permission to upload a file
					Permissions.AccessCheck(Section, Permission.REMOTE_ATTACHMENT, CSContext.Current.User);

					attachment = new PostAttachment(Url.Text);
				}
				else
				{
					// verify that they have permission to upload a file
					Permissions.AccessCheck(Section, Permission.LOCAL_ATTACHMENT, CSContext.Current.User);

					attachment = new PostAttachment(File.PostedFile);
					attachment.FriendlyFileName = attachment.FileName;
				}

				attachment.DateCreated = DateTime.Now;
				attachment.IsRemote = LinkToUrl.Checked;
				attachment.SectionID = Section.SectionID;
				
				// register with temp attachments manager
				Guid attachmentId = Guid.NewGuid();
				// Only uploaded files pass their input stream; links are stored with a null
				// stream.
				PostAttachments.AddTemporary(attachmentId, attachment, attachment.IsRemote ? null : File.PostedFile.InputStream);

				// update parent and close
				string script = string.Format(@"<script type=""text/javascript"">
// <![CDATA[
window.parent.Valbeto_Modal.Close(new Array(""{0}"",""{1}"",""{2}"",{3}));
// ]]>
</script>", attachmentId, EncodeJsString(attachment.FileName), EncodeJsString(attachment.FriendlyFileName), attachment.IsRemote.ToString().ToLower());
				CSControlUtility.Instance().RegisterStartupScript(this, typeof(UploadAttachment), this.GetType().FullName, script, false);
			}
			else
			{
				// validation error
				IText error = FindText("Error");
				error.Text = Globals.IsNullorEmpty(errorMessage) ? ResourceManager.GetString("UploadAttachment_Error") : errorMessage;
				error.Visible = true;
			}
		}

		protected virtual void Cancel_Click(object sender, EventArgs e)
		{
			Modal.ClosePage(Page);
		}

		private static string EncodeJsString(string value)
		{
			if (value == null)
				return string.Empty;

			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (char.IsLetterOrDigit(c) || c == ' ' || c == '.' || c == '_' || c == '-')
					sb.Append(c);
				else
					sb.Append("\\u").Append(((int)c).ToString("x4"));
			}
			return sb.ToString();
		}
	}
}
