/*
 * Provides two attachment controls for forum posts. The first is a condition that is true when an
 * attachment's media type, under a given view type, matches a configured one. The second is a
 * viewer that renders the attachment through FileViewers and hides itself when there is nothing to
 * show. Both take the attachment from the current forum post, using the post's loaded Attachment
 * or fetching it by PostID, and both keep their settings in view state.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Controls
{
	public class PostAttachmentViewerMediaTypeCondition : ConditionBase
	{
		private PostAttachment _attachment;

		public virtual object DataSource
		{
			get 
			{ 
				if (_attachment == null)
				{
					// Only posts flagged HasAttachment are looked up. With no post or no
					// attachment, the field stays null and the lookup repeats on the next access.
					Discussions.Components.ForumPost dataSource = ForumControlUtility.Instance().GetCurrentForumPost(this);
					if (dataSource != null && dataSource.HasAttachment)
					{
						if (dataSource.Attachment != null)
							_attachment = dataSource.Attachment;
						else
							_attachment = PostAttachments.GetPostAttachtment(dataSource.PostID);
					}
				}
				return _attachment;
			}
			set 
			{
				if (value is PostAttachment)
				{
					_attachment = value as PostAttachment;
					return;
				}
				else
					throw new InvalidCastException("DataSource must be a valid PostAttachment object");
			}
		}

		public FileViewType ViewType
		{
			// Unset view-state values fall back to FileViewType.View and PostMediaType.None.
			get {return (FileViewType)(this.ViewState["ViewType"] ?? FileViewType.View);}
			set {this.ViewState["ViewType"] = value;}
		}

		public PostMediaType MediaType
		{
			get {return (PostMediaType)(this.ViewState["MediaType"] ?? PostMediaType.None);}
			set {this.ViewState["MediaType"] = value;}
		}

		public override bool Result
		{
			get
			{
				// Without an attachment the condition is false.
				PostAttachment post = this.DataSource as PostAttachment;
				if (post == null)
					return false;
				else
					return FileViewers.GetMediaType(post, ViewType) == this.MediaType;
			}
		}
	}


	public class PostAttachmentViewer : WrappedContentBase
	{
		private PostAttachment _attachment;

		public override object DataSource
		{
			get 
			{ 
				if (_attachment == null)
				{
					Discussions.Components.ForumPost dataSource = ForumControlUtility.Instance().GetCurrentForumPost(this);
					if (dataSource != null && dataSource.HasAttachment)
					{
						if (dataSource.Attachment != null)
							_attachment = dataSource.Attachment;
						else
							_attachment = PostAttachments.GetPostAttachtment(dataSource.PostID);
					}
				}
				return _attachment;
			}
			set 
			{
				if (value is PostAttachment)
				{
					_attachment = value as PostAttachment;
					return;
				}
				else
					throw new InvalidCastException("DataSource must be a valid PostAttachment object");
			}
		}

		public int Width
		{
			// Width and Height default to 0 when unset and are passed to FileViewers.Render.
			get {return (int)(this.ViewState["Width"] ?? 0);}
			set {this.ViewState["Width"] = value;}
		}

		public int Height
		{
			get {return (int)(this.ViewState["Height"] ?? 0);}
			set {this.ViewState["Height"] = value;}
		}

		public FileViewType ViewType
		{
			get {return (FileViewType)(this.ViewState["ViewType"] ?? FileViewType.View);}
			set {this.ViewState["ViewType"] = value;}
		}


		protected override void BindDefaultContent(System.Web.UI.Control control, IDataItemContainer dataItemContainer)
		{
			PostAttachment post = this.DataSource as PostAttachment;
			// With no attachment, or when rendering yields null or an empty string, the control
			// marks itself hidden instead of adding content.
			if (post == null)
			{
				this.AutomatedVisible = false;
				return;
			}

			string message = FileViewers.Render(post, ViewType, Width, Height);

			if (string.IsNullOrEmpty(message))
				this.AutomatedVisible = false;
			else
				control.Controls.Add(new LiteralControl(message));
		}
	}
}
