namespace CommunityServer.Files.Components
{
    using System.Xml;
    using CommunityServer.Components;

    /// <summary>
    /// The base class for FileGallery modules that affect the post body for either an entry or a comment.
    /// It handles checking the content type and exposes a Format method for you to implement.
    /// </summary>
    public abstract class BaseFilesFormattedBodyModule : ICSModule
    {
        #region ICSModule Members

        /// <summary>
        /// The implementers of this class are what really modify the post body, the mechanism for
        /// doing so is left undefined.
        /// </summary>
        /// <param name="entry">The Entry to possibly modify.</param>
        protected abstract void Format(Entry entry);

        /// <summary>
        /// Initializes the specified configuration node.
        /// This method handles hooking up the PrePostUpdate event.
        /// </summary>
        /// <param name="csApplication">The CS application.</param>
        /// <param name="node">The configuration node.</param>
        public void Init(CSApplication csApplication, XmlNode node)
        {
            // Formatting runs before a post is saved, so the stored body already has the changes.
            csApplication.PrePostUpdate += csa_BeforeProcessPost;
        }

        /// <summary>
        /// Formats file gallery entries and comments that are being created or updated.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="e"></param>
        private void csa_BeforeProcessPost(IContent content, CSPostEventArgs e)
        {
            // Posts from other applications pass through unchanged. Only creates and updates are
            // formatted, and deletes are not.
            if (e.ApplicationType == ApplicationType.FileGallery)
            {
                if (e.State == ObjectState.Create || e.State == ObjectState.Update)
                {
                    // Entries and comments are checked separately. Content that is neither is left
                    // as it is.
                    Entry entry = content as Entry;
                    if (null != entry)
                    {
                        Format(entry);
                    }
                    EntryComment comment = content as EntryComment;
                    if (null != comment)
                    {
                        Format(comment);
                    }
                }

            }
        }

        /// <summary>
        /// Formats the specified entry comment. This method is left virtual
        /// to allow for entries to be formatted but not comments.
        /// </summary>
        /// <param name="ec">The ec.</param>
        protected virtual void Format(EntryComment ec)
        {

        }



        #endregion
    }
}
