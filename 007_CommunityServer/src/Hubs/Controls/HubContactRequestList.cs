using System.ComponentModel;
using System.Security;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;

using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
	/// <summary>
	/// A pretemplated list control that renders <see cref="HubContactRequest"/> objects
	/// </summary>
	public class HubContactRequestList : PreTemplatedListBase
	{
        /// <summary>
        /// The override query is kept as a child control, so its declared settings and pager take
        /// part in the page's control tree.
        /// </summary>
        private HubContactRequestQuery _queryOverrides;
        private bool _isImplicitDataSource = true;
        private List<HubContactRequest> _contactRequests;

        /// <summary>
        /// Overrides the default query for fetching hub contact requests
        /// </summary>
        [
        Description("Overrides from the default implicit query"),
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Browsable(false)
        ]
        public virtual HubContactRequestQuery QueryOverrides
        {
            get { return _queryOverrides; }
            set
            {
                // The previous override control is removed first, so the tree never holds two of
                // them.
                if (_queryOverrides != null)
                    Controls.Remove(_queryOverrides);

                _queryOverrides = value;

                if (_queryOverrides != null)
                    Controls.Add(_queryOverrides);
            }
        }

        
        /// <summary>
        /// Responsible for determining which control programmatically added to the
        /// child control collection. Additional controls that need to be added to the child
        /// control collection need to be added here.
        /// </summary>
        protected override void AddPropertyControls(bool dataBinding)
        {
            // Child controls can be rebuilt, so the override control is added back each time or it
            // would drop out of the tree.
            if (QueryOverrides != null)
                Controls.Add(QueryOverrides);

            base.AddPropertyControls(dataBinding);
        }

        /// <summary>
        /// The data source that will provide the content for rendering
        /// </summary>
        /// <value></value>
        public override object DataSource
        {
            get
            {
                // The list is fetched once and cached until DataSource is set to null, which
                // FlagForDataBinding does.
                if(_contactRequests == null)
                {
                    HubControlUtility.Instance().GetCurrentCSContext(this.Page);
                    Hub hub = HubControlUtility.Instance().GetCurrentHub(this);
                    // With no current hub the list is empty and the pager is not bound.
                    if(hub == null)
                    {
                        _contactRequests = new List<HubContactRequest>();
                        return _contactRequests;
                    }

                    CommunityServer.Hubs.Components.HubContactRequestQuery query = new CommunityServer.Hubs.Components.HubContactRequestQuery();
                    query.HubId = hub.SectionID;
                    // Overrides are applied after HubId is set, so an override can replace the hub
                    // as well as paging values.
                    if(QueryOverrides != null)
                        QueryOverrides.ApplyQueryOverrides(query);

                    int totalCount = 0;
                    // A custom query implementation replaces the default fetch and supplies
                    // totalCount through its out parameter.
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                        _contactRequests = QueryOverrides.QueryImplementation.GetQueryResults<HubContactRequest>(query, out totalCount);
                    else
                    {
                        // Items are copied into a List so the getter always returns the only type
                        // the setter accepts.
                        _contactRequests = new List<HubContactRequest>();
                        PagedSet<HubContactRequest> pset = HubContactRequests.GetHubContactRequests(query);
                        foreach (HubContactRequest pin in pset.Items)
                            _contactRequests.Add(pin);

                        totalCount = pset.TotalItems;
                    }
                    
                    // The pager is bound from the query after the overrides ran, so it shows the
                    // page index and size actually used.
                    if(QueryOverrides != null && QueryOverrides.Pager != null)
                    {
                        QueryOverrides.Pager.PageIndex = query.PageIndex;
                        QueryOverrides.Pager.PageSize = query.PageSize;
                        QueryOverrides.Pager.TotalRecords = totalCount;
                        QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
                    }
                }
                return _contactRequests;
            }
            set
            {
                // An assigned list counts as an explicit source, so later page changes from the
                // pager do not refetch over it.
                if (value is List<HubContactRequest>)
                {
                    this._contactRequests = value as List<HubContactRequest>;
                    this._isImplicitDataSource = false;
                    this.RequiresDataBinding = true;
                    this.OnDataPropertyChanged();
                }
                else if (value == null)
                {
                    // Null returns to the implicit query; the next get fetches again.
                    _contactRequests = null;
                    this._isImplicitDataSource = true;
                    OnDataPropertyChanged();
                    RequiresDataBinding = true;
                }
                else
                    throw new System.InvalidCastException("DataSource must be a valid List<HubContactRequest> object");
            }
        }

        /// <summary>
        /// Requests that the control execute DataBind upon the next load.
        /// </summary>
        /// <seealso cref="DataBind"/>
        public override void FlagForDataBinding()
        {
            // Clearing the cached list is what makes the next DataSource get run the query again.
            this.DataSource = null;
            base.FlagForDataBinding();
        }


        /// <summary>
        /// Responsible for when the Pager forces a reload of data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void PageIndexChanged(IPager sender, PagerEventArgs e)
        {
            // Only the implicit source is reloaded; an assigned list is left as it is.
            if (_isImplicitDataSource)
                FlagForDataBinding();
        }

        /// <summary>
        /// Will add the wrapped content with default controls such as a <see cref="HubContactRequestData"/> control whose
        /// <see cref="HubContactRequestData.DataSource"/> is <paramref name="listItem"/>'s DataItem
        /// </summary>
        /// <param name="listItem"></param>
        /// <param name="dataItemContainer"></param>
        protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
        {
            // Items that are not contact requests produce no content.
            HubContactRequest pin = dataItemContainer.DataItem as HubContactRequest;
            if (pin != null)
            {
                HubContactRequestData hubContactRequest = new HubContactRequestData();
                hubContactRequest.DataSource = pin;
                hubContactRequest.Text = pin.Subject;
                hubContactRequest.LinkTo = HubContactRequestLinkTo.ViewContactRequest;
                listItem.Controls.Add(hubContactRequest);
            }
        }
	}
}
