/*
 * Templated list of hubs. Unless given a section list, it builds a hub section query from the
 * current group and parent hub, applies any query overrides, and caches the result until the data
 * source is cleared. Results come from the overrides' own query implementation when present,
 * otherwise from the hub store with each Hub added as a Section. A pager in the overrides receives
 * index, size and total, and page changes reload only the implicit source. Items without a
 * template show the hub name linked to its home page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
	public class HubList : PreTemplatedListBase
	{
	    /// <summary>
		/// The current overriden query for the SectionQuery
		/// </summary>
		private CommunityServer.Controls.SectionQuery _queryOverrides;

        /// <summary>
        /// The collection of sections bound to the list
        /// </summary>
        private List<Section> _sections;

        /// <summary>
        /// Defines whether or not the datasource reflects a selected value
        /// </summary>
        private bool _isImplicitDataSource = true;

		/// <summary>
		/// A strongly typed object defining an Section
		/// </summary>
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		DefaultValue(null),
		Browsable(false),
		Description("Overrides from the default implicit query")
		]
		public virtual CommunityServer.Controls.SectionQuery QueryOverrides
		{
			get { return _queryOverrides; }
			// The old overrides control is removed from the children before the new one is added,
			// keeping a single overrides child.
			set
			{
				if (_queryOverrides != null)
					this.Controls.Remove(_queryOverrides);

				_queryOverrides = value;

				if (_queryOverrides != null)
					this.Controls.Add(_queryOverrides);
			}
		}

		/// <summary>
		/// Re-adds the query overrides as a child on each property-control rebuild, before the base
		/// adds its own.
		/// </summary>
		protected override void AddPropertyControls(bool dataBinding)
		{
			if (QueryOverrides != null)
				this.Controls.Add(QueryOverrides);

			base.AddPropertyControls(dataBinding);
		}

        #region DataSource
        /// <summary>
        /// Provide access to setting the datasource
        /// </summary>
        public override Object DataSource
        {
            get
            {
                // The list is built only while _sections is null; the setter and
                // FlagForDataBinding clear it to force a rebuild.
                if (_sections == null)
                {
                    CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(Page);

                    CommunityServer.Components.SectionQuery query = new CommunityServer.Components.SectionQuery();
                    // Limits the query to hub sections. A current group narrows it to that group,
                    // and a current parent hub supplies its section id.
                    query.ApplicationType = ApplicationType.Hub;

                    Group group = HubControlUtility.Instance().GetCurrentGroup(this);

                    if(group != null)
                        query.GroupID = group.GroupID;

                        Hub parentHub = HubControlUtility.Instance().GetCurrentHub(this);
                    if (parentHub != null)
                        query.SectionID = parentHub.SectionID;
                            
                    // Non-public hubs are included. Overrides are applied after these defaults, so
                    // any value they set replaces the default.
                    query.OnlyPublic = false;

                    if (QueryOverrides != null)
                        QueryOverrides.ApplyQueryOverrides(query);

                    int totalRecords;
                    // Each branch assigns totalRecords, which the pager below reads.
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                    {
                        _sections = QueryOverrides.QueryImplementation.GetQueryResults<Section>(query, out totalRecords);
                    }
                    else
                    {
                        // The hubs are copied into a List<Section> so both branches produce the
                        // list type the setter accepts.
                        PagedSet<Hub> hubs = CommunityServer.Hubs.Components.Hubs.GetHubs(query, csContext, true, false);
                        _sections = new List<Section>();
                        foreach (Hub hub in hubs.Items)
                            _sections.Add(hub);

                        totalRecords = hubs.TotalItems;
                    }

                    if (QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        // Index and size are read back from the query after the overrides ran; the
                        // total comes from whichever branch produced the list.
                        QueryOverrides.Pager.PageIndex = query.PageIndex;
                        QueryOverrides.Pager.PageSize = query.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalRecords;

                        // Page changes go to PageIndexChanged, which reloads only when the list
                        // was not assigned explicitly.
                        QueryOverrides.Pager.OnPageIndexChanged += new CommunityServer.Controls.PagerEventHandler(PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
                    }
                }
                return _sections;
            }
            set
            {
                // A section list marks the source explicit. Null returns to the implicit query.
                // Both request a rebind. Any other type throws; a List<Hub> is not a
                // List<Section>, so it throws too.
                if (value is List<Section>)
                {
                    _sections = value as List<Section>;
                    _isImplicitDataSource = false;
                    RequiresDataBinding = true;
                    OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    _sections = null;
                    _isImplicitDataSource = true;
                    OnDataPropertyChanged();
                    RequiresDataBinding = true;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid List<Section> object");
            }
        }

        /// <summary>
        /// Provide a way for the child controls to force a refresh the datasource
        /// </summary>
        public override void FlagForDataBinding()
        {
            // Going through the setter clears the cache and restores the implicit flag before the
            // base marks the list for binding.
            DataSource = null;
            base.FlagForDataBinding();
        }
        #endregion

        /// <summary>
        /// Update the data belonging to the HubList when the pager's index changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // An explicitly assigned list is kept as it is when the page changes.
            if (_isImplicitDataSource)
                FlagForDataBinding();
        }
        #region Data binding
        /// <summary>
        /// Create the default item based across the user controls
        /// </summary>
        /// <param name="listItem">the list item container for the content</param>
        /// <param name="dataItemContainer">the container for the default content</param>
        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            //defines the data to be displayed
            CommunityServer.Hubs.Components.Hub hub = dataItemContainer.DataItem as CommunityServer.Hubs.Components.Hub;
            // Data items that are not Hub objects get no default content.
            if (hub != null)
            {
                // The default display is a HubData control bound to the hub, showing its name and
                // linking to its home page.
                HubData defaultDisplay = new HubData();

                defaultDisplay.DataSource = hub;
                defaultDisplay.Text = hub.Name;
                defaultDisplay.LinkTo = HubLinkTo.HomePage;

                listItem.Controls.Add(defaultDisplay);
            }
        }
        #endregion

    }
}
