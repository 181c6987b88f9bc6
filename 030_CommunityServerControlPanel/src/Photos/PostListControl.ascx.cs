/*
 * Lists the current gallery's pictures in a grid and lets the user filter by category, delete a
 * row, or upload a picture straight from a file input. The first request fills the category list,
 * selects the category given by the cid query value, picks the grid mode and binds the grid.
 * Postbacks and callbacks only reset the grid mode and, if a file was posted, add it as a new
 * picture. Uploading and changing the category both end in a redirect to the list URL with the
 * category as cid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ComponentArt.Web.UI;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.Photos
{
	public class PostListControl : BaseGalleryGridControl
	{
		protected ResourceControl Resourcecontrol1;
		protected ParentCategoryDropDown CategoryList;
		protected System.Web.UI.WebControls.LinkButton New;
		protected ResourceControl FeedbackFilterLabel;
		protected System.Web.UI.HtmlControls.HtmlInputFile PictureData;
		
		/// <summary>
		/// Read when the control is constructed. -1, the default when cid is absent, means no
		/// category filter.
		/// </summary>
		protected int categoryID = CSContext.Current.GetIntFromQueryString("cid", -1);

		private bool HasCategoryIDFilter{get{return categoryID != -1;}}

		protected ComponentArt.Web.UI.Grid Grid1;
		protected CommunityServer.ControlPanel.Controls.StatusMessage Status;
		protected System.Web.UI.WebControls.RegularExpressionValidator AttachmentDataValidator;

		private void Page_Load(object sender, System.EventArgs e)
		{

			CurrentGridRowSize = 2;

			AttachmentDataValidator.Text = ResourceManager.GetString("CP_Photos_Attachment_UploadAttachment_InvlalidFileType") + "&nbsp;";

			AttachmentSettings settings = CommunityServer.Galleries.Components.GalleryConfiguration.Instance().AttachmentSettings;

			// The upload validator checks the chosen file against the gallery's attachment
			// pattern.
			AttachmentDataValidator.ValidationExpression = settings.ValidationPattern;

			System.Web.UI.PostBackOptions options = new System.Web.UI.PostBackOptions(this.PictureData);
			// Choosing a file triggers a postback at once, which is how the upload reaches the
			// else branch below without a separate button.
			PictureData.Attributes.Add("onchange", this.Page.ClientScript.GetPostBackEventReference(options));

			// Grid callbacks also skip the first-time setup, even though they are not postbacks.
			if(!this.Page.IsPostBack && !this.GalleryPage.IsCallBack)
			{	
				BindFilters();
				ConfigurePage();
				buildGrid();
				Grid.DataBind();
			}
			else
			{
				SetGridMode();

				if(PictureData != null && (PictureData.PostedFile != null) && (PictureData.PostedFile.ContentLength > 0))
				{
					QuickAddPicture();
				}
			}
			
		}

		private void SetGridMode()
		{
			if(HasCategoryIDFilter)
			{
				// With a category filter the grid runs in callback mode; without one it pages on
				// the server.
				GridMode = GridRunningMode.Callback;
			}
			else
			{
				GridMode = GridRunningMode.Server;
			}
		}

		private void DeletePicture(int postID)
		{
			// IDs of 0 or below are ignored, including the 0 that Grid_DeleteCommand uses for an
			// unreadable PostID. A post that cannot be found is also ignored.
			if(postID > 0)
			{
				GalleryPost gp = GalleryPosts.GetPicture(postID);
				if(gp != null)
				{
					GalleryPosts.DeletePicture(gp);
				}
			}
		}

		private void QuickAddPicture()
		{
			// Validate is called so IsValid reflects the validators, including the file type
			// check, before anything is stored.
			this.Page.Validate();

			if(!this.Page.IsValid)
			{
				return;
			}

			// Builds a new top-level picture: PostID -1 and ParentID 0, empty text fields and no
			// formatted body.
			GalleryPost gp = new GalleryPost();
			gp.Username = CSContext.Current.User.Username;
			gp.SectionID = CurrentGallery.SectionID;
			gp.ParentID = 0;
			gp.GalleryPostType = GalleryPostType.Picture;
			gp.PostID = -1;
			gp.Subject = "";
			gp.Excerpt = "";
			gp.Body = "";
			gp.PostType = PostContentType.PlainText;
			gp.FormattedBody = null;

			ArrayList categories = new ArrayList();

			// The "all" item has the value -1, so choosing it adds no category. A selected value
			// of 7 adds that item's display text, not the number.
			int selectedCategoryID = Globals.SafeInt(CategoryList.SelectedValue, -1);
			if(selectedCategoryID > -1)
			{
				categories.Add(CategoryList.SelectedItem.Text);
			}
			
			gp.Categories = (string[]) categories.ToArray(typeof(string));
			gp.PostDate = DateTime.Now;
			gp.UserTime = UserTime.ConvertToUserTime(gp.PostDate);

            // Nothing is created if either quota check fails, and ValidateQuota has then already
            // set the error status.
            if (ValidateQuota(PictureData.PostedFile.ContentLength))
            {
                GalleryPosts.CreatePicture(CurrentGallery.SectionID, gp, new PostAttachment(PictureData.PostedFile));
                ImageHandling.ScalePicture(gp, CurrentGallery.GetThumbnailSettings());
                // A successful upload reloads the list filtered by the category used for the
                // upload, e.g. cid=7, or cid=-1 for none.
                string newUrl = Globals.AppendQuerystring(GalleryUrls.Instance().ControlPanel_Photos_PostList, "cid=" + selectedCategoryID.ToString());
                Response.Redirect(newUrl);
            }
		}


		/// <summary>
		/// Reloads the gallery by SectionID and checks the image count quota before the disk quota,
		/// which is given the upload's byte size. The first check that fails sets the status and
		/// returns false.
		/// </summary>
		protected virtual bool ValidateQuota(long fileSize)
		{
			Gallery gallery = CommunityServer.Galleries.Galleries.GetGallery(CurrentGallery.SectionID, true, false);

			if(!GalleryPosts.ValidateImageQuota(gallery))
			{
				SetStatus(ResourceManager.GetString("CP_Photos_PostEdit_ImageQuota_Exceeded"), true);
				return false;
			}

			if(!GalleryPosts.ValidateDiskQuota(gallery, fileSize))
			{
				SetStatus(ResourceManager.GetString("CP_Photos_PostEdit_DiskQuota_Exceeded"), true);
				return false;
			}

			return true;
		}

		
		protected virtual void SetStatus(string Message, bool IsError)
		{
			if(Status != null)
			{
				Status.Success = !IsError;
				Status.Text = Message;
				Status.Visible = true;
			}
		}

		
		private void BindFilters()
		{
			List<PostCategory> categories = PostCategories.GetCategories(this.CurrentGallery.SectionID,false,true,-1);
			
			foreach (PostCategory pc in categories)
			{
				CategoryList.Items.Add(new System.Web.UI.WebControls.ListItem(pc.Name, pc.CategoryID.ToString( )));
			}
			// The "all" entry is inserted at index 0 after the categories are added. Its value of
			// -1 matches the no-filter value of categoryID.
			CategoryList.Items.Insert(0, new System.Web.UI.WebControls.ListItem(ControlPanel.Components.ResourceManager.GetString("CP_Photos_CategoryFilterAll"), "-1"));
		}

		private void ConfigurePage()
		{
			//Configure filter if environment is correct.
			System.Web.UI.WebControls.ListItem item = CategoryList.Items.FindByValue(categoryID.ToString());
			// If cid names no listed category, the list's default first item stays selected.
			if(item != null)
			{
				item.Selected = true;
			}

			SetGridMode();
		}


		protected override void buildGrid()
		{
			GalleryThreadQuery q = new GalleryThreadQuery();
			q.SectionID				= this.CurrentGallery.SectionID;
			// Only users who are neither gallery administrators nor site administrators are
			// limited to active sections.
			q.RequireSectionIsActive = !CSContext.Current.User.IsGalleryAdministrator && !CSContext.Current.User.IsAdministrator;

			if(this.HasCategoryIDFilter)
			{
				q.CategoryID = this.categoryID;
			}

			q.ApplicationPostType = GalleryPostType.Picture;

			
			// Server mode fetches one page of DefaultPageSize rows at the grid's current page
			// index and uses manual paging. Callback mode fetches every row, with int.MaxValue as
			// the page size, and the grid pages them itself.
			if(this.GridMode == GridRunningMode.Server)
			{
				q.PageSize = this.DefaultPageSize;
				q.PageIndex = this.Grid.CurrentPageIndex;
				
				Grid.ManualPaging = true;
			}
			else
			{
				q.PageSize = int.MaxValue;
				Grid.ManualPaging = false;
			}
			

			q.SortBy = GalleryThreadSortBy.LastUpdate;
			q.SortOrder = SortOrder.Descending;

			ThreadSet pics = GalleryPosts.GetPictures(q, false);

			Grid.DataSource = pics.Threads;
			// TotalRecords is kept so the grid can page over every record while holding only one
			// page in server mode.
			RecordCount = pics.TotalRecords;

			base.buildGrid();
			
		}

		protected override void ConfigureGrid()
		{
			AddGridCheckMarkTemplate("IsApproved");

			// The ## segments stay in the URL for the grid to fill in per row with that row's
			// SectionID and PostID.
			string editUrl = Globals.AppendQuerystring(GalleryUrls.Instance().ControlPanel_Photos_NewPost(), "sectionid=##  DataItem.GetMember(\"SectionID\").Text ##&PostID=## DataItem.GetMember(\"PostID\").Text ##", true);
			AddGridHrefTemplate(editUrl, "Subject");

			string commentsUrl = Globals.AppendQuerystring(GalleryUrls.Instance().ControlPanel_Photos_CommentList, "pid=## DataItem.GetMember(\"PostID\").Text ##", true);
			AddGridHrefTemplate(commentsUrl, "Replies");
			
			AddGridPagerTemplate("Subject", "Username", "PostDate", "IsApproved", "ThumbnailURL");


			string referralsUrl = "referrals.aspx?sectionid=## DataItem.GetMember('SectionID').Text ##&pid=## DataItem.GetMember('PostID').Text ##";
			AddGridHrefTemplate(referralsUrl, "Views");
		}


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			base.OnInit(e);
			// Here base.OnInit runs first, and only then are the Load handler and the grid and
			// category events attached.
			InitializeComponent();
			Grid.DeleteCommand += new ComponentArt.Web.UI.Grid.GridItemEventHandler(Grid_DeleteCommand);
			this.CategoryList.SelectedIndexChanged += new System.EventHandler(CategoryList_SelectedIndexChanged);
		}


		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(Page_Load);
		}
		#endregion


		private void Grid_DeleteCommand(object sender, ComponentArt.Web.UI.GridItemEventArgs e)
		{
			DeletePicture(Globals.SafeInt(e.Item["PostID"].ToString(), 0));
		}

		private void CategoryList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// An unparsable selection becomes -1, so the redirect then shows all categories.
			int selectedCategoryID = Globals.SafeInt(CategoryList.SelectedValue, -1);
			string newUrl = Globals.AppendQuerystring(GalleryUrls.Instance().ControlPanel_Photos_PostList, "cid=" + selectedCategoryID.ToString());
			Response.Redirect(newUrl);
		}
	}
}
