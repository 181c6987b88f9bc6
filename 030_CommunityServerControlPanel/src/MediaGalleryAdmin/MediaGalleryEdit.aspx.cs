/*
 * Control-panel code for media galleries. MediaGalleryGroups lists gallery groups in a repeater,
 * enables a row's delete button only for groups without child sections, and rebuilds the list
 * after a delete. MediaGalleryEditControlDetails edits one gallery. Its Page_Load reads SectionID
 * from the query string, builds the application-key URL preview and view-type list, and on the
 * first request fills the group list and the current settings. Save then calls Create when the ID
 * is zero or negative, or Update otherwise. Both paths return null after failing a validator or
 * failing to resolve a group, so callers must check the result.
 */
using System;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using CommunityServer.Components;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.ControlPanel.MediaGalleryAdmin
{
    using MediaGalleries = CommunityServer.MediaGalleries.Components.MediaGalleries;

	public class MediaGalleryGroups : BaseMediaGalleryAdminPage
    {
        #region Members
		protected System.Web.UI.WebControls.Repeater theGroups;
        private const string EditGroupUrl = "GroupForm.aspx?GroupID={0}";
        #endregion

		private void Page_Load(object sender, EventArgs e)
		{
            // Binding only on the first request lets the repeater rebuild from view state on
            // postback, so ItemCommand can fire for the clicked row.
            if (!Page.IsPostBack)
            {
                BuildGrid();
                theGroups.DataBind();
            }
        }

        private void BuildGrid()
        {
            // IsEdit is initialised to true and never reassigned here, so this third argument is
            // always true on this page.
            theGroups.DataSource = MediaGalleries.GetMediaGalleryGroups(false, true, IsEdit);
        }

		protected override void OnInit(EventArgs e)
		{
            this.theGroups.ItemDataBound += new RepeaterItemEventHandler(theGroups_ItemDataBound);
            this.theGroups.ItemCommand += new RepeaterCommandEventHandler(theGroups_ItemCommand);
            this.Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}

        private void theGroups_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType != ListItemType.AlternatingItem && e.Item.ItemType != ListItemType.Item)
                return;

            CommunityServer.Controls.ResourceButton deleteButton = e.Item.FindControl("DeleteButton") as CommunityServer.Controls.ResourceButton;
            Group currentGroup = e.Item.DataItem as Group;
            
            if (deleteButton == null)
                return;

            // A missing data item, or a group that still has child sections, leaves the button
            // disabled. Only a group with no child sections can be deleted here.
            if (currentGroup != null && MediaGalleries.HasChildSections(currentGroup.GroupID) == false)
                deleteButton.Enabled = true;
            else
                deleteButton.Enabled = false;
        }
         
        private void theGroups_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName != "Delete")
                return;
            
            // SafeInt falls back to 0 for non-numeric command arguments. When the lookup returns
            // null, nothing is deleted or rebound.
            Group theGroup = MediaGalleries.GetMediaGalleryGroup(CommunityServer.Components.Globals.SafeInt(e.CommandArgument.ToString(), 0), false, false);
            if (theGroup != null)
            {
                Groups.DeleteGroup(theGroup);
                // after deleting a group (which is a post-cs community section), we need to reload the cached list
                MediaGalleries.GetMediaGalleryGroups(true, true, true);
                BuildGrid();
                theGroups.DataBind();
            }  
        }

        private bool IsEdit = true;
	}

    public class MediaGalleryEditControlDetails : BaseMediaGalleryAdminControl
    {
        #region Moved to .ascx
        protected CommunityServer.Controls.Style ControlPanelStyle;
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynIsActive;
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList ynIsSearchable;
        protected System.Web.UI.WebControls.TextBox AppKey;
        protected System.Web.UI.WebControls.TextBox Name;
        protected CommunityServer.Controls.UserLookUpTextBox Owners;
        protected CommunityServer.ControlPanel.Controls.HelpIcon HelpIcon1;
        protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel6;
        protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon2;
        protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel1;
        protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon3;
        protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel16;
        protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon4;
        protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel17;
        protected System.Web.UI.WebControls.RequiredFieldValidator AppKeyValidator;
        protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon5;
        protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel18;
        protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon6;
        protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel2;
        protected System.Web.UI.WebControls.DropDownList AdminGroupList;
        protected System.Web.UI.WebControls.RequiredFieldValidator AdminGroupValidator;
        protected CommunityServer.ControlPanel.Controls.HelpIcon Helpicon7;
        protected CommunityServer.ControlPanel.Controls.FormLabel Formlabel3;
        protected CommunityServer.ControlPanel.Controls.ResourceControl Resourcecontrol38;
        protected CommunityServer.ControlPanel.Controls.FilterLanguageDropDownList DefaultLanguage;
        protected System.Web.UI.WebControls.Literal AppKeyUrlPrefix;
        protected System.Web.UI.WebControls.Literal AppKeyUrlSuffix;
        protected System.Web.UI.WebControls.DropDownList ViewModeDropDown;
        protected HtmlTableRow ViewModePanel;
        protected System.Web.UI.WebControls.TextBox NewGroupName;
        protected HtmlTableRow newGroupRow;
        protected HtmlTableRow groupSelectRow;
        #endregion

        #region members

        /// <summary>
        /// -1, and any value that is zero or below, marks a gallery that has not been created yet
        /// (see IsNew).
        /// </summary>
        private int sectionID = -1;
        private CSContext context = CSContext.Current;
        #endregion

        #region Properties

        public int SectionID
        {
            get { return sectionID; }
            set { sectionID = value; }
        }

        private bool IsNew
        {
            get { return sectionID <= 0; }
        }

        #endregion

        #region Page Functions

        private void Page_Load(object sender, EventArgs e)
        {
            MediaGalleryConfiguration mediaGalleryConfiguration = MediaGalleryConfiguration.Instance();
            MediaGalleryThemeConfiguration mediaGalleryThemeConfiguration = MediaGalleryThemeConfiguration.Instance();

            // Overwrites any SectionID set before Load with the query-string value. When the
            // parameter is absent it defaults to -1, meaning a new gallery.
            sectionID = context.GetIntFromQueryString("SectionID", -1);

            // The gallery URL is formatted with "???" marking where the application key goes, then
            // split around that marker so the form can show the text before and after the key box.
            // For example, "/galleries/???/default.aspx" loses its 13-character "/default.aspx"
            // ending to become "/galleries/???". That gives the prefix "/galleries/" and an empty
            // suffix. The three-character marker itself is skipped by replace + 3.
            string url = Globals.GetSiteUrls().UrlData.FormatUrl("mediaGalleries_ViewMediaGallery", new object[]{"???"});
            if (url.ToLower().EndsWith("/default.aspx"))
                url = url.Substring(0, url.Length - 13);
            int replace = url.IndexOf("???");
            if (replace > -1)
            {
                AppKeyUrlPrefix.Text = url.Substring(0, replace);
                AppKeyUrlSuffix.Text = url.Substring(replace + 3);
            }

            if (!Page.IsPostBack)
            {
                BindGroupList();
                BindSettingsData();
            }

            // Archive View Types
            if (!mediaGalleryThemeConfiguration.SupportsViewTypes)
            {
                ViewModePanel.Visible = false;
                return;
            }
            // The list is rebuilt on every request from the theme configuration. The posted
            // selection is therefore saved first and restored after the items are added back.
            var sel = ViewModeDropDown.SelectedValue;
            ViewModeDropDown.Items.Clear();
            foreach (MediaGalleryViewType viewType in mediaGalleryThemeConfiguration.MediaGalleryViewTypes)
                ViewModeDropDown.Items.Add(new ListItem(viewType.Text, viewType.Name));
            ViewModeDropDown.SelectedValue = sel;

            if (IsPostBack)
                return;

            if (IsNew)
                ViewModeDropDown.SelectedValue = mediaGalleryConfiguration.DefaultViewType;
            else
            {
                MediaGallery thearchive = MediaGalleries.GetMediaGallery(sectionID, false);
                ViewModeDropDown.SelectedValue = thearchive.ViewType;
            }

            // The list is disabled when the theme offers no view types or when the configuration
            // does not allow overriding the view type.
            if (ViewModeDropDown.Items.Count == 0 || !mediaGalleryConfiguration.EnableOverrideViewType)
                ViewModeDropDown.Enabled = false;

        }

        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);

        }

        #region Web Form Designer generated code
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #endregion


        /// <summary>
        /// Binds the group dropdown list to the media gallery groups.
        /// </summary>
        private void BindGroupList()
        {

            // Item "0" is added first and stands for creating a new group. Update and Create treat
            // a selected value of 0 as a request to call CreateNewGroup.
            var theGroups = MediaGalleries.GetMediaGalleryGroups(true, true, true);
            AdminGroupList.Items.Add(new ListItem(ResourceManager.GetString("CP_BlogAdmin_Blog_NewGroup", "ControlPanelResources.xml"), "0"));

            // With no existing groups, the group-select row is hidden with visibility:hidden and
            // absolute positioning, and the new-group row's inline style is cleared.
            if (theGroups == null || theGroups.Count == 0)
            {
                newGroupRow.Style.Clear();
                groupSelectRow.Style.Clear();
                groupSelectRow.Style.Add("visibility", "hidden");
                groupSelectRow.Style.Add("position", "absolute");
            }

            foreach (Group theGroup in theGroups)
            {
                AdminGroupList.Items.Add(new ListItem(theGroup.Name, theGroup.GroupID.ToString()));
                // When the first real group is added, the item count reaches 2. Selection then
                // moves from the new-group item to that group, so an existing group becomes the
                // default.
                if (AdminGroupList.Items.Count == 2)
                {
                    AdminGroupList.SelectedItem.Selected = false;
                    AdminGroupList.Items[1].Selected = true;
                }
            }
        }

        /// <summary>
        /// Populates the data for the selected gallery
        /// </summary>
        private void BindSettingsData()
        {

            MediaGallery thearchive;
            // A new gallery is bound from a fresh MediaGallery so the form shows that object's
            // defaults. An existing gallery also selects its own group in the list.
            if (IsNew)
                thearchive = new MediaGallery();
            else
            {
                thearchive = MediaGalleries.GetMediaGallery(sectionID, false);

                AdminGroupList.SelectedItem.Selected = false;
                AdminGroupList.Items.FindByValue(thearchive.GroupID.ToString()).Selected = true;
            }

            ynIsActive.SelectedValue = thearchive.IsActive;
            ynIsSearchable.SelectedValue = thearchive.IsSearchable;
            AppKey.Text = thearchive.ApplicationKey;
            Owners.SelectedUsers = thearchive.GetUsers(SectionMembershipType.Owner);
            Name.Text = thearchive.Name;
            DefaultLanguage.SelectedValue = thearchive.DefaultLanguage;

        }

        /// <summary>
        /// Writes the form onto the stored gallery and saves it. A changed application key is
        /// normalised by ValidateApplicationKey. If the normalised key differs from the current one
        /// and another section already uses it, the key validator fails and null is returned before
        /// anything is saved.
        /// </summary>
        private MediaGallery Update()
        {

            MediaGallery gallery = MediaGalleries.GetMediaGallery(sectionID, false);

            if (gallery.ApplicationKey != AppKey.Text.ToLower() && !Globals.IsNullorEmpty(AppKey.Text))
            {
                string appKey;

                Globals.ValidateApplicationKey(AppKey.Text, out appKey);

                if (gallery.ApplicationKey != appKey && !Globals.IsNullorEmpty(appKey))
                {
                    if (MediaGalleries.Exists(appKey, SectionID))
                    {
                        AppKeyValidator.IsValid = false;
                        return null;
                    }

                    gallery.ApplicationKey = appKey;
                }
            }

            if (ViewModeDropDown.Items.Count > 0)
            {
                gallery.ViewType = ViewModeDropDown.SelectedValue;
            }

            gallery.IsActive = ynIsActive.SelectedValue;
            gallery.SetOwners(Owners.SelectedUsers);
            gallery.IsSearchable = ynIsSearchable.SelectedValue;
            gallery.Name = Name.Text;
            // A selected value of 0 means the new-group option. CreateNewGroup returns -1 when it
            // adds nothing, and any group ID below 1 ends the update without saving.
            gallery.GroupID = int.Parse(AdminGroupList.SelectedValue);
            if (gallery.GroupID == 0)
            {
                gallery.GroupID = CreateNewGroup();
            }
            if (gallery.GroupID < 1)
                return null;

            gallery.DefaultLanguage = DefaultLanguage.SelectedValue;

            MediaGalleries.Update(gallery);

            return gallery;
        }

        /// <summary>
        /// Returns a group ID for the name in NewGroupName. A blank name returns -1. If a gallery
        /// group with the same name already exists, ignoring case, its ID is returned; for example,
        /// typing "Photos" when "photos" exists reuses that group. Otherwise a failed page
        /// validation returns -1, and a valid page returns the ID from AddGroup.
        /// </summary>
        private int CreateNewGroup()
        {
            if (string.IsNullOrEmpty(NewGroupName.Text.Trim()))
                return -1;
            Group g = new Group(NewGroupName.Text.Trim());
            g.ApplicationType = ApplicationType.Gallery;
            foreach (Group group in MediaGalleries.GetMediaGalleryGroups(true, true, false))
            {
                if (group.Name.ToLower() == g.Name.ToLower())
                    return group.GroupID;
            }
            if (!Page.IsValid)
                return -1;
            return Groups.AddGroup(g);
        }

        /// <summary>
        /// Builds and stores a new gallery. A blank application key is filled from the name before
        /// validation. An empty normalised key, or one already in use, fails the key validator and
        /// returns null.
        /// </summary>
        private MediaGallery Create()
        {
            string appKey = null;
            if (Globals.IsNullorEmpty(AppKey.Text))
                AppKey.Text = Name.Text;

            Globals.ValidateApplicationKey(AppKey.Text, out appKey);

            if (Globals.IsNullorEmpty(appKey) || MediaGalleries.Exists(appKey))
            {
                AppKeyValidator.IsValid = false;
                return null;
            }

            MediaGallery newGallery = new MediaGallery();
            newGallery.ApplicationKey = appKey;

            if (ViewModeDropDown.Items.Count > 0)
            {
                newGallery.ViewType = ViewModeDropDown.SelectedValue;
            }

            newGallery.GroupID = int.Parse(AdminGroupList.SelectedValue);
            if (newGallery.GroupID == 0)
            {
                newGallery.GroupID = CreateNewGroup();
                // Refreshes the cached group list whenever the new-group option was chosen.
                MediaGalleries.GetMediaGalleryGroups(true, true, true);
            }
            if (newGallery.GroupID < 1)
                return null;

            newGallery.Name = Name.Text;
            newGallery.ApplicationKey = appKey;
            newGallery.IsActive = ynIsActive.SelectedValue;
            newGallery.SettingsID = context.SiteSettings.SettingsID;
            newGallery.ApplicationType = ApplicationType.Gallery;
            newGallery.DefaultLanguage = DefaultLanguage.SelectedValue;
            newGallery.SetOwners(Owners.SelectedUsers);
            newGallery.IsSearchable = ynIsSearchable.SelectedValue;
            newGallery.SectionID = MediaGalleries.Create(newGallery);
            // Storing a positive new ID takes the control out of IsNew, so a later Save on the
            // same instance goes to Update.
            SectionID = newGallery.SectionID;

            return newGallery;
        }


        /// <summary>
        /// Only media gallery administrators may save; anyone else gets a CSException. The result
        /// is null when validation or group creation failed.
        /// </summary>
        public MediaGallery Save()
        {
            if (context.User.IsMediaGalleryAdministrator == false)
                throw new CSException(CSExceptionType.AuthenticatedUserRequired);

            if (IsNew)
                return Create();

            return Update();

        }

        #endregion
    }
}
