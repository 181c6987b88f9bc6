/*
 * Renders the merged view of two revisions of a wiki page. Title, body and tags are each merged by
 * Merger and wrapped in HTML. Text builds this result on demand from DataSource and the two
 * revision numbers unless text was set explicitly, BindDefaultContent places it in a literal, and
 * Visible hides the control when there is nothing to show. Revision 0 means the page's current
 * content, and -1, the default, leaves the result empty.
 */
using System;
using System.Web.UI;
using System.Text;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Wikis.Components;
using Page = CommunityServer.Wikis.Components.Page;
using Merger = CommunityServer.Wikis.Components.Merger;

namespace CommunityServer.Wikis.Controls
{
	/// <summary>
	/// Summary description for PageMerger.
	/// </summary>
	public class PageMerger : WrappedContentBase
	{

        private LiteralControl _literal;

        private Page _page;

        public virtual int RevisionA
        {
            get
            {
                // Parsed from the stored value's string form, so a number kept as a string in view
                // state also works. The -1 returned when unset disables the merge.
                object obj = ViewState["RevisionA"];
                if (obj != null)
                    return int.Parse(obj.ToString());
                else
                    return -1; // Default -1
            }

            set
            {
                ViewState["RevisionA"] = value;
            }
        }

        public virtual int RevisionB
        {
            get
            {
                object obj = ViewState["RevisionB"];
                if (obj != null)
                    return int.Parse(obj.ToString());
                else
                    return -1; // Default -1
            }

            set
            {
                ViewState["RevisionB"] = value;
            }
        }

        public virtual string TitleCssClass
        {
            get { return (string)ViewState["TitleCssClass"] ?? String.Empty; }
            set { ViewState["TitleCssClass"] = value; }
        }

        public virtual WrappedControlTag TitleTag
        {
            get { return (WrappedControlTag)(ViewState["TitleTag"] ?? WrappedControlTag.H2); }
            set { ViewState["TitleTag"] = value; }
        }

        public override bool Visible
        {
            get
            {
                // Don't render if there is no content
                if (string.IsNullOrEmpty(Text))
                    return false;

                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        /// <summary>
        /// Returns the control itself.
        /// </summary>
        public Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// On first read the page is loaded from the current context and cached. Assigning anything
        /// other than a Page, including null, throws InvalidCastException.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_page == null)
                    _page = WikiControlUtility.Instance().GetCurrentPage(this);

                return _page;
            }
            set
            {
                if (value is Page)
                {
                    _page = value as Page;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Page object");
                }
            }
        }

        /// <summary>
        /// Gets or sets the merged content.
        /// </summary>
        /// <value>The items.</value>
        public string Text
        {

            get
            {

                // Explicitly set text takes precedence over building the merge.
                string items = (string)ViewState["Text"];

                // If no Text has been specified, then build the merged result
                if (String.IsNullOrEmpty(items))
                {

                    Page page = DataSource as Page;

                    // Ensure we have a page to work with
                    if (page != null && (RevisionA >= 0 && RevisionB >= 0))
                    {
                        string aTitle = string.Empty;
                        string bTitle = string.Empty;
                        string aBody = string.Empty;
                        string bBody = string.Empty;
                        string aTags = string.Empty;
                        string bTags = string.Empty;

                        // Revision 0 uses the page's live title, formatted body and tags joined
                        // with ", ". Any other number is fetched as a stored revision. If no such
                        // revision is found, that side stays empty and the merge runs against
                        // empty strings.
                        if (RevisionA == 0)
                        {
                            aTitle = page.Title;
                            aBody = page.FormattedBody;
                            aTags = string.Join(", ", page.Tags);
                        }
                        else
                        {
                            PageRevision revision = CommunityServer.Wikis.Components.Wikis.GetPageRevision(page.ID, RevisionA);
                            if (revision != null)
                            {
                                aTitle = revision.Title;
                                aBody = revision.FormattedBody;
                                aTags = revision.Tags;
                            }
                        }

                        if (RevisionB == 0)
                        {
                            bTitle = page.Title;
                            bBody = page.FormattedBody;
                            bTags = string.Join(", ", page.Tags);
                        }
                        else
                        {
                            PageRevision revision = CommunityServer.Wikis.Components.Wikis.GetPageRevision(page.ID, RevisionB);
                            if (revision != null)
                            {
                                bTitle = revision.Title;
                                bBody = revision.FormattedBody;
                                bTags = revision.Tags;
                            }
                        }

                        // Each part is merged on its own and placed in its own section of the
                        // output.
                        string mergedTitle = new Merger(aTitle, bTitle).Merge();
                        string mergedBody = new Merger(aBody, bBody).Merge();
                        string mergedTags = new Merger(aTags, bTags).Merge();

                        string titleCss = string.Empty;
                        // A TitleTag of None still falls back to h2, the same as the default.
                        string titleTag = (TitleTag != WrappedControlTag.None) ? WrappedControlTagHelper.GetRenderedTagName(TitleTag) : "h2";

                        // A non-empty tag merge is wrapped in a smaller-font div that starts with
                        // the TagListTitle resource text.
                        if (!string.IsNullOrEmpty(mergedTags))
                            mergedTags = "\n<div style=\"font-size: 90%;\">" + ResourceManager.GetString("TagListTitle") + mergedTags + "</div>";

                        if (!string.IsNullOrEmpty(TitleCssClass))
                            titleCss = "class=\"" + TitleCssClass + "\"";

                        // With the default tag and no CSS class this yields "<h2 >title</h2>",
                        // followed by the tag block if any, a newline and the merged body.
                        items = string.Format("<{1} {2}>{0}</{1}>{4}\n{3}", mergedTitle, titleTag, titleCss, mergedBody, mergedTags);
                    }
                }

                if (items == null)
                    items = string.Empty;

                return items;
            }

            // Also updates the literal when BindDefaultContent has already created it, so a later
            // assignment still reaches the rendered output.
            set
            {

                ViewState["Text"] = value;

                if (_literal != null)
                    _literal.Text = value;
            }
        }

        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {

            // The literal is kept in a field so the Text setter can update it.
            _literal = new LiteralControl(this.Text);
            control.Controls.Add(_literal);

        }

    }

}
