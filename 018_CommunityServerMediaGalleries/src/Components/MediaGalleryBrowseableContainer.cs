/*
 * Exposes media galleries as a three-level browse tree for the browseable list picker. A group
 * container lists the galleries the current user can view, a gallery container lists its
 * categories and its approved posts, and a category container lists only the posts in that
 * category. CreateConfigurationControls builds width and height fields and, for users holding both
 * checked section permissions, an upload tab. It parks those controls and the selector in
 * CSContext.Current.Items under "MediaGalleryBrowseableList.*" keys.
 * MediaGalleryBrowseableItem.RenderHTML and UploadFile_Click read those keys back, so they only
 * see values once CreateConfigurationControls has stored them.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Controls;
using Valbeto.Glow;

namespace CommunityServer.MediaGalleries.Components
{
    /// <summary>
    /// Which of the three fields are null decides the level: with only a group it is the group
    /// level, with a group and section it is a gallery, and with all three it is a category leaf.
    /// </summary>
    public class MediaGalleryBrowseableContainer : ApplicationBrowseableListContainer
    {
        /// <summary>
        /// Copies of the constructor arguments that the overrides below branch on and hand to child
        /// containers.
        /// </summary>
        private Group		 _group;
        private Section		 _section;
        private PostCategory _category;

        public MediaGalleryBrowseableContainer(Group group, Section section, PostCategory category) : base (group, section, category,"")
        {
            _group = group;
            _section = section;
            _category = category;
        }
		
        /// <summary>
        /// Returns every approved post of the gallery, narrowed to the category when one is set;
        /// the group level has no items and returns null rather than an empty list.
        /// </summary>
        public override List<IBrowseableListItem> Items
        {
            get
            {
                if (_section != null)
                {
                    //Media Gallery section query
                    MediaGalleryThreadQuery query = new MediaGalleryThreadQuery();
                    query.SectionID = _section.SectionID;
                    query.PageIndex = 0;
                    // A page size of 999999 on page 0 makes the single page hold all matching
                    // posts, so in practice one request returns the whole gallery or category.
                    query.PageSize = 999999;
                    query.OnlyApproved = true;

                    // Passed to each item as its parent category ids: empty for a gallery-level
                    // listing, or the single category id, such as "7", for a category listing.
                    string parentCategoryIds = "";
                    if (_category != null)
                    {
                        query.CategoryID = _category.CategoryID;
                        parentCategoryIds = _category.CategoryID.ToString();
                    }

                    List<IBrowseableListItem> items = new List<IBrowseableListItem>();
                    foreach (MediaGalleryPost post in MediaGalleryPosts.GetMediaGalleryPosts(query).Threads)
                    {
                        items.Add(new MediaGalleryBrowseableItem(post, parentCategoryIds));
                    }
                    return items;
                }
                return null;
            }
        }
        
        /// <summary>
        /// Group level yields one child per gallery the current user may view, and gallery level
        /// yields one child per category; a category container, or one built without a group, has
        /// no children and returns null.
        /// </summary>
        public override List<IBrowseableListContainer> Containers
        {
            get 
            {
                if(_group != null)
                {
                    if(_section == null)
                    {					
                        List<IBrowseableListContainer> containers = new List<IBrowseableListContainer>();
                        //Media Gallery Group query
                        CommunityServer.Components.PagedSet<MediaGallery> mediaGalleries = MediaGalleries.GetMediaGalleriesByGroupID(_group.GroupID, false, true, false);
                        // A null result from the gallery lookup leaves the list empty instead of
                        // failing.
                        if (mediaGalleries != null)
                            foreach (MediaGallery mediaGallery in mediaGalleries.Items)
                            {
                                // Galleries that fail the view check are left out entirely, so the
                                // browser never offers them.
                                if(ApplicationBrowseableList.UserCanView(mediaGallery, CSContext.Current.User))
                                    containers.Add(new MediaGalleryBrowseableContainer(_group, mediaGallery, null));
                            }
                        return containers;
                    }
                    else if(_category == null)
                    {
                        //Media Gallery category query
                        List<IBrowseableListContainer> containers = new List<IBrowseableListContainer>();
                        // Each child keeps the same group and gallery and adds the category, which
                        // makes it a leaf in Containers and a filtered list in Items.
                        foreach (PostCategory  category in PostCategories.GetCategories(_section.SectionID, true, 0))
                            containers.Add(new MediaGalleryBrowseableContainer(_group, _section, category));
                        return containers;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Only a gallery or category container gets configuration controls; at the group level
        /// this method adds nothing.
        /// </summary>
        public override void CreateConfigurationControls(Control control, IBrowseableListItemSelector selector)
        {
            if (_section != null)
            {
                // Points at the caller's control until the tabbed layout is built, after which the
                // size fields go into the Options tab instead.
                Control controls = control;

                TabbedPanes tabbedPanes = null;
                // Upload is offered only when the user holds both permission values on this
                // gallery; otherwise the size fields are added straight to the given control with
                // no tabs.
                if (Permissions.ValidatePermissions(_section, (Permission)4, CSContext.Current.User) && Permissions.ValidatePermissions(_section, (Permission)64, CSContext.Current.User))
                {
                    tabbedPanes = new TabbedPanes();
                    tabbedPanes.PanesCssClass = "CommonPane";
                    tabbedPanes.TabSetCssClass = "CommonPaneTabSet";
                    tabbedPanes.TabCssClasses = "CommonPaneTab,CommonPaneTab1,CommonPaneTab2";
                    tabbedPanes.TabSelectedCssClasses = "CommonPaneTabSelected,CommonPaneTabSelected1,CommonPaneTabSelected2";
                    tabbedPanes.TabHoverCssClasses = "CommonPaneTabHover,CommonPaneTabHover1,CommonPaneTabHover2";

                    control.Controls.Add(tabbedPanes);

                    TabbedPane detailsPane = new TabbedPane();
                    detailsPane.Tab = new TabbedPaneTab(ResourceManager.GetString("Options"));
                    controls = detailsPane.Content = new Control();
                    
                    tabbedPanes.Panes.Add(detailsPane);
                }

                controls.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));

                controls.Controls.Add(new LiteralControl(ResourceManager.GetString("Width")));

                controls.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));

                TextBox width = new TextBox();
                width.Columns = 4;
                width.ID = "width";
                controls.Controls.Add(width);

                // RenderHTML on each item reads this text box back from the context to size the
                // media it produces.
                CSContext.Current.Items["MediaGalleryBrowseableList.ItemWidth"] = width;

                controls.Controls.Add(new LiteralControl("</td></tr><tr><td class=\"CommonFormFieldName\">"));

                controls.Controls.Add(new LiteralControl(ResourceManager.GetString("Height")));

                controls.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));

                TextBox height = new TextBox();
                height.Columns = 4;
                height.ID = "height";
                controls.Controls.Add(height);

                // Read back by RenderHTML for the height, in the same way as the width box.
                CSContext.Current.Items["MediaGalleryBrowseableList.ItemHeight"] = height;

                controls.Controls.Add(new LiteralControl("</td></tr></table>"));

                if (tabbedPanes != null)
                {
                    // Stored only when the upload tab exists; UploadFile_Click reads it back to
                    // show messages and refresh the list.
                    CSContext.Current.Items["MediaGalleryBrowseableList.Selector"] = selector;

                    TabbedPane uploadPane = new TabbedPane();
                    uploadPane.Tab = new TabbedPaneTab(ResourceManager.GetString("UploadAttachment_File"));
                    uploadPane.Content = new Control();

                    uploadPane.Content.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));

                    uploadPane.Content.Controls.Add(new LiteralControl(ResourceManager.GetString("UploadAttachment_File")));

                    uploadPane.Content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));

                    HtmlInputFile file = new HtmlInputFile();
                    // UploadFile_Click looks this input up again through this key to reach the
                    // posted file.
                    CSContext.Current.Items["MediaGalleryBrowseableList.FileUpload"] = file;

                    uploadPane.Content.Controls.Add(file);

                    uploadPane.Content.Controls.Add(new LiteralControl("</td></tr><tr><td colspan=\"2\" class=\"CommonFormFieldName\">"));

                    Button uploadButton = new Button();
                    uploadButton.Click += new EventHandler(UploadFile_Click);
                    uploadButton.Text = ResourceManager.GetString("UploadAttachment_File");
                    uploadPane.Content.Controls.Add(uploadButton);

                    uploadPane.Content.Controls.Add(new LiteralControl("</td></tr></table>"));

                    tabbedPanes.Panes.Add(uploadPane);

                    // The panel opens with the upload tab selected instead of Options.
                    tabbedPanes.SelectedTab = uploadPane.Tab;
                }
            }
        }

        #region Events

        /// <summary>
        /// Checks the posted file first against the site-wide extension rule, then against the
        /// gallery's own allow and deny lists. Only if both pass does it store the file as a
        /// temporary attachment, create a post from it and point the selector at the new item. A
        /// failed check only shows a message and saves nothing.
        /// </summary>
        private void UploadFile_Click(object sender, EventArgs e)
        {
            CSContext context = CSContext.Current;

            // Nothing happens if the configuration controls were not built, because the file input
            // is only reachable through this key.
            if (context.Items["MediaGalleryBrowseableList.FileUpload"] != null)
            {
                HtmlInputFile file = (HtmlInputFile)context.Items["MediaGalleryBrowseableList.FileUpload"];

                // With no posted file the click does nothing.
                if (file.PostedFile != null)
                {
                    IBrowseableListItemSelector selectorHandler = (CSContext.Current.Items["MediaGalleryBrowseableList.Selector"] as IBrowseableListItemSelector);

                    MediaGallery mediaGallery = _section as MediaGallery;
                    MediaGalleryAttachmentSettings settings = MediaGalleryConfiguration.GetConfig().AttachmentSettings;

                    // Media gallery administrators skip the site-wide regex check; for others,
                    // with validation on, a non-matching name shows the configured list, e.g.
                    // Extensions "jpg,png" is shown as "jpg, png".
                    if (settings.ValidateExtensions && !context.User.IsMediaGalleryAdministrator && !settings.ValidationRegex.IsMatch(file.PostedFile.FileName))
                    {
                        if (selectorHandler != null)
                            selectorHandler.DisplayMessage(string.Format(ResourceManager.GetString("UploadAttachment_InvalidFileExtension"), string.Join(", ", settings.Extensions.Split(','))), true);
                    }
                    else if (!mediaGallery.IsFilenameValid(file.PostedFile.FileName))
                    {
                        // The message depends on which gallery lists are set: an empty deny list
                        // (including neither set) shows the allowed extensions, only a deny list
                        // shows the denied ones, and both lists set shows both.
                        if (selectorHandler != null)
                            if (string.IsNullOrEmpty(mediaGallery.RestrictedFileExtensions) || string.IsNullOrEmpty(mediaGallery.AllowedFileExtensions))
                                if (string.IsNullOrEmpty(mediaGallery.RestrictedFileExtensions))
                                    selectorHandler.DisplayMessage(string.Format(ResourceManager.GetString("UploadAttachment_InvalidFileExtension"), string.Join(", ", mediaGallery.AllowedFileExtensions.Split(','))), true);
                                else
                                    selectorHandler.DisplayMessage(string.Format(ResourceManager.GetString("UploadAttachment_InvalidFileExtension_Deny"), string.Join(", ", mediaGallery.RestrictedFileExtensions.Split(','))), true);
                            else
                                selectorHandler.DisplayMessage(string.Format(ResourceManager.GetString("UploadAttachment_InvalidFileExtension_AllowAndDeny"), string.Join(", ", mediaGallery.AllowedFileExtensions.Split(',')), string.Join(", ", mediaGallery.RestrictedFileExtensions.Split(','))), true);
                    }
                    else
                    {
                        PostAttachment mediaGalleryPostAttachment =
                            new PostAttachment(file.PostedFile);
                        // The uploaded name doubles as the friendly name and then as the post
                        // subject.
                        mediaGalleryPostAttachment.FriendlyFileName = mediaGalleryPostAttachment.FileName;
                        mediaGalleryPostAttachment.DateCreated = DateTime.Now;
                        mediaGalleryPostAttachment.IsRemote = false;
                        mediaGalleryPostAttachment.SectionID = _section.SectionID;

                        // The new Guid ties the temporary attachment to the post that CreateFile
                        // builds below, so the two calls must keep this order and share the same
                        // id.
                        Guid tempId = Guid.NewGuid();
                        PostAttachments.AddTemporary(tempId, mediaGalleryPostAttachment, file.PostedFile.InputStream);

                        //Create the Media Gallery Post; 
                        MediaGalleryPost post = new MediaGalleryPost();

                        post.UserID = context.User.UserID;
                        post.PostDate = DateTime.Now;
                        post.SectionID = _section.SectionID;
                        // Approved at once when the gallery is unmoderated, when the user's
                        // moderation level equals value 1, or when the user may edit posts in this
                        // gallery; otherwise it awaits moderation and stays out of Items, which
                        // asks only for approved posts.
                        post.IsApproved = !mediaGallery.IsModerated || context.User.ModerationLevel == (ModerationLevel)1 || Permissions.ValidatePermissions(mediaGallery, MediaGalleryPermissions.EditPosts, context.User);

                        post.Subject = mediaGalleryPostAttachment.FriendlyFileName;
                        post.Body = ""; 
                        post.PostType = PostContentType.HTML;
                        // Categories are given by name, so an upload made while browsing a
                        // category lands in that category.
                        if (_category != null)
                            post.Categories = new string[] { _category.Name };

                        MediaGalleryPosts.CreateFile(_section.SectionID, post, tempId);
						

                        // Refreshes the list and focuses an item for the new post, using the same
                        // parent category id that Items would give it.
                        if (selectorHandler != null)
                        {
                            selectorHandler.Refresh();
                            selectorHandler.FocusBrowseableListItem(new MediaGalleryBrowseableItem(post, (_category == null) ? string.Empty : _category.CategoryID.ToString()));
                        }
                    }
                }
            }
        }

        #endregion
    }
}
