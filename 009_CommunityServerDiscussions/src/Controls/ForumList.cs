/*
 * Renders forums as a templated list of links to each forum's home page. DataSource either takes
 * an explicit List<Section> or builds one on first read from the page context. With a current
 * forum it lists that forum's children. Inside a hub with no current forum it lists nothing, and
 * otherwise it lists top-level forums, narrowed to the current group if there is one. An optional
 * ForumQuery child can adjust that query, replace the fetch and feed a pager; a page change clears
 * the implicit list so it is queried again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
    public class ForumList : PreTemplatedListBase
    {
        private ForumQuery _queryOverrides = null;
        private bool _isImplicitDataSource = true;

        private List<Section> _sections;

        /// <summary>
		/// This Control's instance of a ForumQuery, used to override default ForumQuery behavior.
		/// </summary>
		[
		PersistenceMode(PersistenceMode.InnerProperty),
        Browsable(false),
		DefaultValue(null),
		Description("Overrides from the default implicit query")
		]
		public virtual ForumQuery QueryOverrides
		{
			get {return this._queryOverrides;}
			set
			{
				// The old override control is removed before the new one is added, so a replaced
				// override does not stay in the control tree.
				if(this._queryOverrides != null) this.Controls.Remove(this._queryOverrides);
				this._queryOverrides = value;
				if(this._queryOverrides != null) this.Controls.Add(this._queryOverrides);
			}
		}

        /// <summary>
        /// Adds the query override control if it is defined.
        /// </summary>
        protected override void AddPropertyControls(bool dataBinding)
        {
            if (QueryOverrides != null)
            {
                this.Controls.Add(QueryOverrides);
            }
            base.AddPropertyControls(dataBinding);
        }

        public override object DataSource
        {
            get
            {
                // The query runs only while _sections is null. Setting DataSource to null, as
                // FlagForDataBinding does, makes the next read build the list again.
                if (_sections == null)
                {
                    CSContext cntx = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

                    ForumSectionQuery sectionQuery = new ForumSectionQuery();
                    sectionQuery.ApplicationType = ApplicationType.Forum;
                    Group group = ForumControlUtility.Instance().GetCurrentGroup(this);
                    if (group != null)
                    {
                        sectionQuery.GroupID = group.GroupID;
                    }

                    // A current forum takes priority and limits the list to its child sections.
                    // The hub check applies only when there is no forum.
                    Forum currentForum = ForumControlUtility.Instance().GetCurrentForum(this);
                    if (currentForum != null)
                    {
                        sectionQuery.ParentSectionID = currentForum.SectionID;
                    }
                    else if (ForumControlUtility.Instance().GetCurrentHub(this) != null)
                    {
                        // we don't want to res the forum list when there is a hub context
                        _sections = new List<Section>();
                        // The empty list is cached in _sections, so later reads also return it
                        // until DataSource is reset.
                        return _sections;
                    }
                    else
                    {
                        sectionQuery.ParentSectionID = 0;
                    }

                    // Overrides are applied after the group and parent fields are set from the
                    // context.
                    if (QueryOverrides != null)
                        QueryOverrides.ApplyQueryOverrides(sectionQuery);

                    int TotalRecords = 0;
                    // A custom query implementation replaces the GetForums call entirely.
                    // TotalRecords comes from whichever path runs and is handed to the pager
                    // below.
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                    {
                        _sections = QueryOverrides.QueryImplementation.GetQueryResults<Section>(sectionQuery, out TotalRecords);
                    }
                    else
                    {
                        // The forums are copied into a List<Section>, so both fetch paths leave
                        // _sections as the same type that the setter accepts.
                        PagedSet<Forum> forums = Forums.GetForums(sectionQuery, cntx, true, false);
                        if (forums != null)
                        {
                            TotalRecords = forums.TotalItems;
                            _sections = new List<Section>();
                            foreach (Forum forum in forums.Items)
                                _sections.Add(forum);
                        }
                    }

                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        // The pager takes its index and size from sectionQuery after the overrides
                        // were applied, so it reflects the paging that was actually queried.
                        this.QueryOverrides.Pager.PageIndex = sectionQuery.PageIndex;
                        this.QueryOverrides.Pager.PageSize = sectionQuery.PageSize;
                        this.QueryOverrides.Pager.TotalRecords = TotalRecords;
                        this.QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
                        this.QueryOverrides.Pager.DataBind();
                    }
                }

                // always remove inactive sections
                List<Section> toRemove = new List<Section>();
                // This filter runs on every read, including lists given through the setter, so a
                // caller's list is changed in place.
                foreach (Section section in _sections)
                {
                    if (!section.IsActive)
                    {
                        toRemove.Add(section);
                    }
                }
                // Removal happens in a second loop because removing from a List<T> while
                // enumerating it with foreach throws InvalidOperationException.
                foreach (Section section in toRemove)
                {
                    _sections.Remove(section);
                }

                return _sections;
            }
            set
            {
                // Only a List<Section> or null is accepted. An explicit list turns off implicit
                // mode, so pager changes leave it alone. Null clears the cache and restores
                // implicit querying. Any other type throws.
                List<Section> fSections = value as List<Section>;
                if (fSections != null)
                {
                    _sections = fSections;
                    this._isImplicitDataSource = false;
                    this.RequiresDataBinding = true;
                    this.OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    _sections = null;
                    this._isImplicitDataSource = true;
                    this.OnDataPropertyChanged();
                    this.RequiresDataBinding = true;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid List<Section> object");
            }
        }

        public override void FlagForDataBinding()
        {
            // Clearing DataSource first means the next read re-runs the query rather than reusing
            // the cached list.
            this.DataSource = null;
            base.FlagForDataBinding();
        }

        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // Only an implicitly built list is re-queried for the new page. A caller-supplied list
            // is left as given.
            if (this._isImplicitDataSource)
                this.FlagForDataBinding();
        }

        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            // Data items that are not a Forum get no default content.
            Forum forum = dataItemContainer.DataItem as Forum;

            if (forum != null)
            {
                ForumData forumLink = new ForumData();
                forumLink.DataSource = forum;
                forumLink.Text = forum.Name;
                forumLink.LinkTo = ForumLinkTo.HomePage;
                listItem.Controls.Add(forumLink);
            }
        }
    }
}
