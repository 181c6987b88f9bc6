/*
 * Shows a post attachment and, when asked to, links to its URL. The attachment comes from
 * DataSource, which defaults to the current post's attachment; if the post reports an attachment
 * but doesn't carry it, it is loaded by post ID. A link is made only when the reader has Read
 * permission on the attachment's forum, or when permissions are ignored; otherwise the control is
 * hidden.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace CommunityServer.Discussions.Controls
{
	public class PostAttachmentData : ObjectDataBase
	{
		private PostAttachment _attachment;
		
		protected override HyperLink GetHyperLink()
		{
			HyperLink result = null;

			if( LinkTo != PostAttachmentLinkTo.Nothing )
			{
				PostAttachment attachment = DataSource as PostAttachment;
				if( attachment != null )
				{
					Forum f = Forums.GetForum(attachment.SectionID);

					switch( LinkTo )
					{
						case PostAttachmentLinkTo.Attachment:
							if( IgnoreLinkPermissions ||
								Permissions.ValidatePermissions( f, Permission.Read, ForumControlUtility.Instance().GetCurrentCSContext(Page).User ) )
							{
								result = new HyperLink();
								result.NavigateUrl = attachment.Url;
							}
							else
								this.AutomatedVisible = false ;

							break;

						// Other link targets produce no link.
						default:
							break;
					}
				}
			}

			return result;
		}

		public override object DataSource
		{
			get
			{
				if(_attachment == null)
				{
					ForumPost fp = ForumControlUtility.Instance().GetCurrentForumPost(this);
					if(fp != null && fp.HasAttachment)
					{
						if(fp.Attachment != null)
							_attachment = fp.Attachment;
						else
							_attachment = PostAttachments.GetPostAttachtment(fp.PostID);
					}
				}

				return _attachment;
			}
			set
			{
				if( value is PostAttachment )
					_attachment = value as PostAttachment;
				else
					throw new InvalidCastException("DataSource must be a valid PostAttachment object");
			}
		}
		public PostAttachmentLinkTo LinkTo
		{
			// Defaults to Nothing, in which case GetHyperLink returns no link.
			get { return (PostAttachmentLinkTo)( ViewState["LinkTo"] ?? PostAttachmentLinkTo.Nothing ); }
			set { ViewState["LinkTo"] = value; }
		}
	}
}
