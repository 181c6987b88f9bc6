/*
 * List control that shows links, either supplied directly as a List<Link> or loaded on demand.
 * Without a supplied list, the DataSource getter builds a LinkQuery and applies any
 * QueryOverrides. It then runs either the overrides' own query implementation or a filter over the
 * current link category's links, and configures the overrides' pager. Paging and
 * FlagForDataBinding clear the list so the next read queries again.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	public class LinkList : PreTemplatedListBase
	{
		private LinkQuery _queryOverrides = null;
		private List<Link> _links = null;
		/// <summary>
		/// True while the list comes from the implicit query, and only then does a page change
		/// trigger a reload.
		/// </summary>
		private bool _isImplicitDataSource = true;

		[
		Browsable(false),
		DefaultValue(null),
		Description("Overrides from the default implicit query"),
		PersistenceMode(PersistenceMode.InnerProperty)
		]
		public virtual LinkQuery QueryOverrides
		{
			get { return _queryOverrides; }
			set { if( _queryOverrides != null ) Controls.Remove( _queryOverrides ); _queryOverrides = value; if( _queryOverrides != null ) Controls.Add( _queryOverrides ); }
		}

		public override object DataSource
		{
			get
			{
				if( _links == null )
				{
					CommunityServer.Components.LinkQuery query = new CommunityServer.Components.LinkQuery();
					if( QueryOverrides != null )
						QueryOverrides.ApplyQueryOverrides( query );

					int totalRecords = 0;
					if( QueryOverrides != null && QueryOverrides.HasQueryImplementation )
						_links = QueryOverrides.QueryImplementation.GetQueryResults<Link>( query, out totalRecords );
					else
					{
						LinkCategory cat = WeblogControlUtility.Instance().GetCurrentLinkCategory( this );

						if( cat != null )
						{
							// Links already loaded on the category are reused, and an empty or
							// missing list is fetched by category ID.
							if( cat.Links != null && cat.Links.Count>0 )
								_links = cat.Links;
							else
								_links = Links.GetLinks( cat.LinkCategoryID );

							// Filter applies the query and reports the total count used by the
							// pager.
							_links = Links.Filter( _links, query, ref totalRecords );
						}
					}

					if( QueryOverrides != null && QueryOverrides.Pager != null )
					{
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler( PageIndexChanged );
						QueryOverrides.Pager.DataBind();
					}
				}

				return _links;
			}
			set
			{
				if( value is List<Link> )
				{
					_links = value as List<Link>;
					_isImplicitDataSource = false;
					base.RequiresDataBinding = true;
					this.OnDataPropertyChanged();
				}
				else if( value == null )
				{
					// Null returns the control to the implicit query, which reruns on the next
					// read.
					_links = null;
					_isImplicitDataSource = true;
					base.RequiresDataBinding = true;
					this.OnDataPropertyChanged();
				}
				else
					throw new InvalidCastException( "DataSource must be a valid List<Link> object" );
			}
		}

		public override void FlagForDataBinding()
		{
			this.DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			if( _isImplicitDataSource )
				this.FlagForDataBinding();
		}

		protected override void BindDefaultItemContent( ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer )
		{
			// Items that are not Link objects add no content, and each link shows its title.
			Link inLink = dataItemContainer.DataItem as Link;
			if( inLink != null )
			{
				LinkData outLink = new LinkData();
				outLink.LinkTo = LinkLinkTo.Url;
				outLink.Text = inLink.Title;
				listItem.Controls.Add( outLink );
			}
		}
	}
}
