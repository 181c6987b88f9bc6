using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
    /// <summary>
    /// Represents a comment on a file gallery entry.
    /// </summary>
	public class EntryComment : Post
	{
        /// <summary>
        /// Cached folder of the parent entry, filled on first read of Section.
        /// </summary>
        private Folder _gallery = null;


        public EntryComment()
            : base()
        {
            
        }


		/// <summary>
        /// Gets the application type.
		/// </summary>
		/// <value>Always returns FileGallery.</value>
        public override ApplicationType ApplicationType
		{
            get { return ApplicationType.FileGallery; }
		}

        /// <summary>
        /// Gets or sets the folder that holds the parent entry.
        /// </summary>
        /// <value>The folder.</value>
        public override Section Section
        {
            get
            {
                if (_gallery == null)
                {
                    // Loads the parent entry by ParentID and then its folder; the result is cached
                    // so later reads make no further lookups.
                    _gallery = Folders.GetFolder(Entries.GetEntry(ParentID).SectionID);
                }
                return _gallery;
            }
            set
            {
                // A section that is not a Folder is stored as null, which makes the next read
                // reload it from the parent entry.
                _gallery = value as Folder;
            }
        }

        /// <summary>
        /// Gets the type of the file gallery post.  
        /// </summary>
        /// <value>A FileGalleryPostType, indicating the post type.</value>
        public FileGalleryPostType FileGalleryPostType
        {
            get { return FileGalleryPostType.Comment; }
        }

        /// <summary>
        /// Gets the URL to the Post of the parent Entry.
        /// </summary>
        /// <value>The Post URL.</value>
        public string ViewPostURL
        {
            // Links to the parent entry's page, since the comment has no page of its own.
            get { return FileGalleryUrls.Instance().ViewEntry(Section.ApplicationKey, this.ParentID); }
        }

        /// <summary>
        /// Gets the URL of the comment author: the submitted website if any, otherwise the user's profile.
        /// </summary>
        public string ViewAuthorURL
        {
            get
            {
                // A submitted website takes priority over the author's profile page.
                if (HasTitleUrl)
                {
                    return TitleUrl;
                }
                return SiteUrls.Instance().UserProfile(Username);
            }
        }

        /// <summary>
        /// Gets or sets the website submitted with the comment.
        /// </summary>
        public string TitleUrl
        {
            get { return GetExtendedAttribute("Website"); }
            set { SetExtendedAttribute("Website", value); }
        }

        public bool HasTitleUrl
        {
            // An empty website counts as none.
            get { return TitleUrl != null && TitleUrl.Length > 0; }
        }

        /// <summary>
        /// Gets or sets the name submitted with the comment.
        /// </summary>
        public string SubmittedUserName
        {
            get { return GetString("Name", null); }
            set { SetExtendedAttribute("Name", value); }
        }

        public bool HasSubmittedUserName
        {
            get { return !Globals.IsNullorEmpty(SubmittedUserName); }
        }

        /// <summary>
        /// Gets the name shown for the comment author.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // A signed-in user's own display name wins over any submitted name.
                if (User != null && !User.IsAnonymous)
                {
                    return User.DisplayName;
                }
                // Anonymous comments show the submitted name when present, otherwise the stored
                // Username.
                if (!HasSubmittedUserName)
                {
                    return Username;
                }
                return SubmittedUserName;
            }
        }
    }
}
