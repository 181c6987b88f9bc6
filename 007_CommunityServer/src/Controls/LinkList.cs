/*
 * Lists the links of the current link category, one LinkData per link. When no list is assigned,
 * DataSource builds one lazily from the category and filters it with a query shaped by
 * QueryOverrides. It also passes the resulting page index, size and total to the override's pager.
 * A pager page change clears the cached list so the next read re-queries, but only while the list
 * is implicit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Summary description for LinkList.
	/// </summary>
	public class LinkList : PreTemplatedListBase
	{
		#region Declarations
		/// <summary>
		/// True while the links come from the current category rather than from an assigned list.
		/// It decides whether a pager change may re-query.
		/// </summary>
		bool _isImplicitDataSource = true;
		#endregion

		#region Properties

		LinkQuery _queryOverrides = null;
		/// <summary>
		/// Overrides the default query used to obtain the current link category's links
		/// </summary>
		[DefaultValue(null), Browsable(false),
		Description("Overrides from the default implicit query")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual LinkQuery QueryOverrides
		{
			get { return _queryOverrides; }
			set
			{
				if (_queryOverrides != null)
					this.Controls.Remove(_queryOverrides);
				_queryOverrides = value;
				if (_queryOverrides != null)
					this.Controls.Add(_queryOverrides);
			}
		}

		#region Implement IDataBindingSource

		List<Link> _links = null;

		public override object DataSource
		{
			get
			{
				if (_links == null)
				{
					// Without a current category the getter returns null and tries again on the
					// next read.
					LinkCategory category = CSControlUtility.Instance().GetCurrentLinkCategory(this);
					if (category != null)
					{
						// Links already loaded on the category are reused. An empty or missing
						// collection falls back to a fetch by category ID.
						if (category.Links != null && category.Links.Count > 0)
							_links = category.Links;
						else
							_links = CommunityServer.Components.Links.GetLinks(category.LinkCategoryID);

						// A fresh default query is built on each rebuild and adjusted only by the
						// overrides.
						var query = new CommunityServer.Components.LinkQuery();

						if (QueryOverrides != null)
							QueryOverrides.ApplyQueryOverrides(query);

						int totalRecords = 0;
						// Filter narrows the list and reports the unpaged total through
						// totalRecords, which the pager needs for its page count.
						_links = CommunityServer.Components.Links.Filter(_links, query, ref totalRecords); 

						if (QueryOverrides != null)
						{
							if (QueryOverrides.Pager != null)
							{
								QueryOverrides.Pager.PageIndex = query.PageIndex;
								QueryOverrides.Pager.PageSize = query.PageSize;
								QueryOverrides.Pager.TotalRecords = totalRecords;
								// The pager is told about the query's page state, and its
								// page-change event is routed back so the list can be rebuilt.
								QueryOverrides.Pager.OnPageIndexChanged += this.PageIndexChanged;
								QueryOverrides.Pager.DataBind();
							}
						}
					}
				}
				return _links;
			}
			set
			{
				if (value is List<Link>)
				{
					_links = value as List<Link>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_links = null;
					// Assigning null restores the implicit, category-based source and clears the
					// cache so the next read rebuilds it.
					_isImplicitDataSource = true;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else
					throw new InvalidCastException("DataSource must be a valid List<Link> object");
			}
		}

		public override void FlagForDataBinding()
		{
			// Clearing DataSource drops the cached list and switches back to the implicit source
			// before the base class marks the list for binding.
			DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// An assigned list cannot be re-queried for another page, so only an implicit source
			// is rebuilt.
			if (this._isImplicitDataSource)
				this.FlagForDataBinding();
		}
		#endregion
		#endregion


		#region PreTemplatedListBase implementation
		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			Link link = dataItemContainer.DataItem as Link;
			// Items that are not Link objects produce no content.
			if (link != null)
			{
				LinkData ld = new LinkData();
				ld.LinkTo = LinkLinkTo.Url;
				ld.Text = link.Title;

				listItem.Controls.Add(ld);
			}

		}
		#endregion
	}
}
