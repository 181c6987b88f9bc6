/*
 * Attachment upload control for a weblog. The weblog acts as the upload's section. File names are
 * checked against the weblog's attachment extension rules unless the current user is a blog
 * administrator.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	public class UploadAttachment : Base.UploadAttachment
	{
		private Weblog _weblog;

		protected override Section Section
		{
			get { return Weblog; }
		}

		public virtual Weblog Weblog
		{
			get { return _weblog; }
			set { _weblog = value; }
		}

		protected override bool IsFileValid(string filename, bool isRemote, int fileSizeBytes, ref string message)
		{
			var settings = WeblogConfiguration.Instance().AttachmentSettings;

			// When extension checking is off, or the user is a blog administrator, every file
			// passes. File size and the remote flag are not checked here.
			if (settings.ValidateExtensions && !CSContext.Current.User.IsBlogAdministrator)
			{
				if (!settings.ValidationRegex.IsMatch(filename))
				{
					// The allowed extensions are listed with ", " between them, so "jpg,png" is
					// shown as "jpg, png".
					message = string.Format(ResourceManager.GetString("UploadAttachment_InvalidFileExtension"), string.Join(", ", settings.Extensions.Split(',')));
					return false;
				}
				return true;
			}
			else
				return true;
		}
	}
}
