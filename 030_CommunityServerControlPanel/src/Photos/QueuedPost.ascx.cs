/*
 * Edits a gallery comment in a modal page. Page_Load reads the post id from the "pid" query
 * string, loads the comment and shows its parent picture, and on the first request DataBind fills
 * the editor fields. Save_Click reloads the post by CSContext.PostID, copies the fields and
 * extended attributes, updates it and closes the modal.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Galleries.Components;
using CommunityServer.Blogs.Components;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.Photos
{
	public class CommentEditor : BaseGalleryPage
	{
		#region  Web Controls
		protected CommunityServer.Components.Content TaskRegion;
		protected ControlPanel.Controls.Container MPContainer;

		protected ControlPanel.Controls.PanelTabControl PanelTabControl1;

		protected LinkButton Save;

		protected TextBox ModeratedBy;
		protected TextBox Subject;
		protected CommunityServer.Controls.Editor Comment;
		protected TextBox Notes;
		protected TextBox OriginalContent;
		protected CheckBox Approved;
		protected ControlPanel.Controls.ResourceControl FeedbackEditor_ModeratedBy;
		protected CheckBox PersonalComment;

		protected ControlPanel.Controls.ResourceControl FeedbackEditor_Comment;

		protected ControlPanel.Controls.ResourceControl FeedbackEditor_Notes;

		protected ControlPanel.Controls.ResourceControl FeedbackEditor_OriginalComment;

		protected CommunityServer.Controls.Style ControlPanelStyle;
		protected ComponentArt.Web.UI.TabStrip CommentEditorTabs;
		protected ControlPanel.Controls.Content bcr;
		protected CommunityServer.ControlPanel.Controls.GalleryImage Galleryimage1;
		#endregion

		private GalleryPost currentPost;

		#region  Events
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Stays -1 when "pid" is missing or not numeric, because the parse error is swallowed;
			// the page then edits an empty new GalleryPost.
			int PostID = -1;

			CommunityServer.Controls.Head.AddTitle(ResourceManager.GetString("CP_Photos_CommentEdit_Title"), Context);

			if (Request.QueryString["pid"] != null)
			{
				try
				{
					PostID = int.Parse(Request.QueryString["pid"]);
				}
				catch
				{
				}
			}

			if (PostID > 0)
			{
				CSContext.Current.PostID = PostID;
				currentPost = GalleryPosts.GetPicture(PostID);
				// The post is a comment, so the image shown is its parent picture, found through
				// ParentID.
				GalleryPost parent = GalleryPosts.GetPicture(currentPost.ParentID);
				Galleryimage1.GalleryPost = parent;
				Galleryimage1.PostID = parent.PostID;
				Galleryimage1.DataBind();
			}
			else
			{
				currentPost = new GalleryPost();
			}


			if (!Page.IsPostBack)
			{
				// Binding only on the first request keeps posted edits from being overwritten
				// before Save_Click runs.
				DataBind();

				Save.Text = ResourceManager.GetString("FeedbackEditor_Save");
				Comment.EnableHtmlModeEditing = true;
				if (Approved != null)
				{
					Approved.Text = ResourceManager.GetString("FeedbackEditor_Approved");

				}
				// The approval box is always shown read-only.
				Approved.Enabled = false;
			}
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Save.Click += new EventHandler(Save_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		public override void DataBind()
		{
			base.DataBind();

			CSContext csContext = CSContext.Current;

			if (ModeratedBy != null)
			{
				ModeratedBy.Text = csContext.User.DisplayName;
			}

			if (Subject != null)
			{
				Subject.Text = currentPost.Subject;
			}


			if (Comment != null)
				Comment.Text = currentPost.Body;

			if (Notes != null)
				Notes.Text = currentPost.GetExtendedAttribute("Notes");

			if (Approved != null)
			{
				Approved.Checked = currentPost.IsApproved;
			}

			if (OriginalContent != null)
			{
				// An empty OriginalContent attribute falls back to the current body.
				string tmp = currentPost.GetExtendedAttribute("OriginalContent");
				if (tmp == string.Empty)
				{
					tmp = currentPost.Body;
					csContext.Post = currentPost;
				}
				OriginalContent.Text = tmp;
			}

			csContext.Post = currentPost;
		}


		protected void SaveAdditionalContent(GalleryPost post)
		{
			// Copies any key/value pairs other controls placed in the request items under
			// "ExtendedAttribsToSave", converting both to strings; it must run before
			// UpdatePicture to be stored.
			System.Collections.Hashtable ht = CSContext.Current.Context.Items["ExtendedAttribsToSave"] as System.Collections.Hashtable;
			if (ht != null && ht != null)
				foreach (object key in ht.Keys)
					post.SetExtendedAttribute(System.Convert.ToString(key), System.Convert.ToString(ht[key]));
		}

		private void SaveContent()
		{
			CSContext csContext = CSContext.Current;

			// Reloads by the PostID that Page_Load set earlier in this same request.
			currentPost = GalleryPosts.GetPicture(csContext.PostID);

			// The stored subject and name are HTML-decoded before the fields are applied.
			currentPost.Subject = Globals.HtmlDecode(currentPost.Subject);
			if (currentPost.HasSubmittedUserName)
			{
				currentPost.SubmittedUserName = Globals.HtmlDecode(currentPost.SubmittedUserName);
			}

			if (Comment != null)
				currentPost.Body = Comment.Text;

			if (Subject != null)
			{
				currentPost.Subject = Subject.Text;
			}

			if (Notes != null)
				currentPost.SetExtendedAttribute("Notes", Notes.Text);

			if (OriginalContent != null)
				currentPost.SetExtendedAttribute("OriginalContent", OriginalContent.Text);

			currentPost.PostType = PostContentType.HTML;

			// Stores the login name, while the form shows the display name.
			currentPost.SetExtendedAttribute("ModeratedBy", csContext.User.Username);

			SaveAdditionalContent(currentPost);

			GalleryPosts.UpdatePicture(currentPost);
		}

		private void Save_Click(object sender, System.EventArgs e)
		{
			if (!Page.IsValid) return;

			SaveContent();

			// The modal closes only after a valid save, since the check above returns first.
			CommunityServer.Controls.Modal.ClosePage(Page);
		}
	}

}
