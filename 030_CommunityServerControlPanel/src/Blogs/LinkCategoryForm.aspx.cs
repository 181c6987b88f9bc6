/*
 * Dialog form for creating or editing a blog link category. GetCategory picks the mode from the
 * CategoryID query value. It is called when the form is first filled and again on save, so each
 * save reloads the category before copying the name, description and enabled flag from the inputs.
 * Saving closes the modal page with a JavaScript array literal giving whether the category is new,
 * its name and its ID.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Components;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.Blogs
{
    public class LinkCategoryForm : BaseBlogPage
    {
        protected CommunityServer.Controls.Style ControlPanelStyle;
        protected CommunityServer.ControlPanel.Controls.FormLabel tt;
        protected System.Web.UI.WebControls.TextBox CategoryName;
        protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel1;
        protected System.Web.UI.WebControls.TextBox CategoryDesc;
        protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel2;
        protected System.Web.UI.WebControls.CheckBox CategoryEnabled;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected CommunityServer.Controls.IButton Button1;

        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                LinkCategory c = GetCategory();
                CategoryName.Text = c.Name;
                CategoryDesc.Text = c.Description;
                CategoryEnabled.Checked = c.IsEnabled;
            }
            Head.AddTitle(ResourceManager.GetString("CP_Blog_Links_CategoryTitle"), this.Context);
        }

        protected LinkCategory GetCategory()
        {
            LinkCategory c = null;
            // A missing CategoryID, or the value -1, means create mode. Any other value is parsed
            // and looked up within the current weblog's section, and a category not found there
            // raises an exception.
            if (Request.QueryString["CategoryID"] != null && Request.QueryString["CategoryID"] != "-1")
            {
                c = LinkCategories.GetCategory(int.Parse(Request.QueryString["CategoryID"]), CurrentWeblog.SectionID, true);
                if (c == null) throw new Exception("Category could not be found");
            }
            else
            {
                // New categories belong to the current weblog and start enabled, which is why the
                // checkbox is ticked when the form first opens in create mode.
                c = new LinkCategory();
                c.SectionID = CurrentWeblog.SectionID;
                c.IsEnabled = true;
            }
            return c;
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Button1.Click += new EventHandler(this.Button1_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void Button1_Click(object sender, System.EventArgs e)
        {
            if (Page.IsValid)
            {
                LinkCategory c = GetCategory();
                c.Name = CategoryName.Text;
                c.Description = CategoryDesc.Text;
                c.IsEnabled = CategoryEnabled.Checked;
                // For existing category 7 named My "Links" this yields new Array(false,"My
                // @@@Links@@@",7). Double quotes become @@@ so a quote in the name does not end
                // the JavaScript string.
                string script = "new Array({0},\"{1}\",{2})";
                string ret;
                if (c.LinkCategoryID > 0)
                {
                    ret = string.Format(script, "false", c.Name.Replace("\"", "@@@"), c.LinkCategoryID);
                    LinkCategories.UpdateCategory(c);
                    Modal.ClosePage(Page, ret);
                }
                else
                {
                    // The ID is known only after CreateCategory returns it, so the result string
                    // for a new category is built afterwards.
                    c.LinkCategoryID = LinkCategories.CreateCategory(c);
                    string ret_new = string.Format(script, "true", c.Name.Replace("\"", "@@@"), c.LinkCategoryID);
                    Modal.ClosePage(Page, ret_new);
                }
            }
        }
    }
}
