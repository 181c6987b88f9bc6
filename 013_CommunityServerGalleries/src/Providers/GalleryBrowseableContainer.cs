/*
 * Presents gallery content as a browseable tree. A group lists the galleries the current user can
 * view, a gallery lists its categories, and a category lists its subcategories. Any container that
 * has a gallery lists its published images as GalleryBrowseableItem entries. The class also builds
 * controls for choosing image size and link type, plus an upload tab for users allowed to post.
 * These controls are shared through CSContext.Current.Items: GalleryBrowseableItem reads the
 * chosen size and link type when rendering, and UploadFile_Click and ValidateQuota read the upload
 * control and the selector on postback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration.Provider;
using System.Security;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Galleries;
using CommunityServer.Galleries.Components;
using CommunityServer.Configuration;
using Valbeto.Glow;
using DropDownList = System.Web.UI.WebControls.DropDownList;

namespace CommunityServer.Galleries.Providers
{
    public class GalleryBrowseableContainer : ApplicationBrowseableListContainer
    {
        private Group _group;
        private Section _section;
        PostCategory _category;
        /// <summary>
        /// Dot-separated IDs of the ancestor categories, built up by Containers as the tree
        /// descends, for example "3.7".
        /// </summary>
        private string _parentCategoryIds;

        public GalleryBrowseableContainer(Group group, Section section, PostCategory category, string parentCategoryIds)
            : base(group, section, category, parentCategoryIds)
        {
            _group = group;
            _section = section;
            _category = category;
            _parentCategoryIds = parentCategoryIds;
        }

        public override List<IBrowseableListItem> Items
        {
            get
            {
                if (_section != null)
                {
                    // Page 0 with a page size of 999999 fetches all matching images in one call,
                    // limited to published image posts.
                    GalleryThreadQuery query = new GalleryThreadQuery();
                    query.SectionID = _section.SectionID;
                    query.PageIndex = 0;
                    query.PageSize = 999999;
                    query.ApplicationPostType = GalleryPostType.Image;
					query.PublishedFilter = GalleryPostPublishedFilter.Published;

                    // Without a category the query covers the whole gallery; with one, it is
                    // narrowed to that category.
                    if (_category != null)
                        query.CategoryID = _category.CategoryID;

                    List<IBrowseableListItem> items = new List<IBrowseableListItem>();
                    foreach (GalleryPost post in GalleryPosts.GetPictures(query).Threads)
                    {
                        items.Add(new GalleryBrowseableItem(post, _parentCategoryIds));
                    }

                    return items;
                }

                // A container with no gallery (group level) returns null rather than an empty
                // list.
                return null;
            }
        }

        public override List<IBrowseableListContainer> Containers
        {
            get
            {
                // The level is chosen by which fields are set: group only, then group with
                // gallery, then group with gallery and category.
                if (_group != null)
                {
                    // At group level each gallery the user may view becomes a child container,
                    // with no category and an empty path.
                    if (_section == null)
                    {
                        List<IBrowseableListContainer> containers = new List<IBrowseableListContainer>();

                        List<Section> galleries = Galleries.GetGalleriesByGroupID(_group.GroupID, false, true, false);
                        foreach (Gallery gallery in galleries)
                        {
                            if (ApplicationBrowseableList.UserCanView(gallery, CSContext.Current.User))
                                containers.Add(new GalleryBrowseableContainer(_group, gallery, null, ""));
                        }

                        return containers;
                    }
                    else if (_category == null)
                    {
                        List<IBrowseableListContainer> containers = new List<IBrowseableListContainer>();

                        // At gallery level the categories are fetched with 0 as the third
                        // argument. The deeper branch passes the current category's ID there
                        // instead, and the path stays empty.
                        List<PostCategory> categories = PostCategories.GetCategories(_section.SectionID, false, 0);
                        foreach (PostCategory category in categories)
                        {
                            containers.Add(new GalleryBrowseableContainer(_group, _section, category, ""));
                        }

                        return containers;
                    }
                    else
                    {
                        List<IBrowseableListContainer> containers = new List<IBrowseableListContainer>();

                        // At category level the children are the categories fetched under the
                        // current category's ID.
                        List<PostCategory> categories = PostCategories.GetCategories(_section.SectionID, false, _category.CategoryID);
                        foreach (PostCategory category in categories)
                        {
                            // Example: a parent path of "3" and a current category of 7 give
                            // children the path "3.7"; an empty parent path gives just "7".
                            containers.Add(new GalleryBrowseableContainer(_group, _section, category, (!Globals.IsNullorEmpty(_parentCategoryIds) ? _parentCategoryIds + "." : "") + _category.CategoryID));
                        }

                        return containers;
                    }
                }

                // A container without a group has no children and returns null.
                return null;
            }
        }

        public override void CreateConfigurationControls(Control control, IBrowseableListItemSelector selector)
        {
            // Nothing is rendered for a container that has no gallery.
            if (_section != null)
            {
                // tcontrol starts as the supplied control. When the user may post, it is switched
                // to the content of an Options tab, so the size and link dropdowns end up inside
                // that tab instead.
                Control tcontrol = control;

                TabbedPanes tp = null;
                if (Permissions.ValidatePermissions(_section, Permission.Post, CSContext.Current.User))
                {
                    tp = new TabbedPanes();
                    tp.PanesCssClass = "CommonPane";
                    tp.TabSetCssClass = "CommonPaneTabSet";
                    tp.TabCssClasses = "CommonPaneTab,CommonPaneTab1,CommonPaneTab2";
                    tp.TabSelectedCssClasses = "CommonPaneTabSelected,CommonPaneTabSelected1,CommonPaneTabSelected2";
                    tp.TabHoverCssClasses = "CommonPaneTabHover,CommonPaneTabHover1,CommonPaneTabHover2";

                    control.Controls.Add(tp);

                    TabbedPane tpane = new TabbedPane();
                    tpane.Tab = new TabbedPaneTab(ResourceManager.GetString("CP_Photos_PostEdit_Tab_Options", "ControlPanelResources.xml"));
                    tcontrol = tpane.Content = new Control();

                    tp.Panes.Add(tpane);
                }

                tcontrol.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
                tcontrol.Controls.Add(new LiteralControl(ResourceManager.GetString("Gallery_PictureSizeOption_Name")));
                tcontrol.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));

                DropDownList sizeDDL = new DropDownList();
                sizeDDL.ID = "imageSize";
                sizeDDL.Items.Add(new ListItem(ResourceManager.GetString("Gallery_PictureSizes_Thumbnail"), GalleryImageType.Thumbnail.ToString()));
                sizeDDL.Items.Add(new ListItem(ResourceManager.GetString("Gallery_PictureSizes_Small"), GalleryImageType.SecondaryThumbnail.ToString()));
                sizeDDL.Items.Add(new ListItem(ResourceManager.GetString("Gallery_PictureSizes_Medium"), GalleryImageType.Slideshow.ToString()));
                sizeDDL.Items.Add(new ListItem(ResourceManager.GetString("Gallery_PictureSizes_Large"), GalleryImageType.Details.ToString()));
                sizeDDL.Items.Add(new ListItem(ResourceManager.GetString("Gallery_PictureSizes_Original"), GalleryImageType.Original.ToString()));
                tcontrol.Controls.Add(sizeDDL);
                // The values are GalleryImageType names, which GalleryBrowseableItem.RenderHTML
                // parses back with Enum.Parse after reading this entry.
                CSContext.Current.Items["GalleryBrowseableList.ImageSize"] = sizeDDL;

                tcontrol.Controls.Add(new LiteralControl("</td></tr><tr><td class=\"CommonFormFieldName\">"));
                tcontrol.Controls.Add(new LiteralControl(ResourceManager.GetString("Gallery_LinkOption_Name")));
                tcontrol.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));

                DropDownList linkDDL = new DropDownList();
                linkDDL.ID = "linkType";
                linkDDL.Items.Add(new ListItem(ResourceManager.GetString("Gallery_LinkOption_ImageDetails"), "Details"));
                linkDDL.Items.Add(new ListItem(ResourceManager.GetString("Gallery_LinkOption_OriginalImage"), "Original"));
                linkDDL.Items.Add(new ListItem(ResourceManager.GetString("Gallery_LinkOption_None"), "None"));
                tcontrol.Controls.Add(linkDDL);
                // The values "Details", "Original" and "None" match the cases that
                // GalleryBrowseableItem.RenderHTML switches on.
                CSContext.Current.Items["GalleryBrowseableList.LinkType"] = linkDDL;

                tcontrol.Controls.Add(new LiteralControl("</td></tr></table>"));

                // The selector and the upload tab are only set up for users with post permission.
                // Without them, ValidateQuota and UploadFile_Click find no selector to message or
                // refresh.
                if (tp != null)
                {
                    CSContext.Current.Items["GalleryBrowseableList.Selector"] = selector;

                    TabbedPane tpane = new TabbedPane();
                    tpane.Tab = new TabbedPaneTab(ResourceManager.GetString("CP_Photos_PostEdit_UploadPhoto", "ControlPanelResources.xml"));
                    tpane.Content = new Control();

                    tpane.Content.Controls.Add(new LiteralControl("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td class=\"CommonFormFieldName\">"));
                    tpane.Content.Controls.Add(new LiteralControl(ResourceManager.GetString("CP_Photos_PostEdit_FileToUpload", "ControlPanelResources.xml")));
                    tpane.Content.Controls.Add(new LiteralControl("</td><td class=\"CommonFormField\">"));

                    HtmlInputFile fileControl = new HtmlInputFile();
                    // The file input is stored so that UploadFile_Click can reach it from the
                    // request items when the button posts back.
                    CSContext.Current.Items["GalleryBrowseableList.FileUpload"] = fileControl;

                    tpane.Content.Controls.Add(fileControl);

                    tpane.Content.Controls.Add(new LiteralControl("</td></tr><tr><td colspan=\"2\" class=\"CommonFormFieldName\">"));

                    Button button = new Button();
                    button.Click += new EventHandler(UploadFile_Click);
                    button.Text = ResourceManager.GetString("CP_Photos_PostEdit_UploadPhoto", "ControlPanelResources.xml");
                    tpane.Content.Controls.Add(button);

                    tpane.Content.Controls.Add(new LiteralControl("</td></tr></table>"));

                    tp.Panes.Add(tpane);
                }
            }
        }

        /// <summary>
        /// On upload: the file name is checked against the extension rules, then the quotas are
        /// checked, then a picture is created in this gallery. Finally the selector is refreshed
        /// and focused on the new item. A file that fails the extension check is dropped silently,
        /// with no message.
        /// </summary>
        private void UploadFile_Click(object sender, EventArgs e)
        {
            if (CSContext.Current.Items["GalleryBrowseableList.FileUpload"] != null)
            {
                HtmlInputFile fileControl = (HtmlInputFile)CSContext.Current.Items["GalleryBrowseableList.FileUpload"];

                if (fileControl.PostedFile != null)
                {
					AttachmentSettings attachmentSettings = GalleryConfiguration.Instance().AttachmentSettings;
					// The extension check applies only when the attachment settings enable it, and
					// gallery administrators skip it.
					if (attachmentSettings.ValidateExtensions && !CSContext.Current.User.IsGalleryAdministrator 
						&& !attachmentSettings.ValidationRegex.IsMatch(fileControl.PostedFile.FileName)) {
						return;
					}

					if (ValidateQuota(fileControl.PostedFile.ContentLength)) {
						PostAttachment attachment = new PostAttachment(fileControl.PostedFile);
						attachment.SectionID = _section.SectionID;
						
                        // The category is passed by name, or null when this container is the
                        // gallery itself.
                        GalleryPost post = GalleryPosts.CreatePicture(attachment, true, _category == null ? null : _category.Name);

                        IBrowseableListItemSelector selector = CSContext.Current.Items["GalleryBrowseableList.Selector"] as IBrowseableListItemSelector;
                        if (selector != null)
                        {
                            selector.Refresh();
                            // The new item gets this container's category path so the selector can
                            // place it under the current branch.
                            selector.FocusBrowseableListItem(new GalleryBrowseableItem(post, _parentCategoryIds));
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Checks the gallery's image-count quota first and then its disk quota for fileSize. On
		/// the first failure it shows the matching message through the stored selector, if there is
		/// one, and returns false. Returns true only when both checks pass.
		/// </summary>
		protected virtual bool ValidateQuota(long fileSize) {
			Gallery gallery = Galleries.GetGallery(_section.SectionID, true, false);
			IBrowseableListItemSelector selector = CSContext.Current.Items["GalleryBrowseableList.Selector"] as IBrowseableListItemSelector;

			if (GalleryPosts.ValidateImageQuota(gallery) == false) {
				if (selector != null)
					selector.DisplayMessage(ResourceManager.GetString("CP_Photos_PostEdit_ImageQuota_Exceeded", "ControlPanelResources.xml"), true);

				return false;
			}

			if (GalleryPosts.ValidateDiskQuota(gallery, fileSize) == false) {
				if (selector != null)
					selector.DisplayMessage(ResourceManager.GetString("CP_Photos_PostEdit_DiskQuota_Exceeded", "ControlPanelResources.xml"), true);

				return false;
			}

			return true;
		}
    }
}
