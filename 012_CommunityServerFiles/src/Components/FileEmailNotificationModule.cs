/*
 * Sends file gallery notification emails after a post is saved, at most once per post ID in the
 * current context. Init subscribes the handler to the application's post-update event. The handler
 * checks whether the saved content is a comment or an entry, and the matching ProcessEmail
 * overload decides whether to send. Each overload keeps a list of already-handled IDs in
 * CSContext.Current.Items, so a repeated event for the same post sends nothing more.
 */
using System;
using System.Xml;
using System.Collections;
using CommunityServer.Components;
using CommunityServer.Files.Components;

namespace CommunityServer.Files.Components
{
    /// <summary>
    /// Sends notification emails when file gallery entries and comments are saved.
    /// </summary>
    public class FileEmailNotificationModule : ICSModule
    {
        #region ICSModule Members

        public FileEmailNotificationModule()
        {
        }

        public void Init(CSApplication csa, XmlNode node)
        {
            // Nothing is sent unless Init has run, because the handler is attached only here.
            csa.PostPostUpdate += new CSPostEventHandler(csa_PostPostUpdate);
        }

        private void csa_PostPostUpdate(IContent content, CSPostEventArgs e)
        {
            EntryComment c = content as EntryComment;
            // Because of short-circuiting, ProcessEmail runs only for comments, and it records the
            // ID even when neither email is later sent.
            if (c != null && ProcessEmail(c))
            {
                // notification emails
                Entry entry = Entries.GetEntry(c.ParentID);

                // notify users/roles of the comment
                if (entry.EnableCommentNotification)
                    FilesEmailsProvider.Instance().FolderCommentNotification(c, entry);
                
                // send tracking emails if this is a public comment
                if (c.IsApproved)
                    FilesEmailsProvider.Instance().EntryTracking(c, entry);
            }

            // entry specific
            Entry entryImmediate = content as Entry;
            // ProcessEmail runs before EnableEntryNotification is checked, so the ID is recorded
            // even when entry notification is disabled.
            if (entryImmediate != null && ProcessEmail(entryImmediate) && entryImmediate.EnableEntryNotification)
            {
                // call the handler to notify users about this thread
                FilesEmailsProvider.Instance().FolderEntryNotification(entryImmediate);
            }
        }
        private bool ProcessEmail(EntryComment c)
        {
            CSContext cx = CSContext.Current;
            // The list is created on first use and stored back under this key. Example: the first
            // call for PostID 42 adds it and returns true, and a later call for 42 returns false.
            ArrayList ids = (ArrayList)cx.Items["FileGalleryCommentNotifications"];
            if (ids == null)
                ids = new ArrayList();
            if (ids.Contains(c.PostID))
                return false;
            ids.Add(c.PostID);
            cx.Items["FileGalleryCommentNotifications"] = ids;
            return true;
        }
        /// <summary>
        /// Uses a separate key, so a comment and an entry with the same PostID value do not block
        /// each other.
        /// </summary>
        private bool ProcessEmail(Entry e)
        {
            CSContext cx = CSContext.Current;
            ArrayList ids = (ArrayList)cx.Items["FileGalleryEntryNotifications"];
            if (ids == null)
                ids = new ArrayList();
            if (ids.Contains(e.PostID))
                return false;
            ids.Add(e.PostID);
            cx.Items["FileGalleryEntryNotifications"] = ids;
            return true;
        }
        #endregion
    }
}
