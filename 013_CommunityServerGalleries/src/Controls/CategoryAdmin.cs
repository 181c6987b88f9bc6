/*
 * An admin form for creating or editing one gallery category. On init it copies the application
 * key and category ID from the current request context into ViewState and checks the user's Create
 * permission on the gallery. On first load, DataBind fills the form from the stored category, or
 * with blank defaults when the ID is zero. On postback, Save creates or updates depending on that
 * ID, then redirects to the category list if validation passed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebControls = System.Web.UI.WebControls;
using CommunityServer.Controls;

namespace CommunityServer.Galleries.Controls
{
	public partial class CategoryAdmin : CommunityServer.Galleries.Controls.GalleryAdminTemplatedWebControl
	{

		/// <summary>
		/// Filled by ID lookup in AttachChildControls; each is null if the template lacks a control
		/// with that ID and type.
		/// </summary>
		private WebControls.TextBox Name;
		private WebControls.TextBox Description;
		private WebControls.RadioButtonList IsEnabled;
		private ParentCategoryDropDown ParentID;
		private WebControls.Literal ErrorLabel;
		private WebControls.Button Save;
		private WebControls.Button Cancel;
		
		[DefaultValue("")]
		public virtual String ApplicationKey
		{
			get
			{
			    object o = this.ViewState["ApplicationKey"];
                // Kept in ViewState so it survives postbacks; reads as an empty string when unset.
                return (o != null) ? (string)o : string.Empty;				
			}
			set
			{
				ViewState["ApplicationKey"] = value;
			}
		}
		
		[DefaultValue(0)]
		public virtual int CategoryID
		{
			get
			{
			    object o = this.ViewState["CategoryID"];
			    // Zero means a new category and selects the create branch in both DataBind and
			    // Save_Click.
			    return (o != null) ? (int)o : 0;
			}
			set
			{
				ViewState["CategoryID"] = value;
			}
		}

		#region OnInit
		protected override void AttachChildControls()
		{
			Name = FindControl("Name") as WebControls.TextBox;
			Description = FindControl("Description") as WebControls.TextBox;
			IsEnabled = FindControl("IsEnabled") as WebControls.RadioButtonList;
			ParentID = FindControl("ParentID") as ParentCategoryDropDown;
			ErrorLabel = FindControl("ErrorLabel") as WebControls.Literal;
			Save = FindControl("Save") as WebControls.Button;
			Cancel = FindControl("Cancel") as WebControls.Button;
			// Handlers are attached only after the lookups, so a missing Save or Cancel control
			// throws here.
			this.InitializeChildControls();
		}

		private void InitializeChildControls()
		{
			Save.Click += new System.EventHandler(this.Save_Click);
			Cancel.Click += new System.EventHandler(this.Cancel_Click);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit (e);
			this.ApplicationKey = CSContext.Current.ApplicationKey;
			this.CategoryID = CSContext.Current.CategoryID;
			// Create permission is required for editing existing categories as well as for new
			// ones.
			Permissions.AccessCheck(Galleries.GetGallery(this.ApplicationKey),CategoryPermissions.Create,CSContext.Current.User);
		}//end:OnInit()
		#endregion

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			// Binding only on the first request keeps posted values from being overwritten before
			// Save_Click reads them.
			if (!Page.IsPostBack)
			{
				this.DataBind();
			}
		}

		public override void DataBind()
		{
			base.DataBind();
			if(CategoryID != 0)
			{
				PostCategory category = PostCategories.GetCategory(this.CategoryID, CategoryType.GalleryCategory, Galleries.GetGalleryID(this.ApplicationKey), true);
				Name.Text = Globals.HtmlDecode(category.Name);
				Description.Text = category.Description;
				// Matches the radio item whose value is the bool's string form, "True" or "False";
				// no matching item makes this throw.
				IsEnabled.Items.FindByValue(category.IsEnabled.ToString()).Selected = true;
				ParentID.SectionID = Galleries.GetGalleryID(this.ApplicationKey);
				ParentID.DataBind();
				// The dropdown must get its section and be bound first, so the parent category
				// exists among its items to be selected.
				ParentID.SelectedCategoryID = category.ParentID;
			}
			else
			{
				Name.Text = "";
				Description.Text = "";
				// New categories default to enabled.
				IsEnabled.Items.FindByValue("True").Selected = true;
				ParentID.SectionID = Galleries.GetGalleryID(this.ApplicationKey);
				ParentID.DataBind();
			}

			ErrorLabel.Visible = false;
			Name.ForeColor = Color.Black;
			Save.Text = CommunityServer.Components.ResourceManager.GetString("Save");
			Cancel.Text = CommunityServer.Components.ResourceManager.GetString("Cancel");
		}

		private void Save_Click(Object sender, System.EventArgs e)
		{
			if(CategoryID == 0)
			{
				this.CreateCategory();
			}
			else
			{
				this.UpdateCategory();
			}
	
			if(Page.IsValid && !Globals.RedirectSiteUrl())
			{
				CSContext.Current.Context.Response.Redirect(GalleryUrls.Instance().Admin_ManageCategories(this.ApplicationKey), true);
			}
		}

		private void CreateCategory()
		{
			PostCategory category = new PostCategory();
			this.CommonSettings(category);
			// The category is created only if the page is still valid after CommonSettings has
			// run.
			if(Page.IsValid == true)
			{
				PostCategories.CreateCategory(category);
			}
		}//end:CreateCategory()

		private void Cancel_Click(Object sender, System.EventArgs e)
		{
			if(!Globals.RedirectSiteUrl())
			{
				CSContext.Current.Context.Response.Redirect(GalleryUrls.Instance().Admin_ManageCategories(this.ApplicationKey), true);
			}
		}

	}
}
