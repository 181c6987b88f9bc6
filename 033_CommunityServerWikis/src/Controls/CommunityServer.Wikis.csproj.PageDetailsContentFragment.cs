/*
 * Builds the wiki page details box as a content fragment. AddContentControls resolves the current
 * page and adds a block for the first revision when the page has more than one revision. It then
 * adds a block for the latest edit, followed by a rating summary line. Each block is a CSS-classed
 * div with a 50-pixel avatar and a placeholder whose template binds author name and date through
 * BindOriginalContent or BindDefaultContent. CSS classes and the title come from the property
 * groups, read back through GetStringValue with matching defaults.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.Glow;

namespace CommunityServer.Wikis.Controls
{
    /// <summary>
    /// This class defines a content fragment that allows for easily composing a details container for the wiki page details.
    /// </summary>
    public class PageDetailsContentFragment : ConfigurableContentFragmentBase
    {
        /// <summary>
        /// Both fields are set by AddContentControls and PopulatePageRevision and read later by the
        /// bind callbacks and GetYesRatingCount, so those methods depend on that order.
        /// </summary>
        PageRevision originalRevision = null;
        CommunityServer.Wikis.Components.Page page = null;

        /// <summary>
        /// Gets the application types to which this content fragment can be added.
        /// </summary>
        /// <returns>The array of applicable application types.</returns>
        public override ApplicationType[] GetApplicationTypes()
        {
            return new ApplicationType[] { ApplicationType.Wiki,ApplicationType.WikiPage };
        }

        /// <summary>
        /// Adds the content controls.
        /// </summary>
        /// <param name="control">The content fragment container.</param>
        public override void AddContentControls(Control control)
        {
            page = WikiControlUtility.Instance().GetCurrentPage(control);
            // No page means no output at all, not even the rating summary.
            if(page == null)
                return;

            // The first-revision block is added before the latest-revision block, so it renders
            // above it.
            if(page.RevisionCount > 1)
                PopulatePageRevision(page, control);
            PopulatePageDetails(page, control);

            if(page.RatingCount > 0)
            {
                int yesCount = GetYesRatingCount();

                // A count of one uses the singular resource string; every other count, zero
                // included, uses the plural one.
                if(yesCount == 1)
                    control.Controls.Add(new LiteralControl("<div class=\"" + GetStringValue("detailsSummaryCss", "WikiPageDetailsSummaryArea") + "\"><strong>" + yesCount + "</strong> " + ResourceManager.GetString("CF_WikiPage_RatingSummary_Singular") + "</div>"));
                else
                    control.Controls.Add(new LiteralControl("<div class=\"" + GetStringValue("detailsSummaryCss", "WikiPageDetailsSummaryArea") + "\"><strong>" + yesCount + "</strong> " + ResourceManager.GetString("CF_WikiPage_RatingSummary") + "</div>"));
            }
            else
                control.Controls.Add(new LiteralControl("<div class=\"" + GetStringValue("detailsSummaryCss", "WikiPageDetailsSummaryArea") + "\">" + ResourceManager.GetString("CF_WikiPage_NoRatingSummary") + "</div>"));
        }

        /// <summary>
        /// Gets the property groups used to configure the content fragment.
        /// </summary>
        /// <returns>The array of property groups.</returns>
        public override PropertyGroup[] GetPropertyGroups()
        {
            // Property keys here must match the GetStringValue keys used when rendering, and the
            // defaults are repeated there, so a changed default belongs in both places.
            PropertyGroup[] groups = new PropertyGroup[] { new PropertyGroup("displayOptions", ResourceManager.GetString("Options"), 1), new PropertyGroup("group2", ResourceManager.GetString("Style"), 2) };
            groups[0].Properties.Add(new Property("fragmentTitle", ResourceManager.GetString("CF_Title"), PropertyType.String, 0, ResourceManager.GetString("CF_WikiPageDetails_Title")));
            groups[1].Properties.Add(new Property("detailsAreaCss", ResourceManager.GetString("CF_PageDetailsAreaCss"), PropertyType.String, 0, "CustomWikiPageDetailsArea"));
            groups[1].Properties.Add(new Property("detailsTitleCss", ResourceManager.GetString("CF_PageDetailsTitleCss"), PropertyType.String, 1, "CustomWikiPageDetailsTitle"));
            groups[1].Properties.Add(new Property("detailsAvatarCss", ResourceManager.GetString("CF_PageDetailsAvatarCss"), PropertyType.String, 2, "CustomWikiPageDetailsAvatar"));
            groups[1].Properties.Add(new Property("detailsContentCss", ResourceManager.GetString("CF_PageDetailsContentCss"), PropertyType.String, 3, "CustomWikiPageDetailsContent"));
            groups[1].Properties.Add(new Property("detailsSummaryCss", ResourceManager.GetString("CF_PageDetailsSummaryCss"), PropertyType.String, 4, "WikiPageDetailsSummaryArea"));

            return groups;
        }

        public override string FragmentName
        {
            // The localized default title is passed as the fallback value for fragmentTitle.
            get { return GetStringValue("fragmentTitle", ResourceManager.GetString("CF_WikiPageDetails_Title")); }
        }

        public override string FragmentDescription
        {
            get { return ResourceManager.GetString("CF_WikiPageDetails_Description"); }
        }

        /// <summary>
        /// Bind callback of the latest-edit template: adds the page author's display name linked to
        /// the profile, then the page's LastModifiedDate. It reads the page field, so it works only
        /// after AddContentControls has set it.
        /// </summary>
        protected void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            UserData ud = new UserData();
            ud.DataSource = page.User;
            ud.Property = "DisplayName";
            ud.LinkTo = UserLinkTo.Profile;
            control.Controls.Add(ud);

            control.Controls.Add(new LiteralControl("<br/> on "));

            PageData pData = new PageData();
            pData.DataSource = page;
            pData.Property = "LastModifiedDate";
            control.Controls.Add(pData);
        }

        /// <summary>
        /// Left empty because the bind callback adds every control.
        /// </summary>
        protected void CreateDefaultContentControls(Control control)
        {
        }

        /// <summary>
        /// Same layout as BindDefaultContent, but for revision 1, read from the originalRevision
        /// field that PopulatePageRevision sets before creating the template.
        /// </summary>
        protected void BindOriginalContent(Control control, IDataItemContainer dataItemContainer)
        {
            UserData ud = new UserData();
            ud.DataSource = originalRevision.User;
            ud.Property = "DisplayName";
            ud.LinkTo = UserLinkTo.Profile;
            control.Controls.Add(ud);

            control.Controls.Add(new LiteralControl("<br/> on "));

            PageRevisionData rd = new PageRevisionData();
            rd.DataSource = originalRevision;
            rd.Property = "LastModifiedDate";
            control.Controls.Add(rd);
        }

        /// <summary>
        /// Empty for the same reason as CreateDefaultContentControls.
        /// </summary>
        protected void CreateOriginalContentControls(Control control)
        {
        }

        private void PopulatePageDetails(CommunityServer.Wikis.Components.Page page, Control control)
        {
            control.Controls.Add(new LiteralControl("<div class=\"" + GetStringValue("detailsAreaCss", "CustomWikiPageDetailsArea") + "\">"));

            // The title reads as last revision only when the page has more than one revision;
            // otherwise the no-revision text is shown.
            if(page.RevisionCount > 1)
                control.Controls.Add(new LiteralControl("<div class=\"" + GetStringValue("detailsTitleCss", "CustomWikiPageDetailsTitle") + "\">" + ResourceManager.GetString("CF_WikiPage_LastRevision") + "</div>"));
            else
                control.Controls.Add(new LiteralControl("<div class=\"" + GetStringValue("detailsTitleCss", "CustomWikiPageDetailsTitle") + "\">" + ResourceManager.GetString("CF_WikiPage_NoRevision") + "</div>"));

            UserAvatar avatar = new UserAvatar();
            avatar.Width = 50;
            avatar.Height = 50;
            avatar.DataSource = page.User;
            avatar.CssClass = GetStringValue("detailsAvatarCss", "CustomWikiPageDetailsAvatar");
            avatar.Tag = WrappedControlTag.Div;
            control.Controls.Add(avatar);

            // The placeholder's template defers author and date to BindDefaultContent as its bind
            // callback.
            CommunityServer.Controls.PlaceHolder pcontent = new CommunityServer.Controls.PlaceHolder();
            pcontent.CssClass = GetStringValue("detailsContentCss", "CustomWikiPageDetailsContent");
            pcontent.Tag = WrappedControlTag.Div;
            pcontent.ContentTemplate = (ITemplate)(new SingleBoundItemTemplate(BindDefaultContent, CreateDefaultContentControls));
            control.Controls.Add(pcontent);

            // Closes the outer area div opened at the start of the method.
            control.Controls.Add(new LiteralControl("</div>"));
        }

        private void PopulatePageRevision(CommunityServer.Wikis.Components.Page page, Control control)
        {
            // Revision 1 is fetched as the original; if it can't be found, the whole block is
            // skipped.
            originalRevision = CommunityServer.Wikis.Components.Wikis.GetPageRevision(page.ID, 1);
            if(originalRevision == null)
                return;

            control.Controls.Add(new LiteralControl("<div class=\"" + GetStringValue("detailsAreaCss", "CustomWikiPageDetailsArea") + "\">"));

            control.Controls.Add(new LiteralControl("<div class=\"" + GetStringValue("detailsTitleCss", "CustomWikiPageDetailsTitle") + "\">" + ResourceManager.GetString("CF_WikiPage_FirstRevision") + "</div>"));

            UserAvatar avatar = new UserAvatar();
            avatar.Width = 50;
            avatar.Height = 50;
            avatar.DataSource = originalRevision.User;
            avatar.CssClass = GetStringValue("detailsAvatarCss", "CustomWikiPageDetailsAvatar");
            avatar.Tag = WrappedControlTag.Div;
            control.Controls.Add(avatar);

            CommunityServer.Controls.PlaceHolder pcontent = new CommunityServer.Controls.PlaceHolder();
            pcontent.CssClass = GetStringValue("detailsContentCss", "CustomWikiPageDetailsContent");
            pcontent.Tag = WrappedControlTag.Div;
            pcontent.ContentTemplate = (ITemplate)(new SingleBoundItemTemplate(BindOriginalContent, CreateOriginalContentControls));
            control.Controls.Add(pcontent);

            control.Controls.Add(new LiteralControl("</div>"));
        }

        private int GetYesRatingCount()
        {
            // Integer arithmetic: RatingSum 10 and RatingCount 3 give 10 / 2 - 3 = 2, and
            // RatingSum 9 gives 9 / 2 - 3 = 1 because the division truncates.
            if(page != null && page.RatingCount > 0)
                return page.RatingSum / 2 - page.RatingCount;

            return 0;
        }
    }
}
