/*
 * Renames a tag from inside a modal dialog. The old tag is the first tag in the current context.
 * On save, every post category with that name is renamed. If a rename fails because a category
 * with the new name already exists in that section, the posts carrying the old tag are retagged
 * one by one instead. The modal then closes with "true".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;
using Modal = CommunityServer.ControlPanel.Controls.Modal;

namespace CommunityServerWeb.ControlPanel.Moderation
{
    public class RenameTag : System.Web.UI.Page
    {
        protected TextBox NewName;
        protected Literal OldName;
        protected ResourceLinkButton RenameButton;
        CSContext context = CSContext.Current;

        /// <summary>
        /// Returns the first context tag, or an empty string when there is none, in which case
        /// Page_Load skips binding.
        /// </summary>
        private string Tag
        {
            get
            {
                if (context.Tags.Length > 0)
                    return context.Tags[0];
                else
                    return string.Empty;
            }
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            CommunityServer.ControlPanel.Controls.Title.Set(CommunityServer.ControlPanel.Components.ResourceManager.GetString("CP_Moderation_RenameTag_Title"), this.Context);

            if (!Page.IsPostBack && Tag != string.Empty)
                this.Bind();
        }

        private void Bind()
        {
            OldName.Text = this.Tag;
        }

        private void RenameButton_Click(object sender, System.EventArgs e)
        {
            if (this.IsValid)
            {
                // The lookup can return several categories, and each one is renamed separately.
                List<PostCategory> cats = PostCategories.GetCategories(Tag, ApplicationType.Post);

                foreach (PostCategory pc in cats)
                {
                    // The new name is trimmed, so "  news " becomes "news".
                    pc.Name = this.NewName.Text.Trim();
                    try
                    {
                        PostCategories.UpdateCategory(pc);
                    }
                    catch (CSException cme)
                    {
                        // Only the duplicate-name error is handled here, and any other CSException
                        // is rethrown.
                        if (cme.ExceptionType == CSExceptionType.PostCategoriesForumDuplicateCategoryName)
                        {
                            int sectionId = pc.SectionID;
                            // Reads page 0 with a page size of 25, so at most 25 posts with the
                            // old tag are retagged per category.
                            SearchResultSet posts = Tags.GetPostsMatchingTags(sectionId, new string[] { Tag }, 0, 25, true, false);
                            foreach (IndexPost item in posts.Posts)
                            {
                                ForumPost p = Posts.GetPost(item.PostID, context.User.UserID, false, false, true);
                                if (p.Categories != null && p.Categories.Length > 0)
                                {
                                    System.Collections.ArrayList tags = new System.Collections.ArrayList();
                                    bool alreadyExists = false, foundMatch = false;
                                    foreach (string cat in p.Categories)
                                    {
                                        // The comparison is case-sensitive (ignoreCase is false),
                                        // so "News" and "news" count as different tags.
                                        if (string.Compare(cat, Tag, false) != 0)
                                            tags.Add(cat);
                                        else
                                            foundMatch = true;

                                        if (string.Compare(cat, pc.Name, false) == 0)
                                            alreadyExists = true;
                                    }

                                    // Worked example renaming "old" to "new": the tags
                                    // {"old","misc"} become {"misc","new"}. The tags
                                    // {"old","new","misc"} become {"new","misc"}, because
                                    // alreadyExists stops a second "new" being added.
                                    if (foundMatch)
                                    {
                                        if (!alreadyExists)
                                            tags.Add(pc.Name);

                                        p.Categories = (string[])tags.ToArray(typeof(string));
                                        Posts.UpdatePost(p, context.User.UserID);
                                    }
                                }
                            }
                        }
                        else
                            throw;
                    }
                }

                // Closes the modal and passes "true" back as its result.
                Modal.ClosePage(this.Page, "true");
            }
        }

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
            this.RenameButton.Click += new System.EventHandler(this.RenameButton_Click);
        }
        #endregion
    }
}
