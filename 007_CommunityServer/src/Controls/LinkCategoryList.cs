/*
 * Renders the current section's link categories, each as an H3 heading followed by a LinkList of
 * its links. Unless a list is assigned, reading DataSource loads the section's categories and
 * keeps only those with at least one enabled link. It then filters and pages them by the
 * QueryOverrides settings and caches the result. With no current section the list stays null.
 * Assigning null or calling FlagForDataBinding clears the cache, and a pager page change does so
 * only for the implicit source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class LinkCategoryList : PreTemplatedListBase
	{
		#region Query Properties
		private LinkCategoryQuery _queryOverrides = null;
		/// <summary>
		/// The query override object sets the properties of the LinkCategoryQuery object for this specific instance
		/// 
		/// </summary>
		[
		PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		DefaultValue(null),
		Description("Overrides from the default implicit query")
		]
		public virtual LinkCategoryQuery QueryOverrides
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
		#endregion

		#region Data Source Methods

		private List<LinkCategory> _linkCategories = null;
		private bool _isImplicitDataSource = true;

		public override Object DataSource
		{
			get
			{
				if (_linkCategories == null)
				{
					Section sec = CSControlUtility.Instance().GetCurrentSection(this);
					if(sec != null)
					{
						List<LinkCategory> allCats = LinkCategories.GetCategories(sec.SectionID, false, true, true);
						// Capacity is the unfiltered count, the most the kept list can hold.
						_linkCategories = new List<LinkCategory>(allCats.Count);
						foreach(LinkCategory myCat in allCats)
						{
							// A category is added once, at its first enabled link; the break stops
							// later enabled links from adding it again. Example: links disabled,
							// enabled, enabled add the category a single time.
							if(myCat.Links != null && myCat.Links.Count > 0)
							{
								foreach(Link myLink in myCat.Links)
								{
									if(myLink.IsEnabled)
									{
										_linkCategories.Add(myCat);
										break;
									}
								}
							}
						}

						// The query starts from its defaults, so the overrides are the only source
						// of its settings.
						CommunityServer.Components.LinkCategoryQuery query = new CommunityServer.Components.LinkCategoryQuery();
						if (QueryOverrides != null)
							QueryOverrides.ApplyQueryOverrides(query);

						int totalRecords = 0;
						// Filtering runs on the reduced list, so totalRecords counts only
						// categories that have an enabled link.
						_linkCategories = LinkCategories.Filter(_linkCategories, query, ref totalRecords);

						if (QueryOverrides != null && QueryOverrides.Pager != null)
						{
							QueryOverrides.Pager.PageIndex = query.PageIndex;
							QueryOverrides.Pager.PageSize = query.PageSize;
							QueryOverrides.Pager.TotalRecords = totalRecords;
							QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler(PageIndexChanged);
							QueryOverrides.Pager.DataBind();
						}
					}
				}

				return _linkCategories;
			}
			set
			{
				// An assigned list is explicit and survives page changes; null returns to the
				// implicit query; any other type throws.
				if (value is List<LinkCategory>)
				{
					_linkCategories = value as List<LinkCategory>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					_linkCategories = null;
					_isImplicitDataSource = true;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else
					throw new InvalidCastException("DataSource must be a valid List<LinkCategory> object");
			}
		}

		public override void FlagForDataBinding()
		{
			// Clear cached value that will be reset on next request/bind
			DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if (_isImplicitDataSource)
			{
				// Clear cached value that will be reset on next request/bind
				FlagForDataBinding();
			}
		}
		#endregion

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, System.Web.UI.IDataItemContainer dataItemContainer)
		{
			LinkCategory category = dataItemContainer.DataItem as LinkCategory;
			if (category != null)
			{
				LinkCategoryData categoryData = new LinkCategoryData();
				categoryData.Tag = WrappedControlTag.H3;
				categoryData.Text = category.Name;

				listItem.Controls.Add(categoryData);

				LinkList ll = new LinkList();
				// The nested list gets category.Links as is; disabled links are not removed here.
				ll.DataSource = category.Links;
				listItem.Controls.Add(ll);
			}
		}
	}
}
