/*
 * Renders a templated list of link categories for the current weblog section, each shown by
 * default as an H3 heading followed by a LinkList of its links. Without an explicit DataSource it
 * builds the list lazily. It applies QueryOverrides to a fresh query, then either runs a custom
 * query implementation or loads the section's categories, keeps those with an enabled link and
 * filters them. A pager, when present, gets the paging values and total, and page changes clear
 * the cached list so it is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using LinkCategoryQuery = CommunityServer.Controls.LinkCategoryQuery;


namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Displays a list of links
	/// </summary>
	/// <remarks>
	/// The <see cref="LinkCategoryList"/> class is used as a means for displaying a list of links.
	/// </remarks>
	/// <example>
	/// <code>
	/// &lt;ww:LinkCategoryList runat="server"&gt;
	///		&lt;HeaderTemplate&gt;
	///			&lt;ul&gt;
	///		&lt;/HeaderTemplate&gt;
	///
	///         &lt;ItemTemplate&gt;
	///				&lt;li&gt;&lt;ww:HyperLink runat="server" /&gt;&lt;/li&gt;
	///         &lt;/ItemTemplate&gt;
	///
	///		&lt;FooterTemplate&gt;
	///			&lt;/ul&gt;
	///		&lt;/FooterTemplate&gt;
	/// &lt;/ww:LinkCategoryList&gt;
	/// </code>
	/// </example>
	public class LinkCategoryList : PreTemplatedListBase
	{
		/// <summary>
		/// Stays true until a List&lt;LinkCategory&gt; is assigned; page changes only trigger
		/// rebinding for the implicit list.
		/// </summary>
		private bool _isImplicitDataSource = true;
		private LinkCategoryQuery _queryOverrides;

		private List<LinkCategory> _linkCategories;


		/// <summary>
		/// Gets or sets the overrides from the default implicit query
		/// </summary>
		[DefaultValue(null), Browsable(false), PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Overrides from the default implicit query")]
        public virtual LinkCategoryQuery QueryOverrides
		{
			get { return this._queryOverrides; }
			// The overrides object is kept as a child control, and the previous one is removed
			// first so only the current one remains.
			set
			{
				if (null != this._queryOverrides)
				{
					((Control)this).Controls.Remove(this._queryOverrides);
				}

				this._queryOverrides = value;

				if (null != this._queryOverrides)
				{
					((Control)this).Controls.Add(this._queryOverrides);
				}
			}
		}

		public override object DataSource
		{
			get
			{
				if (null == this._linkCategories)
				{
                    CommunityServer.Components.LinkCategoryQuery implicitQuery = new CommunityServer.Components.LinkCategoryQuery();
		            // apply query overrides
		            if (QueryOverrides != null)
		            {
		                QueryOverrides.ApplyQueryOverrides(implicitQuery);
		            }

                    // The total record count for the pager, filled either by the query
                    // implementation or by Filter.
                    int links = 0;

                    if (null != QueryOverrides && QueryOverrides.HasQueryImplementation)
                    {
                        this._linkCategories = QueryOverrides.QueryImplementation.GetQueryResults<LinkCategory>(implicitQuery, out links);
                    }
                    else
                    {
                        // With no current section, _linkCategories stays null and the list has no
                        // data.
                        Section section = WeblogControlUtility.Instance().GetCurrentSection(this);

                        if (null != section)
                        {
                            List<LinkCategory> list = LinkCategories.GetCategories(section.SectionID, false, true, true);
                            _linkCategories = new List<LinkCategory>(list.Count);

                            foreach (LinkCategory lc in list)
                            {
                                // A category is added once, at its first enabled link, and
                                // categories with no links or only disabled ones are dropped. For
                                // example, links [disabled, enabled, enabled] add the category
                                // exactly once.
                                if (lc.Links != null && lc.Links.Count > 0)
                                {
                                    foreach (Link link in lc.Links)
                                    {
                                        if (link.IsEnabled)
                                        {
                                            _linkCategories.Add(lc);
                                            break;
                                        }
                                    }
                                }
                            }

                            // Filter receives the already reduced list, so its paging and the
                            // count passed back through links concern only categories with enabled
                            // links.
                            _linkCategories = LinkCategories.Filter(_linkCategories, implicitQuery, ref links);
                        }
                    }

                    if (this.QueryOverrides != null && this.QueryOverrides.Pager != null)
                    {
                        // Pager values are copied from the query after overrides were applied, so
                        // the pager matches what was fetched.
                        QueryOverrides.Pager.PageIndex = implicitQuery.PageIndex;
                        QueryOverrides.Pager.PageSize = implicitQuery.PageSize;
                        QueryOverrides.Pager.TotalRecords = links;
                        this.QueryOverrides.Pager.OnPageIndexChanged += new CommunityServer.Controls.PagerEventHandler(this.PageIndexChanged);
                        QueryOverrides.Pager.DataBind();
                    }
                }

				return this._linkCategories;
			}
			set
			{
				if (value is List<LinkCategory>)
				{
					this._linkCategories = value as List<LinkCategory>;
					this._isImplicitDataSource = false;

					// Assigning a list marks the data source explicit and requests rebinding;
					// assigning null returns to implicit loading on the next read.
					this.RequiresDataBinding = true;
					this.OnDataPropertyChanged();
				}
				else if(value == null)
				{
                    this._linkCategories = null;
                    this._isImplicitDataSource = true;

                    this.RequiresDataBinding = true;
                    this.OnDataPropertyChanged();
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid List<LinkCategory> object");
				}
			}
		}

		/// <summary>
		/// Flags the control to be rebound before the next time that it is rendered. You can also call the <see cref="Control.DataBind()"/> method to force a refresh. 
		/// Force a postback to the server to enforce the control to rebind.
		/// </summary>
		public override void FlagForDataBinding()
		{
			((PreTemplatedWrappedRepeaterBase)this).DataSource = null;

			// The assignment before this goes through the overridden DataSource setter, so the
			// cached list is cleared and implicit loading is restored before the base flags
			// rebinding.
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// An explicitly assigned list is left as it is, since this control cannot query it
			// again for another page.
			if(this._isImplicitDataSource)
			{
				this.FlagForDataBinding();
			}
		}

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			// Items that are not a LinkCategory render nothing.
			LinkCategory linkCategory = dataItemContainer.DataItem as LinkCategory;
			if(null != linkCategory)
			{
				LinkCategoryData lcData = new LinkCategoryData();
				lcData.Tag = WrappedControlTag.H3;
				lcData.Text = linkCategory.Name;
				listItem.Controls.Add(lcData);

				LinkList linkList = new LinkList();
				linkList.DataSource = linkCategory.Links;
				listItem.Controls.Add(linkList);
			}
		}
	}
}
