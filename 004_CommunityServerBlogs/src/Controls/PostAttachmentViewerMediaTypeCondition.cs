/*
 * Evaluates to true when the attachment of the current weblog post has the configured media type.
 * DataSource takes the attachment from the post object when the post carries it. If the post
 * reports an attachment but does not carry one, DataSource loads it by post ID. Result asks
 * FileViewers for the attachment's media type under the chosen ViewType and compares that with
 * MediaType.
 */
using System;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	public class PostAttachmentViewerMediaTypeCondition : ConditionBase
	{

		PostAttachment _attachment;

		public virtual object DataSource
		{
			get {
				if (_attachment == null) {
					WeblogPost blogPost = WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
					// A post without HasAttachment leaves the field null, so Result is false, and
					// the lookup is repeated on each read.
					if (blogPost != null && blogPost.HasAttachment) {
						if (blogPost.Attachment != null) {
							_attachment = blogPost.Attachment;
						} else {
							_attachment = PostAttachments.GetPostAttachtment(blogPost.PostID);
						}
					}
				}

				return _attachment;
			}
			set {
				if (value is PostAttachment)
					_attachment = value as PostAttachment;
				else
					throw new InvalidCastException("DataSource must be a valid PostAttachment object");
			}
		}

		public FileViewType ViewType
		{
			get { return (ViewState["ViewType"] == null) ? FileViewType.DefaultView : (FileViewType)ViewState["ViewType"]; }
			set { ViewState["ViewType"] = value; }
		}


		public PostMediaType MediaType
		{
			// With MediaType unset it reads as Unknown, so Result is true only when FileViewers
			// also reports Unknown for the attachment.
			get { return (ViewState["MediaType"] == null) ? PostMediaType.Unknown : (PostMediaType)ViewState["MediaType"]; }
			set { ViewState["MediaType"] = value; }
		}




		public override bool Result
		{
			get {
				PostAttachment attachment = DataSource as PostAttachment;

				// With no attachment the condition is false whatever MediaType is set to.
				if (attachment == null)
					return false;

				return FileViewers.GetMediaType(attachment, ViewType) == MediaType;
			}
		}
	}
}
