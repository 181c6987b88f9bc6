/*
 * Provides an inline tag editor for file gallery entries, tied to a Folder that is taken from the
 * current request unless one is assigned. Tag links point to the folder's tag browser, and the
 * available tags are the folder's categories, loaded once per instance. Saving replaces an entry's
 * categories only when the user can both moderate the post and edit posts in the folder. A
 * successful save also expires the category cache for that section.
 */
namespace CommunityServer.Files.Controls
{
    using CommunityServer.Components;
    using CommunityServer.Controls;
    using CommunityServer.Files.Components;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Design;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class InlineTagEditor : InlineTagEditorBase
    {
        #region PostTagEditableListBase.InlineTagEditorBase Members
        /// <summary>
        /// The entry is reloaded by ID, and the tags are saved only if it passes IsEditable. The
        /// cache is then expired so the new tags show up in category lists.
        /// </summary>
        protected override void SaveTags(int postID, string[] tags)
        {
            Entry entry = Entries.GetEntry(postID, false);

            if (IsEditable(entry))
            {
                entry.Categories = tags;
                Entries.Update(entry);

                PostCategories.ExpireCategoryCache(entry.SectionID);
            }
        }

        /// <summary>
        /// Without a folder there is no application key for the link, so an empty string is
        /// returned.
        /// </summary>
        protected override string GetUrl(string tag)
        {
            if (null != this.DataSource)
            {
                FileGalleryUrls urls = FileGalleryUrls.Instance();
                string key = this.DataSource.ApplicationKey;
                return urls.TagsBrowser(key, new string[] { tag });
            }

            return string.Empty;
        }

        /// <summary>
        /// Determines whether the specified post is allowed to be edited.
        /// </summary>
        /// <param name="post">The post.</param>
        /// <returns>
        /// 	<c>true</c> if the specified post is editable; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsEditable(Post post)
        {
            // Needs ModeratePost on the post's section, loaded by ID if not attached, and also
            // PostEdit on this editor's folder.
            return Permissions.ValidatePermissions(post.Section ?? Folders.GetFolder(post.SectionID), Permission.ModeratePost, FileControlUtility.Instance().GetCurrentCSContext(this.Page).User, post) && this.IsEditable();
        }

        /// <summary>
        /// Determines whether this instance is editable.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is editable; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsEditable()
        {
            // No folder means nothing to check permissions against, so editing is refused.
            if (null == this.DataSource)
                return false;

            return Permissions.ValidatePermissions(this.DataSource, Permission.PostEdit, FileControlUtility.Instance().GetCurrentCSContext(this.Page).User);
        }

        private string[] _availableTags;
        protected override string[] AvailableTags
        {
            get
            {
                // Loaded once from the folder's section categories. It stays null while no folder
                // is available.
                if (null == this._availableTags && null != this.DataSource)
                {
                    List<string> tags = new List<string>();
                    foreach (PostCategory post in PostCategories.GetCategories(this.DataSource.SectionID))
                    {
                        tags.Add(post.Name);
                    }
                    this._availableTags = tags.ToArray();
                }

                return this._availableTags;
            }
        }

        /// <summary>
        /// Non-entries have no tags. Categories already set on the entry are returned as they are,
        /// and only otherwise are they read with Entries.GetEntryCategories.
        /// </summary>
        protected override string[] GetTags(Post post)
        {
            Entry entry = post as Entry;
            if (null == entry)
                return new string[0];

            if (null != entry.Categories)
                return entry.Categories;

            List<PostCategory> categories = Entries.GetEntryCategories(entry, true);
            List<string> tags = new List<string>();
            foreach (PostCategory category in categories)
            {
                tags.Add(category.Name);
            }
            return tags.ToArray();
        }
        #endregion

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        /// <exception cref="InvalidCastException">Datasource must be valid Folder object</exception>
        public Folder DataSource
        {
            get
            {
                if (null == this._folder)
                    this._folder = FileControlUtility.Instance().GetCurrentFolder(this);

                return this._folder;
            }
            // Null is rejected, so once assigned, the folder is never cleared back to the lazy
            // lookup.
            set
            {
                if (null != value)
                    this._folder = value;
                else
                    throw new InvalidCastException("DataSource must be a valid Folder object");
            }
        }

        private Folder _folder;
    }
}
