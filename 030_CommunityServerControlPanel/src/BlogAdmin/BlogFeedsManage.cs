/*
 * Lists the feeds enabled for one blog section and deletes one on request. Every load reads the
 * section ID from the query string and points the add-feed link at FeedForm.aspx with UrlID -1. A
 * delete asked for with action=delete runs next. Bind then fills the repeater and the heading
 * message from the section's enabled feeds, so the list never shows a feed removed in the same
 * request.
 */
using System;
using System.Text;
using System.Collections;
using System.Data;
using System.Drawing.Imaging;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using ResourceControl = CommunityServer.ControlPanel.Controls.ResourceControl;

namespace CommunityServer.ControlPanel.BlogAdmin
{
    public class BlogFeedsManage : BaseBlogAdminPage
	{
        protected Literal ExistingMessage;
        protected ControlPanel.Controls.ControlPanelSelectedNavigation SelectedNavigation1;
        private CSContext context;

        protected ResourceControl SectionDescription;
        protected ModalLink NewFeed;
        protected Repeater mirrorFeeds;

        /// <summary>
        /// Kept in ViewState, with -1 when nothing has been stored. Page_Load sets it from the
        /// query string on every request before Bind or DeleteFeed read it.
        /// </summary>
        private int SectionID
        {
            get
            {
                object o = ViewState["SectionID"];
                if (o != null)
                {
                    return (int)o;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                ViewState["SectionID"] = value;
            }
        }	


		override protected void OnInit(EventArgs e)
		{
            Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
            context = CSContext.Current;
            SectionID = context.GetIntFromQueryString("SectionID", -1);
            // The section ID goes into the link exactly as read, so a request without SectionID
            // yields SectionID=-1 here too.
            NewFeed.Url = String.Format("FeedForm.aspx?SectionID={0}&UrlID={1}", SectionID, "-1");
            JavaScript.RegisterRefresh(this);
            // The delete runs before Bind so that the repeater is filled from the list after the
            // removal.
            if (this.context.QueryString.Get("action") == "delete")
            {
                DeleteFeed();
            }
            Bind();
        }
        private ArrayList GetAssignedFeeds()
        {
            ArrayList assignedFeeds = RollerBlogFeeds.GetEnabledFeedsBySectionID(SectionID);
            return assignedFeeds;
        }
        /// <summary>
        /// The blog's name fills {0} in whichever resource string is used. With no feeds the
        /// repeater is hidden instead of bound to an empty list.
        /// </summary>
        private void Bind()
        {
            ArrayList feedList = GetAssignedFeeds();
            if (feedList.Count > 0)
            {
                mirrorFeeds.DataSource = feedList;
                mirrorFeeds.DataBind();
                ExistingMessage.Text = String.Format(ControlPanel.Components.ResourceManager.GetString("CP_BlogAdmin_Feeds_Existing"), Weblogs.GetWeblog(SectionID).Name);
            }
            else
            {
                ExistingMessage.Text = String.Format(ControlPanel.Components.ResourceManager.GetString("CP_BlogAdmin_Feeds_NotExisting"), Weblogs.GetWeblog(SectionID).Name);
                mirrorFeeds.Visible = false;
            }
        }
        /// <summary>
        /// Only the section ID and the UrlID query value are set on the RollerBlogFeed passed to
        /// DeleteFeed. A missing or unparsable UrlID gives -1.
        /// </summary>
        private void DeleteFeed()
        {
            int feedID = context.GetIntFromQueryString("UrlID",-1);
            RollerBlogFeed rbf = new RollerBlogFeed();
            rbf.SectionId = SectionID;
            rbf.UrlId = feedID;
            RollerBlogFeeds.DeleteFeed(rbf);
        }

		private void InitializeComponent()
		{
		}
    }
}
