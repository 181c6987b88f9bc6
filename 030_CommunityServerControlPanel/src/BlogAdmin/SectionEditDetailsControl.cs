/*
 * Creates a weblog or edits an existing one: its name, application key, group, owners, yes/no
 * flags and default language. A section ID of zero or less means a new blog. On the first request
 * Page_Load binds the group drop-down before the settings, because BindSettingsData selects items
 * in that list. The hosting page calls Save, which checks blog-admin rights and dispatches to
 * Create or Update. Both treat the group value 0 as a request to make a group from NewGroupName,
 * and both return without saving when the key or group cannot be resolved.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Text;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Controls;
using CommunityServer.Blogs.Controls;
using CommunityServer.Blogs.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using FormLabel = CommunityServer.ControlPanel.Controls.FormLabel;
using ResourceControl = CommunityServer.ControlPanel.Controls.ResourceControl;

namespace CommunityServer.ControlPanel.BlogAdmin
{
	public class SectionEditDetailsControl : BaseBlogAdminControl
	{
        protected CommunityServer.Controls.Style ControlPanelStyle;

        protected YesNoRadioButtonList ynIsActive;
        protected YesNoRadioButtonList ynEnableAggBugs;
        protected YesNoRadioButtonList ynIsSearchable;
        protected YesNoRadioButtonList ynIsCommunityAggregated;

        protected TextBox AppKey;
        protected UserLookUpTextBox Owners;
        protected HelpIcon HelpIcon1;
        protected FormLabel Formlabel6;
        protected HelpIcon Helpicon2;
        protected FormLabel Formlabel1;
        protected HelpIcon Helpicon3;
        protected FormLabel Formlabel16;
        protected HelpIcon Helpicon4;
        protected FormLabel Formlabel17;
        protected System.Web.UI.WebControls.CustomValidator AppKeyValidator;
        protected HelpIcon Helpicon5;
        protected FormLabel Formlabel18;
        protected HelpIcon Helpicon6;
        protected FormLabel Formlabel2;
        protected DropDownList AdminGroupList;
        protected RequiredFieldValidator AdminGroupValidator;
        protected HelpIcon Helpicon7;
        protected FormLabel Formlabel3;
        protected HelpIcon Helpicon8;
        protected FormLabel Formlabel4;
        protected TextBox SectionName;
        protected RequiredFieldValidator SectionNameValidator;
        protected ResourceControl Resourcecontrol38;
        protected FilterLanguageDropDownList DefaultLanguage;
        protected Literal AppKeyUrlPrefix;
        protected Literal AppKeyUrlSuffix;

        protected System.Web.UI.HtmlControls.HtmlTableRow IsActive;
        protected System.Web.UI.HtmlControls.HtmlTableRow EnableAggBugs;
        protected System.Web.UI.HtmlControls.HtmlTableRow IsSearchable;
        protected System.Web.UI.HtmlControls.HtmlTableRow IsCommunityAggregated;
        protected System.Web.UI.HtmlControls.HtmlTableRow SectionLocalizationArea;
        protected TextBox NewGroupName;
        protected HtmlTableRow newGroupRow;
        protected HtmlTableRow groupSelectRow;

        /// <summary>
        /// Captured when the control is constructed and reused by Page_Load and Create.
        /// </summary>
        CSContext csContext = CSContext.Current;
        /// <summary>
        /// Starts at -1, which IsNew treats as a new blog. Page_Load replaces it with the
        /// query-string SectionID on each request, so any value set through SectionID before load
        /// is overwritten.
        /// </summary>
        private int sectionID = -1;
        private int groupID = -1;

        public int SectionID { get { return sectionID; } set { sectionID = value; } }
        public int GroupID { get { return groupID; } set { groupID = value; } }

        protected StatusMessage Status;

        private bool IsNew
        {
            get
            {
                return sectionID <= 0;
            }
        }

        /// <summary>
        /// Fetches the group list again on every access and is true when at least one group exists.
        /// </summary>
        private bool HasGroups
        {
            get 
            {
                List<Group> groups = WeblogGroups.GetWeblogGroups(true, true, true);
                return groups.Count > 0;
            }
        }

        private bool HasGroupID
        {
            get { return GroupID > 0; }
        }

        override protected void OnInit(EventArgs e)
        {
            this.Load += new System.EventHandler(Page_Load);
            base.OnInit(e);
        }
		#region Control Events

		private void Page_Load(object sender, System.EventArgs e)
		{
            // With no groups, the selector row stays in the page but is made invisible and
            // absolutely positioned so it takes no space. The drop-down is still bound with only
            // its value-0 item, so saving takes the new-group path through CreateNewGroup.
            if (!IsPostBack && !HasGroups)
            {
                this.newGroupRow.Style.Clear();
                this.groupSelectRow.Style.Clear();
                this.groupSelectRow.Style.Add("visibility", "hidden");
                this.groupSelectRow.Style.Add("position", "absolute");

            }
            sectionID = csContext.GetIntFromQueryString("SectionID", -1);
            
            string str = Globals.GetSiteUrls().UrlData.FormatUrl("weblogapplication", new object[] { "???" });
            if (str.ToLower().EndsWith("/default.aspx"))
            {
                str = str.Substring(0, str.Length - 13);
            }
            // When the placeholder is not found, both literals keep whatever text they already
            // had.
            int pos = str.IndexOf("???");
            if (pos > -1)
            {
                AppKeyUrlPrefix.Text = str.Substring(0, pos);
                AppKeyUrlSuffix.Text = str.Substring(pos + 3);
            }

            // Lists and values are bound only on the first request, so posted edits are not
            // overwritten on postback.
            if (!this.Page.IsPostBack)
            {
                if (IsNew)
                    HideAdvancedOptions();
                BindGroupList();
                BindSettingsData();
            }
		}



        /// <summary>
        /// Item 0 is the localized "new group" entry with value "0", followed by the groups sorted
        /// by name. When the first real group makes the count 2, the selection moves to it. With
        /// any groups present, the default is therefore the alphabetically first group, and later
        /// items do not change that.
        /// </summary>
        private void BindGroupList()
        {
            AdminGroupList.Items.Clear();
            AdminGroupList.Items.Add(new ListItem(ResourceManager.GetString("CP_BlogAdmin_Blog_NewGroup", "ControlPanelResources.xml"), "0"));

            List<Group> groups = WeblogGroups.GetWeblogGroups(true, true, true);
            groups.Sort(new GroupSorter(GroupSortBy.GroupName, SortOrder.Ascending));
            foreach (Group g in groups)
            {
                AdminGroupList.Items.Add(new ListItem(g.Name, g.GroupID.ToString()));
                if (AdminGroupList.Items.Count == 2)
                {
                    AdminGroupList.Items[0].Selected = false;
                    AdminGroupList.Items[1].Selected = true;
                }
            }
        }

		#endregion

        #region Public Methods

        /// <summary>
        /// Rejects users who are not blog administrators with an UnknownUser exception before any
        /// data is written.
        /// </summary>
        public void Save()
        {
            if (!CSContext.Current.User.IsBlogAdministrator)
                throw new CSException(CSExceptionType.UnknownUser);

            if (IsNew)
                Create();
            else
                Update();
        }	    
        #endregion

        #region Private Methods

        /// <summary>
        /// Hides rows only; the yes/no controls keep the defaults bound from a new Weblog, and
        /// Create still reads them.
        /// </summary>
        private void HideAdvancedOptions()
        {
            if (IsActive != null) IsActive.Visible = false;
            if (EnableAggBugs != null) EnableAggBugs.Visible = false;
            if (IsSearchable != null) IsSearchable.Visible = false;
            if (IsCommunityAggregated != null) IsCommunityAggregated.Visible = false;
            if (SectionLocalizationArea != null) SectionLocalizationArea.Visible = false;
        }

        /// <summary>
        /// For a new blog, a fresh Weblog supplies the default values. The group choice comes from
        /// GroupID when it is positive, otherwise from the configured default group if that group
        /// is listed, and otherwise stays as BindGroupList left it. The current selection is
        /// cleared first because a DropDownList cannot render with two selected items.
        /// </summary>
        private void BindSettingsData()
        {
            Weblog blog;
            if (IsNew)
            {
                blog = new Weblog();
                if (HasGroupID)
                {
                    AdminGroupList.SelectedItem.Selected = false;
                    // GroupID must match a listed group, since FindByValue's result is used
                    // without a null check.
                    AdminGroupList.Items.FindByValue(GroupID.ToString()).Selected = true;
                }
                else
                {
                    ListItem blogItem = AdminGroupList.Items.FindByValue(WeblogConfiguration.Instance().DefaultGroupID.ToString());
                    if (blogItem != null)
                    {
                        AdminGroupList.SelectedItem.Selected = false;
                        blogItem.Selected = true;
                    }
                }
            }
            else
            {
                blog = Weblogs.GetWeblog(sectionID, false, false);
                AdminGroupList.SelectedItem.Selected = false;
                AdminGroupList.Items.FindByValue(blog.GroupID.ToString()).Selected = true;
            }

            ynIsActive.SelectedValue = blog.IsActive;
            ynEnableAggBugs.SelectedValue = blog.EnableAggBugs;
            ynIsSearchable.SelectedValue = blog.IsSearchable;
            ynIsCommunityAggregated.SelectedValue = blog.IsCommunityAggregated;
            AppKey.Text = blog.ApplicationKey;
            // The stored name is HTML-decoded for the text box. Create and Update write the text
            // box content back as entered.
            SectionName.Text = Globals.HtmlDecode(blog.Name);
            Owners.SelectedUsers = blog.GetUsers(SectionMembershipType.Moderator);
            DefaultLanguage.SelectedValue = blog.DefaultLanguage;
        }

		/// <summary>
		/// Reloads the blog and applies the form. The key is reprocessed only when it differs from
		/// the stored key after lower-casing. A normalized key already used by another section
		/// marks AppKeyValidator invalid and returns before anything is saved. An empty normalized
		/// key leaves the old key in place.
		/// </summary>
		private void Update()
		{
            Weblog blog = Weblogs.GetWeblog(sectionID, false, false);

            if (blog.ApplicationKey != AppKey.Text.ToLower())
            {
                string key;
                Globals.ValidateApplicationKey(AppKey.Text, out key);
                if (blog.ApplicationKey != key && !Globals.IsNullorEmpty(key))
                {
                    if (Weblogs.Exists(key, SectionID))
                    {
                        AppKeyValidator.IsValid = false;
                        return;
                    }
                    else
                    {
                        // Both paths are the configured weblogs location plus a key. The directory
                        // is moved before the new key is assigned, while blog.ApplicationKey still
                        // holds the old one.
                        string directory = Globals.GetSiteUrls().Locations["weblogs"] + blog.ApplicationKey;
                        string newDirectory = Globals.GetSiteUrls().Locations["weblogs"] + key;


                        if (WeblogConfiguration.Instance().CreateBlogDirectories)
                        {
                            WebDirectory.Move(directory, newDirectory);
                        } 
                        blog.ApplicationKey = key;
                    }
                }
            }

            blog.GroupID = int.Parse(AdminGroupList.SelectedValue);

            // Value 0 is the "new group" item. CreateNewGroup returns -1 for a blank name or an
            // invalid page, which makes the next check return without calling Weblogs.Update.
            if (blog.GroupID == 0)
            {
                blog.GroupID = CreateNewGroup();
            }

            if (blog.GroupID < 1)
            {
                return;
            }

            blog.IsActive = ynIsActive.SelectedValue;
            blog.SetOwners(Owners.SelectedUsers);
            blog.Name = SectionName.Text;
            blog.IsSearchable = ynIsSearchable.SelectedValue;
            blog.EnableAggBugs = ynEnableAggBugs.SelectedValue;
            blog.IsCommunityAggregated = ynIsCommunityAggregated.SelectedValue;
            blog.DefaultLanguage = this.DefaultLanguage.SelectedValue;
            
            Weblogs.Update(blog);
        }

        /// <summary>
        /// Returns -1 for a blank name. An existing group with the same name, compared
        /// case-insensitively, is reused instead of being added again; for example, "News" returns
        /// the ID of an existing "news". Page validity is checked only before a group would be
        /// added.
        /// </summary>
        private int CreateNewGroup()
        {
            if (string.IsNullOrEmpty(NewGroupName.Text.Trim()))
            {
                return -1;
            }
            else
            {
                Group newGroup = new Group(NewGroupName.Text.Trim());
                newGroup.ApplicationType = ApplicationType.Weblog;
                List<Group> groups = WeblogGroups.GetWeblogGroups(true, true, false);
                foreach (Group g in groups)
                {
                    if (g.Name.ToLower() == newGroup.Name.ToLower())
                    {
                        return g.GroupID;
                    }
                }

                if (!this.Page.IsValid)
                {
                    return -1;
                }
                return Groups.AddGroup(newGroup);
            }
        }

		/// <summary>
		/// Save
		/// </summary>
		private void Create()
		{
            // Repeats the rights check from Save, so Create refuses non-administrators even when
            // reached directly.
            if (!csContext.User.IsBlogAdministrator)
                throw new CSException(CSExceptionType.UnknownUser);

            // An empty key falls back to the section name. The result is then normalized, and it
            // is rejected when normalization leaves it empty or a blog already uses it.
            if (Globals.IsNullorEmpty(AppKey.Text))
                AppKey.Text = SectionName.Text;

            string key;
            Globals.ValidateApplicationKey(AppKey.Text, out key);
            
			if (Globals.IsNullorEmpty(key) || Weblogs.Exists(key))
			{
                AppKeyValidator.IsValid = false;
				return;
			}

			Weblog blog = new Weblog();

            blog.ApplicationKey = key;


            blog.GroupID = int.Parse(AdminGroupList.SelectedValue);

            if (blog.GroupID == 0)
            {
                blog.GroupID = CreateNewGroup();
            }

            if (blog.GroupID < 1)
            {
                return;
            }

            blog.Name = SectionName.Text;
			blog.IsActive = ynIsActive.SelectedValue;
            // Ties the new blog to the current site's settings.
            blog.SettingsID = csContext.SiteSettings.SettingsID;
            blog.ApplicationType = ApplicationType.Weblog;
			blog.SetOwners(Owners.SelectedUsers);

            blog.IsSearchable = ynIsSearchable.SelectedValue;
            blog.EnableAggBugs = ynEnableAggBugs.SelectedValue;
            blog.IsCommunityAggregated = ynIsCommunityAggregated.SelectedValue;
            blog.DefaultLanguage = this.DefaultLanguage.SelectedValue;

			// Add the section
            blog.SectionID = Weblogs.Add(blog);
            // Storing the new ID makes IsNew false afterwards and lets the host read the created
            // blog's SectionID after Save. The blog directory is created only after the add has
            // produced that ID.
            this.SectionID = blog.SectionID;
            if (WeblogConfiguration.Instance().CreateBlogDirectories)
            {
                Weblogs.CreateBlogDirectory(blog);
            }

		}
		#endregion
	}
}
