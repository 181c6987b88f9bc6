/*
 * Confirms and then deletes the blog post category whose id comes from the CategoryID query value.
 * The message and the action each fetch the category again through GetCategory. GetCategory throws
 * an access-denied exception when the category's section differs from the current weblog's
 * section.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Blogs {
    public class DeleteCategoryCommand : BlogCommand {
        public override string Message(BlogCommandPage page) {
            PostCategory category = GetCategory(page);
            return "Are you sure you want to the category <strong>" + category.Name + "</strong>? This action can not be undone.";
        }

        public override void Action(BlogCommandPage page) {
            PostCategory category = GetCategory(page);
            PostCategories.DeleteCategory(category.CategoryID, category.SectionID);
        }

        protected PostCategory GetCategory(BlogCommandPage page) {
            // int.Parse throws when CategoryID is missing or not numeric, so the page fails before
            // any lookup.
            PostCategory c = PostCategories.GetCategory(int.Parse(page.Request.QueryString["CategoryID"]), ((Section)page.CurrentWeblog).SectionID);
            if (c.SectionID != ((Section)page.CurrentWeblog).SectionID)
                throw new CSException(CSExceptionType.AccessDenied, ApplicationType.Weblog, c.SectionID.ToString());
            return c;
        }

        public override string Title {
            get { return "Delete Category"; }
        }
    }
}
