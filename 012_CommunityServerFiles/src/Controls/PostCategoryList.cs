/*
 * Lists post categories for the file gallery, either those of the current entry or all categories
 * of the current folder's section. Each item is rendered as a link to view that category.
 */
namespace CommunityServer.Files.Controls
{
    using CommunityServer.Components;
    using CommunityServer.Controls;
    using CommunityServer.Files.Components;
    using System.Collections.Generic;
    using System.Web.UI;
    [ParseChildren(true)]
    public class PostCategoryList : CommunityServer.Controls.PostCategoryList {

        #region PostCategoryListBase Members

        /// <summary>
        /// Returns null when the request has no current entry.
        /// </summary>
        protected override List<PostCategory> GetPostCategoriesForCurrentPost() {
            Entry entry = FileControlUtility.Instance().GetCurrentEntry(this);
            if (null != entry)
                return Entries.GetEntryCategories(entry);
            else
                return null;
        }

        /// <summary>
        /// Returns every category of the current folder's section, or null when there is no current
        /// folder.
        /// </summary>
        protected override List<PostCategory> GetPostCategoriesForCurrentSection(int parentCategoryID) {
            Folder folder = FileControlUtility.Instance().GetCurrentFolder(this);
            if (null != folder)
                return CommunityServer.Components.PostCategories.GetCategories(folder.SectionID);
            else
                return null;
        }

        /// <summary>
        /// Items that are not PostCategory objects get no default content.
        /// </summary>
        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer) {
            PostCategory category = dataItemContainer.DataItem as PostCategory;

            if (category != null) {
                PostCategoryData categoryData = new PostCategoryData();
                categoryData.DataSource = category;
                categoryData.Text = category.Name;
                categoryData.LinkTo = PostCategoryLinkTo.ViewCategory;
                listItem.Controls.Add(categoryData);
            }
        }
        #endregion
    }
}
