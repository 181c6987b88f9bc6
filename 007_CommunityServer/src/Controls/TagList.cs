/*
 * Lists tags as a templated list, each item shown as a link to the contextual tag browser.
 * DataSource builds its list lazily from a TagQuery scoped to the current application type and
 * adjusted by QueryOverrides. A custom query implementation supplies the results and total if one
 * exists; otherwise tags come from the application or from aggregate tags and are paged in memory.
 * An attached pager is then synced, and its page changes clear the cache so the next read rebuilds
 * it.
 */
namespace CommunityServer.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using CommunityServer.Components;

	/// <summary>
	/// Utility for rendering builtin and standard tag lists
	/// </summary>
	public class TagList : PreTemplatedListBase
	{
		private TagQuery _queryOverrides;
		private bool _isImplicitDataSource = true;
		private List<ITag> _tags;

		/// <summary>
		/// Overrides from the default implicit query
		/// </summary>
		[
		Browsable(false),
		PersistenceMode(PersistenceMode.InnerProperty),
		DefaultValue(null),
		Description("Overrides from the default implicit query")
		]
		public virtual TagQuery QueryOverrides
		{
			get 
			{
				// The getter creates an empty override through the setter, so it never returns
				// null and the new object is added as a child control.
				if (_queryOverrides == null)
					QueryOverrides = new TagQuery();
				
				return _queryOverrides; 
			}
			set
			{
				// Swaps the child control, so only the current override object stays in Controls.
				if (_queryOverrides != null)
					Controls.Remove(_queryOverrides);

				_queryOverrides = value;

				if (_queryOverrides != null)
					Controls.Add(_queryOverrides);
			}
		}

		protected override void AddPropertyControls(bool dataBinding)
		{
			if (QueryOverrides != null)
			{
				Controls.Add(QueryOverrides);
			}

			base.AddPropertyControls(dataBinding);
		}

		/// <summary>
		/// A list of ITags
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_tags == null)
				{
					// Starts from the current application type; the overrides applied next can
					// change it and the filter and paging settings.
					CommunityServer.Components.TagQuery query = new CommunityServer.Components.TagQuery();
					query.ApplicationType = CSControlUtility.Instance().GetCurrentApplicationType(this);

					if (QueryOverrides != null)
					{
						QueryOverrides.ApplyQueryOverrides(query);
					}

                    int totalRecords;

                    // A custom implementation returns a page and its total directly, so the
                    // in-memory paging below is skipped.
                    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
                    {
                        _tags = QueryOverrides.QueryImplementation.GetQueryResults<ITag>(query, out totalRecords);
                    }
                    else
                    {
                        // An unknown application type falls back to tags across all applications,
                        // and an application without tag support yields an empty list.
                        CSApplicationData app = ApplicationSet.Applications[query.ApplicationType];
                        if (app != null)
                        {
                            if (app.SupportsTags)
                            {
                                if (query.FilterTags != null && query.FilterTags.Length > 0)
                                    _tags = new List<ITag>(app.GetTags(query.FilterTags, query.UseCurrentContext));
                                else
                                    _tags = new List<ITag>(app.GetTags(query.UseCurrentContext));
                            }
                            else
                            {
                                _tags = new List<ITag>();
                            }
                        }
                        else if (query.FilterTags != null && query.FilterTags.Length > 0)
                            _tags = new List<ITag>(AggregateTags.GetTags(query.FilterTags, query.UseCurrentContext));
                        else
                            _tags = new List<ITag>(AggregateTags.GetTags(query.UseCurrentContext));

                        totalRecords = _tags.Count;

                        // Pages in memory. With 25 tags, PageSize 10 and PageIndex 2, startIndex
                        // is 20 and length shrinks from 10 to 5. A start beyond the list, such as
                        // 50, falls back to the first page.
                        if (query.PageSize > 0 && _tags.Count > query.PageSize)
                        {
                            int startIndex = query.PageSize * query.PageIndex;
                            if (startIndex > _tags.Count)
                                startIndex = 0;
                            int length = query.PageSize;
                            if (startIndex + length > _tags.Count)
                                length = _tags.Count - startIndex;

                            _tags = _tags.GetRange(startIndex, length);
                        }
                    }

				    // Passes the query's page index, page size and total to the pager, then
				    // subscribes so a page change clears this list.
				    if (QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = QueryOverrides.PageIndex;
						QueryOverrides.Pager.PageSize = QueryOverrides.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
                        QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
					}
				}

				return _tags;
			}
			set
			{
				if (value is List<ITag>)
				{
					_tags = value as List<ITag>;

					// An explicit list turns off implicit reloading, so pager page changes no
					// longer discard it.
					_isImplicitDataSource = false;
					this.RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_tags = null;

					// Clearing the list returns to the implicit query, which the next DataSource
					// read rebuilds.
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<ITag> object");
				}
			}
		}

		public override void FlagForDataBinding()
		{
			// Clearing the cached tags here makes the next bind query again.
			DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// Only an implicit list is rebuilt on a page change; an explicitly assigned list is
			// kept.
			if (_isImplicitDataSource)
			{
				FlagForDataBinding();
			}
		}

		/// <summary>
		/// Binds a ITag to a TagData
		/// </summary>
		/// <param name="listItem"></param>
		/// <param name="dataItemContainer"></param>
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			ITag tag = dataItemContainer.DataItem as ITag;
			if (tag != null)
			{
				// Wraps each ITag in a TagData that shows the tag name and links to the contextual
				// tag browser.
				TagData data = new TagData();
				data.DataSource = tag;
				data.Text = tag.Name;
				data.LinkTo = TagLinkTo.ContextualTagBrowser;
				listItem.Controls.Add(data);
			}
		}
	}
}
