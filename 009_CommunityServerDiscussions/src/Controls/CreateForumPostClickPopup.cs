using System;
using System.Collections.Generic;
using System.Web.UI;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;
using System.Text;
using CommunityServer.Controls;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// Builds a popup that lists forum groups and their nested forums, linking each forum where the
    /// user may create posts. Only branches containing one of the top forums from the query are
    /// shown.
    /// </summary>
    public class CreateForumPostClickPopup : ClickPopupBase
    {
        #region Properties
        /// <summary>
        /// Gets or sets the number of forums to display for the popup. This number does not include subforums
        /// </summary>
        /// <value>The number of forums to display.</value>
        public int MaximumNumberOfForums
        {
            // This defaults to 20 when unset. It sets the query page size, so it limits only the
            // top-level matching set, not the nested forums shown as tree context.
            get { return (int) (ViewState["MaximumNumberOfForums"] ?? 20); }
            set { ViewState["MaximumNumberOfForums"] = value; }
        }

        /// <summary>
        /// Gets or sets the CSS class to use for the list generated to show the list of forums
        /// </summary>
        /// <value>The CSS class for the list.</value>
        public string ListCssClass
        {
            get { return (string) ViewState["ListCssClass"] ?? string.Empty; }
            set
            {
                ViewState["ListCssClass"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the CSS class a wrapping div for the popup.
        /// </summary>
        /// <value>The CSS class for the popup.</value>
        public string PopupCssClass
        {
            get { return (string) ViewState["PopupCssClass"] ?? string.Empty; }
            set { ViewState["PopupCssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets the CSS class a wrapping div around the list.
        /// </summary>
        /// <value>The CSS class of the wrapping div.</value>
        public string PopupListWrapperCssClass
        {
            get { return (string) ViewState["PopupListWrapperCssClass"] ?? string.Empty; }
            set { ViewState["PopupListWrapperCssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets the text for the popup activation link.
        /// </summary>
        /// <value>The text.</value>
        public string PopupActivatorText
        {
            // When unset this falls back to the Button_NewPost resource. A set
            // PopupActivatorResourceName still wins over this text when the activator is bound.
            get { return (string) ViewState["PopupActivatorText"] ?? ResourceManager.GetString("Button_NewPost"); }
            set { ViewState["PopupActivatorText"] = value; }
        }

        /// <summary>
        /// Gets or sets the resource name for the text field for the activator.
        /// </summary>
        /// <value>The activator's resource name.</value>
        public string PopupActivatorResourceName
        {
            get { return (string) ViewState["PopupActivatorResourceName"] ?? string.Empty; }
            set { ViewState["PopupActivatorResourceName"] = value; }
        }

        /// <summary>
        /// Gets or sets the resource file for the text for the activator.
        /// </summary>
        /// <value>The resource file for the text of the activator.</value>
        public string PopupActivatorResourceFile
        {
            get { return (string) ViewState["PopupActivatorResourceFile"] ?? string.Empty; }
            set { ViewState["PopupActivatorResourceFile"] = value; }
        }

        /// <summary>
        /// Gets or sets the CSS class for the header that gets dispolayed.
        /// </summary>
        /// <value>The CSS class for the header.</value>
        public string PopupHeaderCssClass
        {
            get { return (string) ViewState["PopupHeaderCssClass"] ?? string.Empty; }
            set { ViewState["PopupHeaderCssClass"] = value; }
        }

        /// <summary>
        /// Gets or sets the text content for the popup header. Takes presidence over 
        /// <see cref="CreateForumPostClickPopup.PopupHeaderResourceName"/> and
        /// <see cref="CreateForumPostClickPopup.PopupHeaderResourceFile"/>.
        /// </summary>
        /// <value>The text of the popup header.</value>
        public string PopupHeaderText
        {
            get { return (string) ViewState["PopupHeaderText"] ?? string.Empty; }
            set { ViewState["PopupHeaderText"] = value; }
        }

        /// <summary>
        /// Gets or sets the resource name for the text for the popup header.
        /// </summary>
        /// <value>The resource name for the popup header.</value>
        public string PopupHeaderResourceName
        {
            get { return (string) ViewState["PopupHeaderResourceName"] ?? string.Empty; }
            set { ViewState["PopupHeaderResourceName"] = value; }
        }

        /// <summary>
        /// Gets or sets the resource file for the text for the popup header.
        /// </summary>
        /// <value>The resource file for text for the popup header.</value>
        public string PopupHeaderResourceFile
        {
            get { return (string) ViewState["PopupHeaderResourceFile"] ?? string.Empty; }
            set { ViewState["PopupHeaderResourceFile"] = value; }
        }
        #endregion

        #region spacer
        /// <summary>
        /// Binds the default popup activator.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="dataItemContainer">The data item container.</param>
        protected override void BindDefaultPopupActivator(Control control, IDataItemContainer dataItemContainer)
        {
            // A resource name takes precedence over PopupActivatorText.
            if (!string.IsNullOrEmpty(PopupActivatorResourceName))
            {
                control.Controls.Add(new LiteralControl(ResourceManager.GetString(PopupActivatorResourceName,
                                                                                  PopupActivatorResourceFile)));
            }
            else
            {
                control.Controls.Add(new LiteralControl(PopupActivatorText));
            }
        }
        #endregion

        #region spacer
        /// <summary>
        /// Binds the default popup content.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="dataItemContainer">The data item container.</param>
        protected override void BindDefaultPopupContent(Control control, IDataItemContainer dataItemContainer)
        {
            CommunityServer.Components.SectionQuery query = new CommunityServer.Components.SectionQuery();
            query.ApplicationType = ApplicationType.Forum;
            query.Permission = Permission.CreatePosts;
            // Forums are ranked by total posts in descending order, and the first page forms the
            // set that decides which branches appear.
            query.PageSize = MaximumNumberOfForums;
            query.SectionSortBy = SectionSortBy.TotalPostsAll;
            query.SortOrder = SortOrder.Descending;
            query.PageIndex = 0;

            Group currentGroup = ForumControlUtility.Instance().GetCurrentGroup(this);
            if (currentGroup != null)
            {
                query.GroupID = currentGroup.GroupID;
            }

            CSContext context = CSContext.Current;

            // With no forum the user can post to, the whole popup is hidden instead of rendered
            // empty.
            PagedSet<Forum> forums = Forums.GetForums(query, context, true, false);
            if (forums == null || forums.Items.Count < 1)
            {
                AutomatedVisible = false;
                return;
            }
            
            List<Section> sections = new List<Section>();
            foreach (Forum forum in forums.Items)
            {
                sections.Add(forum);
            }
            // SectionSet exposes the forums as a dictionary keyed by section ID, which AddForums
            // uses for membership checks.
            SectionSet set = new SectionSet(sections);

            StringBuilder content = new StringBuilder();
            content.Append("<div");
            if (!string.IsNullOrEmpty(PopupCssClass))
            {
                content.Append(" class=\"");
                content.Append(PopupCssClass);
                content.Append("\"");
            }
            content.Append(">");

            // The header renders only if a resource name or literal text is set, and the resource
            // name wins when both are present.
            if (!string.IsNullOrEmpty(PopupHeaderResourceName) || !string.IsNullOrEmpty(PopupHeaderText))
            {
                content.Append("<div");
                if (!string.IsNullOrEmpty(PopupHeaderCssClass))
                {
                    content.Append(" class=\"");
                    content.Append(PopupHeaderCssClass);
                    content.Append("\"");
                }
                content.Append(">");

                if (!string.IsNullOrEmpty(PopupHeaderResourceName))
                {
                    content.Append(ResourceManager.GetString(PopupHeaderResourceName, PopupHeaderResourceFile));
                }
                else
                {
                    content.Append(PopupHeaderText);
                }

                content.Append("</div>");
            }

            content.Append("<div");
            if (!string.IsNullOrEmpty(PopupListWrapperCssClass))
            {
                content.Append(" class=\"");
                content.Append(PopupListWrapperCssClass);
                content.Append("\"");
            }
            content.Append(">");

            content.Append("<ul");
            if (!string.IsNullOrEmpty(ListCssClass))
            {
                content.Append(" class=\"");
                content.Append(ListCssClass);
                content.Append("\"");
            }
            content.Append(">");

            foreach (Group group in ForumGroups.GetForumGroups(true))
            {
                // Each group is built in its own buffer and appended only when AddForums reports a
                // matching forum, so groups without one leave no empty item.
                StringBuilder groupContent = new StringBuilder();
                groupContent.Append("<li>");
                groupContent.Append(group.Name);
                groupContent.Append("<ul");
                if (!string.IsNullOrEmpty(ListCssClass))
                {
                    groupContent.Append(" class=\"");
                    groupContent.Append(ListCssClass);
                    groupContent.Append("\"");
                }
                groupContent.Append(">");

                // The sectionID of -1 tells AddForums to start from the group's top-level forums.
                if (AddForums(group.GroupID, -1, groupContent, set.Sections,context.User))
                {
                    groupContent.Append("</ul>");
                    content.Append(groupContent.ToString());
                }
            }
            // This closes the outer list, the list wrapper div and the popup div, in that order.
            content.Append("</ul></div></div>");

            control.Controls.Add(new LiteralControl(content.ToString()));
        }
        #endregion

        #region spacer
        /// <summary>
        /// Adds the forums.
        /// </summary>
        /// <param name="groupID">The group ID.</param>
        /// <param name="sectionID">The section ID.</param>
        /// <param name="html">The html.</param>
        /// <param name="sectionsToInclude">The sections to include.</param>
        /// <param name="user">The user.</param>
        private bool AddForums(int groupID, int sectionID, StringBuilder html, Dictionary<int, Section> sectionsToInclude, User user)
        {
            // Recursive step. A positive sectionID walks that forum's children, otherwise the
            // group's top forums; both are sorted by SortOrder ascending. It returns true if any
            // forum in this subtree is in sectionsToInclude.
            List<Section> sectionsToIterate = null;
            if(sectionID > 0)
            {
                //load child sections
                sectionsToIterate = new List<Section>(Forums.GetForum(sectionID).Sections);
                sectionsToIterate.Sort(new SectionSorter(SectionSortBy.SortOrder, SortOrder.Ascending));
            }
            else
            {
                //load the top section in the group
                var forums = Forums.GetForumsByForumGroupID(groupID);
                if (forums != null)
                {
                    sectionsToIterate = new List<Section>();
                    foreach (var forum in forums.Items)
                    {
                        sectionsToIterate.Add(forum);
                    }
                    sectionsToIterate.Sort(new SectionSorter(SectionSortBy.SortOrder, SortOrder.Ascending));
                }
            }
            
            if(sectionsToIterate == null || sectionsToIterate.Count == 0)
                return false;

            bool requiredSection = false;
            foreach (Forum s in sectionsToIterate)
            {
                var content = new StringBuilder();
                bool addingThisSection = false;
                
                // A forum is emitted when it is in the include set or has an included descendant;
                // other forums are built and then discarded.
                if(sectionsToInclude.ContainsKey(s.SectionID))
                {
                    requiredSection = true;
                    addingThisSection = true;
                }

                content.Append("<li>");

                // Forums without CreatePosts permission still appear as plain text so that an
                // included child keeps its parent path visible.
                if (Permissions.ValidatePermissions(s, Permission.CreatePosts, user))
                {
                    content.Append("<a href=\"");
                    // The URL is HTML-encoded for the attribute. The forum name is written as it
                    // stands.
                    content.Append(Globals.HtmlEncode(ForumUrls.Instance().PostCreate(s.SectionID)));
                    content.Append("\">");
                    content.Append(s.Name);
                    content.Append("</a>");
                }
                else
                {
                    content.Append(s.Name);
                }

                if(s.Sections.Count > 0)
                {
                    content.Append("<ul");
                    if (!string.IsNullOrEmpty(ListCssClass))
                    {
                        content.Append(" class=\"");
                        content.Append(ListCssClass);
                        content.Append("\"");
                    }
                    content.Append(">");
                    
                    if (AddForums(s.GroupID, s.SectionID, content, sectionsToInclude,user))
                    {
                        requiredSection = true;
                        addingThisSection = true;
                    }


                    // The child list is closed even when no child matched, so an included forum
                    // with children can render an empty nested list.
                    content.Append("</ul>");
                }

                if(addingThisSection)
                {
                    content.Append("</li>");
                    html.Append(content.ToString());
                }
            }

            return requiredSection;
        }
        #endregion
    }
}
