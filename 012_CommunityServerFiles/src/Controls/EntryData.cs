/*
 * A data-bound control that exposes a file gallery Entry to templates. It resolves its Entry
 * lazily, either from the page context or, when UseRandomPost is set, as a random entry from the
 * current or a random folder. It then answers property lookups and builds the hyperlink chosen by
 * LinkTo. Option values live in ViewState so they survive postbacks, while the resolved Entry is
 * held only in a field. Permission-gated links hide the control through AutomatedVisible when the
 * current user lacks the right.
 */
using System;
using System.Web.UI;
using CommunityServer.Files.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Web.UI.WebControls;

namespace CommunityServer.Files.Controls
{
    public class EntryData : ObjectDataBase
    {
        /// <summary>
        /// Set by the DataSource setter, or filled on the first DataSource read and reused
        /// afterwards.
        /// </summary>
        private Entry _entry;

        /// <summary>
        /// Matches a few property names after lowering them. Every other name, and any call with an
        /// empty name or no DataSource, goes to the base lookup.
        /// </summary>
        protected override object GetPropertyValue(string property)
        {
            if (!string.IsNullOrEmpty(property) && this.DataSource != null)
            {
                Entry entry = this.DataSource as Entry;

                switch (property.ToLower())
                {
                    case "formattedbody":
                    case "body":
                        // A view is counted only when IncrementViewCount is on and TruncateAt is
                        // below zero. So a truncated excerpt, for example TruncateAt 200, renders
                        // without adding a view; "body" and "formattedbody" both pass through
                        // here.
                        if (IncrementViewCount && TruncateAt < 0)
                        {
                            FileControlUtility.Instance().IncrementViewsCount(Page, entry);
                        }
                        return entry.RenderedBody(PostTarget.Web);
                    case "points":
                        return Formatter.PostPoints(entry, false);
                    case "userhostaddress":
                        return Formatter.PostIPAddress(entry, false);
                    case "filesize":
                        return Formatter.FormatDataSize(entry.FileSize);
                }
            }

            return base.GetPropertyValue(property);
        }

        
        /// <summary>
        /// Returns null when LinkTo is Nothing or no Entry resolves. Download and ViewEntry links
        /// are built unconditionally, while Delete and Edit require a permission check against the
        /// entry's folder and the current user.
        /// </summary>
        protected override HyperLink GetHyperLink()
        {
            HyperLink hyperLink = null;
            if (LinkTo != EntryLinkTo.Nothing)
            {
                Entry entry = this.DataSource as Entry;
                if (entry != null)
                {
                    // Prefers the entry's own Section and falls back to loading the folder by
                    // SectionID. The cast throws if Section holds a non-Folder section.
                    Folder folder = (Folder)entry.Section ?? Folders.GetFolder(entry.SectionID);
                    CSContext context = FileControlUtility.Instance().GetCurrentCSContext(Page);

                    switch (LinkTo)
                    {
                        case EntryLinkTo.Delete:
                            if (Permissions.ValidatePermissions(folder, Permission.FileGallery_Delete
                                                                , context.User
                                                                , entry))
                            {
                                hyperLink = new HyperLink();
                                hyperLink.NavigateUrl = FileGalleryUrls.Instance().DeleteEntry(folder.ApplicationKey, entry.PostID);
                            }
                            else
                            {
                                // No link is built and the control is hidden, so a user without
                                // delete rights sees nothing.
                                AutomatedVisible = false;
                            }
                            break;
                        case EntryLinkTo.Download:
                            hyperLink = new HyperLink();
                            hyperLink.NavigateUrl = FileGalleryUrls.Instance().Download(entry);
                            break;
                        case EntryLinkTo.Edit:
                            if (Permissions.ValidatePermissions(folder, Permission.FileGallery_Edit
                                                                , context.User
                                                                , entry))
                            {
                                hyperLink = new HyperLink();
                                hyperLink.NavigateUrl = FileGalleryUrls.Instance().EntryAdmin(folder.ApplicationKey, entry.PostID);
                            }
                            else
                            {
                                // Same hiding as for Delete when edit permission is missing.
                                AutomatedVisible = false;
                            }
                            break;
                        case EntryLinkTo.ViewEntry:
                            hyperLink = new HyperLink();
                            hyperLink.NavigateUrl = FileGalleryUrls.Instance().ViewEntry(folder.ApplicationKey, entry.PostID);
                            break;
                    }
                }
            }

            return hyperLink;
        }

        public bool UseRandomPost
        {
            get
            {
                // An unset key reads as false; the null-coalescing keeps the unboxing cast from
                // failing on null.
                return (bool)(this.ViewState["UseRandomPost"] ?? false);
            }
            set
            {
                this.ViewState["UseRandomPost"] = value;
            }
        }

        public override object DataSource
        {
            set
            {
                // Null is not an Entry, so assigning null throws too.
                if (value is Entry)
                {
                    _entry = value as Entry;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Entry object");
                }
            }
            get
            {
                // A null lookup result is not cached, so the next read tries again.
                if (_entry == null)
                {
                    if (UseRandomPost)
                    {
                        Folder folder = FileControlUtility.Instance().GetCurrentFolder(this);
                        if (folder == null)
                        {
                            // With no folder in context, a random folder is used; if that is null
                            // too, DataSource stays null.
                            folder = Folders.GetRandomFolder(true);
                        }

                        if (folder != null)
                        {
                            PostCategory postCategory = FileControlUtility.Instance().GetCurrentPostCategory(this);
                            // Narrows the random pick to the current post category, passing -1
                            // when there is none.
                            _entry = Entries.GetRandomEntry(folder.SectionID, postCategory == null ? -1 : postCategory.CategoryID);
                        }
                    }
                    else
                    {
                        // Outside random mode the entry comes from the current page context.
                        _entry = FileControlUtility.Instance().GetCurrentEntry(this);
                    }
                }
                return _entry;
            }
        }

        public EntryLinkTo LinkTo
        {
            get
            {
                // Defaults to Nothing, so a fresh control builds no hyperlink.
                return (EntryLinkTo)(ViewState["LinkTo"] ?? EntryLinkTo.Nothing);
            }
            set
            {
                ViewState["LinkTo"] = value;
            }
        }

        public bool IncrementViewCount
        {
            get
            {
                // Off by default; GetPropertyValue reads it when rendering the body.
                return (bool)(ViewState["IncrementViewCount"] ?? false);
            }
            set
            {
                ViewState["IncrementViewCount"] = value;
            }
        }
    }
}
