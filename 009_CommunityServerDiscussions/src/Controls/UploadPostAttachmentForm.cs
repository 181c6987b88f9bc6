/*
 * An attachment upload form that takes the current forum as its data source and checks files
 * against the forum attachment settings; forum administrators skip every check.
 */
using System;
using System.Web.UI;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class UploadPostAttachmentForm : UploadPostAttachmentFormBase
	{
		private Forum _forum;
		
		public override object DataSource
		{
			get
			{
				if (_forum == null)
					_forum = ForumControlUtility.Instance().GetCurrentForum(this);
				return _forum;
			}
			set
			{
				if (value is Forum)
					_forum = value as Forum;
				else
					throw new InvalidCastException("DataSource must be a valid Forum object");
			}
		}

		protected override bool IsFileValid(string filename, bool isRemote, int contentLengthBytes, ref string message)
		{
			Forum forum = DataSource as Forum;

			// Without a forum the file is rejected and message is left unchanged.
			if (forum == null)
				return false;
			CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);
		
			if (!context.User.IsForumAdministrator)
			{
				//check file extension
				ForumAttachmentSettings attachmentSettings = ForumConfiguration.Instance().AttachmentSettings;
				// When extension validation is on, the file name must match the configured regex.
				// The error message lists the ';'-separated extensions joined with ", ".
				if (attachmentSettings.ValidateExtensions && !attachmentSettings.ValidationRegex.IsMatch(filename))
				{
					message = string.Format(CommunityServer.Components.ResourceManager.GetString("UploadAttachment_InvalidFileExtension"), string.Join(", ", attachmentSettings.Extensions.Split(';')));
					return false;
				}

				//check file size
				if (!isRemote && attachmentSettings.MaxAttachmentSize > 0 && contentLengthBytes / 1024 > attachmentSettings.MaxAttachmentSize)
				{
					// Remote files skip the size check, and a limit of 0 or less disables it.
					// Sizes are compared in whole kilobytes, so with a 500 KB limit, 512,999 bytes
					// (500 KB) passes and 513,024 bytes (501 KB) fails.
					message = string.Format(CommunityServer.Components.ResourceManager.GetString("UploadAttachment_TooLarge"), attachmentSettings.MaxAttachmentSize.ToString());
					return false;
				}
			}
			return true;
		}
	}
}
