/*
 * Lists wiki pages in a templated control, filling it from an implicit query on the current wiki
 * that a nested PageQuery control can override. The DataSource getter runs the query once and
 * caches the list. Assigning null or calling FlagForDataBinding clears the cache, so the next read
 * queries again. When the overrides supply a pager, it is set up from the query, and its page
 * change re-queries only for implicit data. By default each item renders as a PageData link to its
 * page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.Wikis.Controls
{
	public class PageList : PreTemplatedListBase
	{
		private PageQuery _queryOverrides;

		[Description("Overrides from the default implicit query")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		public virtual PageQuery QueryOverrides
		{
			get
			{
				return _queryOverrides;
			}
			set
			{
				// Keeps the child tree in step: the old overrides control is removed before the
				// new one is added, so at most one of them is a child.
				if (_queryOverrides != null)
					base.Controls.Remove(_queryOverrides);
				_queryOverrides = value;
				if (_queryOverrides != null)
					base.Controls.Add(_queryOverrides);
			}
		}

		protected override void AddPropertyControls(bool dataBinding)
		{
			// Re-adds the overrides control ahead of the base controls whenever property controls
			// are rebuilt.
			if (QueryOverrides != null)
				base.Controls.Add(QueryOverrides);

			base.AddPropertyControls(dataBinding);
		}

		private List<Page> _wikiPages;
		/// <summary>
		/// True while the list comes from the query; false once a caller assigns a list, which
		/// stops pager changes from re-querying.
		/// </summary>
		private bool _isImplicitDataSource = true;

		public override Object DataSource
		{
			get
			{
				// Null means not yet loaded; an empty list is cached too, so an empty result is
				// not queried again until the cache is reset.
				if (_wikiPages == null)
				{
					CSContext context = WikiControlUtility.Instance().GetCurrentCSContext(Page);

					int totalRecords = 0;
					//find default implicit query
                    Components.PageQuery query = new Components.PageQuery();
                    Components.Wiki currentWiki = WikiControlUtility.Instance().GetCurrentWiki(this);
					// Inside a hub with no current wiki, the list is empty and no query runs. With
					// neither a wiki nor a hub, WikiID stays -1 and currentWiki stays null.
					if (currentWiki != null)
					{
                        query.WikiID = currentWiki.ID;
					}
					else if (WikiControlUtility.Instance().GetCurrentHub(this) != null)
					{
						_wikiPages = new List<Page>();
						return _wikiPages;
					}

					// Overrides are applied on top of the defaults before any branch reads the
					// query.
					if (QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(query);

					// A custom query implementation replaces every built-in lookup and reports the
					// total itself.
					if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
					{
						_wikiPages = QueryOverrides.QueryImplementation.GetQueryResults<Page>(query, out totalRecords);
					}
					else
					{
                        // Whenever WikiID is positive, the wiki is reloaded by that ID, so an
                        // overridden WikiID takes effect in the lookups below.
                        if(query.WikiID > 0)
                        {
                            currentWiki = Components.Wikis.GetWiki(query.WikiID);
                        }

                        PagedSet<Page> pp = null;
                        // When unpublished pages are included, a single lookup is used and query
                        // type, author and tags are not applied.
                        if (query.PublishedOnly == false)
                        {
                            pp = Components.Wikis.GetPages(currentWiki, query.PageIndex, query.PageSize);
                        }
                        else
                        {
                            // AuthorUserID -1 means no author filter; the extra true or false
                            // argument is what separates the New and Updated cases.
                            switch (query.QueryType)
                            {
                                case PageQueryType.All:
                                    if (query.AuthorUserID == -1)
                                    {
                                        pp = Components.Wikis.GetPages(currentWiki, true, query.PageIndex, query.PageSize);
                                    }
                                    else
                                    {
                                        pp = Components.Wikis.GetPages(currentWiki, true, query.PageIndex, query.PageSize, query.AuthorUserID);
                                    }
                                    break;
                                case PageQueryType.New:
                                    if (query.AuthorUserID == -1)
                                    {
                                        pp = Components.Wikis.GetPages(currentWiki, true, query.PageIndex, query.PageSize, true);
                                    }
                                    else
                                    {
                                        pp = Components.Wikis.GetPages(currentWiki, true, query.PageIndex, query.PageSize, true, query.AuthorUserID);
                                    }
                                    break;
                                case PageQueryType.Updated:
                                    if (query.AuthorUserID == -1)
                                    {
                                        pp = Components.Wikis.GetPages(currentWiki, true, query.PageIndex, query.PageSize, false);
                                    }
                                    else
                                    {
                                        pp = Components.Wikis.GetPages(currentWiki, true, query.PageIndex, query.PageSize, false, query.AuthorUserID);
                                    }
                                    break;
                                case PageQueryType.AllByTags:
                                    // Tags come from the query first, then from the current
                                    // request's tags. With none, pp stays null and the list is
                                    // empty; without a current wiki, the overload that takes no
                                    // wiki is used.
                                    string[] tags = query.Tags;

                                    if(tags == null || tags.Length == 0)
                                        tags = WikiControlUtility.Instance().GetCurrentTags(this); 

                                    if(tags != null && tags.Length > 0 && currentWiki != null)
                                    {
                                        pp = Components.Wikis.GetPages(currentWiki, tags, query.LogicallyOrTags, query.PageIndex, query.PageSize);
                                    }
                                    else if(tags != null && tags.Length > 0)
                                    {
                                        pp = Components.Wikis.GetPages(tags, query.LogicallyOrTags, query.PageIndex, query.PageSize);
                                    }
                                    break;
                            }
                        }

						_wikiPages = new List<Page>();
                        // totalRecords stays 0 for an empty or missing result.
                        if (pp != null && pp.Items.Count > 0)
                        {
                            totalRecords = pp.TotalItems;
                            foreach (Page page in pp.Items)
							{
								_wikiPages.Add(page);
							}
						}                        
					}

					if (QueryOverrides != null && QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
						QueryOverrides.Pager.DataBind();
					}
				}

				return _wikiPages;
			}
			set
			{
				// An assigned list is used as is and marks the source explicit, while null
				// restores implicit loading. Anything else, including other page collections,
				// throws.
				if (value is List<Page>)
				{
					_wikiPages = value as List<Page>;
					_isImplicitDataSource = false;

					//we will bind to the event in DataBind, so flag.
					this.RequiresDataBinding = true;
					this.OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_wikiPages = null;
					_isImplicitDataSource = true;

					this.OnDataPropertyChanged();
					//we will bind to the event in DataBind, so flag.
					this.RequiresDataBinding = true;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<Page> object");
				}
			}
		}

		/// <summary>
		/// Clearing DataSource first makes the next read run the query again.
		/// </summary>
		public override void FlagForDataBinding()
		{
			this.DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// Assigned lists are left untouched when the pager moves, since a re-query would
			// replace them.
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		/// <summary>
		/// Items that are not Page objects get no default content.
		/// </summary>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			// by default, the dataItem is an Page, as that is the type of data that comes from the DataSource property.
			Page page = dataItemContainer.DataItem as Page;


			if (page != null)
			{
				PageData pageDataLink = new PageData();
				pageDataLink.DataSource = page;
				pageDataLink.Text = page.Title;
				pageDataLink.LinkTo = PageLinkTo.Page;
				// we need to load the PageDataLink into the ItemTemplate so it will render
				listItem.Controls.Add(pageDataLink);
			}
		}
	}
}
