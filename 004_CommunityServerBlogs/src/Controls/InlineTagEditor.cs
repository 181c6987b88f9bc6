/*
 * Shows a blog post's tags inline, and lets a user edit them if they have moderate permission on
 * the weblog. Its overrides give the base control each post's tags, the weblog's known tags and a
 * browse link for each tag, and they store edited tags. All of these go through DataSource, which
 * uses the page's current weblog when none was set.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using Valbeto.Components;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// InlineTagEditor Control
	/// </summary>
	public class InlineTagEditor : InlineTagEditorBase
	{
        /// <summary>
        /// Tag names for the weblog, filled on the first read of AvailableTags and then reused.
        /// </summary>
        private string[] _availableTags = null;
        protected override void SaveTags(int postID, string[] tags)
        {
            // Permission is checked again when saving, so a save without moderate rights does
            // nothing.
            if (this.IsEditable())
            {
                WeblogPost post = WeblogPosts.GetPost(postID, true, false, false);
                post.Categories = tags;
                WeblogPosts.Update(post);
                // Clears the section's cached categories after the update, so tag lists show the
                // new tags.
                PostCategories.ExpireCategoryCache(post.SectionID);
            }
        }

        protected override string GetUrl(string tag) 
        {
            if (DataSource != null)
                return BlogUrls.Instance().TagsBrowser(DataSource.ApplicationKey, new string[] { tag });
            return string.Empty;
        }

        /// <summary>
        /// The given post is ignored, because rights depend only on the weblog.
        /// </summary>
        public override bool IsEditable(CommunityServer.Components.Post post)
        {
            return IsEditable();
        }

        public override bool IsEditable()
        {
            if (this.DataSource == null) return false;
            return Permissions.ValidatePermissions(
                (Section)DataSource, 
                Permission.Section_Moderate, 
                WeblogControlUtility.Instance().GetCurrentCSContext(Page).User);
        }

        protected override string[] AvailableTags
        {
            get
            {
                // The list is built once. A weblog with no tags caches an empty array, so the
                // lookup is not repeated.
                if (_availableTags == null && DataSource != null)
                {
                    List<string> tagsList = new List<string>();
                    foreach (PostCategory blogTag in PostCategories.GetCategories(DataSource.SectionID))
                    {
                        tagsList.Add(blogTag.Name);
                    }
                    _availableTags = tagsList.ToArray();
                }
                return _availableTags;
            }
        }

        protected override string [] GetTags(Post post) {
            WeblogPost wb = post as WeblogPost;
            if (wb == null)
                return new string[0];
            // Uses tags already on the post, then tags from a fresh load by ID, and otherwise an
            // empty array, so this never returns null.
            if (wb.Categories != null)
                return wb.Categories;

            wb = WeblogPosts.GetPost(wb.PostID, true, false, true);
            if (wb.Categories!=null)
                return wb.Categories;
            return new string[0];
        }

        private Weblog _weblog;

        public Weblog DataSource
        {
            get
            {
                if (_weblog == null)
                    _weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
                return _weblog;
            }
            set
            {
                // Null is rejected, so once this is set the getter never falls back to the page's
                // weblog.
                if (value != null)
                    _weblog = value;
                else
                    throw new InvalidCastException("DataSource must be a valid Weblog object");
            }
        }
	}
}
