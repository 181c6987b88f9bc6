/*
 * Lets an editor in a modal window rename an existing blog post category or create a new one for
 * the current weblog. GetCategory picks the target from the CategoryID query value and is called
 * twice per edit: on the first GET to prefill the name box, and again on the save click to get a
 * fresh object to write back. After a valid save the code calls Modal.ClosePage with "true".
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Blogs;
using CommunityServer.Blogs.Components;

namespace CommunityServer.ControlPanel.Blogs
{
    public class CategoryForm : CommunityServer.ControlPanel.UI.BaseBlogPage
    {
        #region Protected Controls

		protected CommunityServer.Controls.Style ControlPanelStyle;
        protected CommunityServer.ControlPanel.Controls.FormLabel tt;
        protected System.Web.UI.WebControls.TextBox CategoryName;
		protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel1;
		protected System.Web.UI.WebControls.TextBox CategoryDesc;
		protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel2;
		protected System.Web.UI.WebControls.CheckBox CategoryEnabled;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected CommunityServer.Controls.IButton Button1;
        #endregion

        #region Page_Load

        /// <summary>
        /// Runs on every request, but the name box is filled only on the first GET, so the text
        /// typed before a postback is not replaced by the stored name.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                PostCategory category = GetCategory();

				// The stored name is HTML-decoded for display; the save handler writes the raw box
				// text back without encoding it again.
				CategoryName.Text = Server.HtmlDecode(category.Name);
            }

			// Page Title
			Head.AddTitle(ResourceManager.GetString("CP_Blog_CategoryForm_Title"),Context);
        }

		/// <summary>
		/// Gets the category that we are editing
		/// </summary>
		protected PostCategory GetCategory()
		{
			// An absent CategoryID or the value "-1" both mean "new": the method returns an
			// unsaved category tied to the current weblog section. Any other value goes through
			// int.Parse, so non-numeric text throws, and an id with no matching category throws
			// "Category could not be found".
			PostCategory category = null;

			if(Request.QueryString["CategoryID"] != null && Request.QueryString["CategoryID"] != "-1") 
			{
				category = PostCategories.GetCategory(int.Parse(Request.QueryString["CategoryID"]),CurrentWeblog.SectionID,true,true);
				
				if(category == null)
                    throw new Exception("Category could not be found");
			}
			else 
			{
				category = new PostCategory();
				category.SectionID = CurrentWeblog.SectionID;
			}

			return category;
		}
        #endregion

        #region InitializeComponent, OnInit

        /// <summary>
        /// The handlers are wired before base.OnInit so that Page_Load is attached before the Load
        /// event fires.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {	
            this.Button1.Click += new System.EventHandler(this.Button1_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        #region Button Clicks

		/// <summary>
		/// Writes only when validation passes. The object is fetched again rather than kept from
		/// the first load, and IsEnabled is set to true on every save.
		/// </summary>
		private void Button1_Click(object sender, System.EventArgs e)
		{
            if (Page.IsValid)
            {
				PostCategory category = GetCategory();

				category.Name = CategoryName.Text;
				category.IsEnabled = true;

				// A new category still has a CategoryID of 0 or less, so this test picks between
				// an update and a create; for example, CategoryID=5 updates and "-1" creates.
				if(category.CategoryID > 0) 
				{
					PostCategories.UpdateCategory(category);
				}
				else 
				{
					PostCategories.CreateCategory(category);
				}

                // close modal
                CommunityServer.Controls.Modal.ClosePage(Page, "true");
            }
		}
        #endregion


    }
}
