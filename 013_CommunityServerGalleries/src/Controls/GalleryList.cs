/*
 * Lists galleries through templates. Unless a list is assigned, it builds a section query from the
 * current group and gallery on the page, lets optional QueryOverrides change it, then loads and
 * filters galleries and feeds the result to a pager. Each Gallery item is shown as a GalleryData
 * link that views the gallery. Page changes reload data only while the list is sourced implicitly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Galleries.Components;


namespace CommunityServer.Galleries.Controls
{
	public class GalleryList : PreTemplatedListBase
	{
		/// <summary>
		/// True while the getter loads the list itself, and false once a caller assigns one.
		/// </summary>
		private bool _isImplicitDataSource = true;
		/// <summary>
		/// Cached result, where null makes the next read of DataSource query again.
		/// </summary>
		private List<Section> _sections;
		private CommunityServer.Controls.SectionQuery _queryOverrides;

		/// <summary>
		/// Overrides from the default implicit query
		/// </summary>
		[
			DefaultValue( null ),
			PersistenceMode( PersistenceMode.InnerProperty ),
			Browsable( false ),
			Description( "Overrides from the default implicit query" )
		]
		public virtual CommunityServer.Controls.SectionQuery QueryOverrides
		{
			get
			{
				return _queryOverrides;
			}
			set
			{
				// The previous overrides control is removed before the new one is added, so a
				// replaced control does not stay in the tree.
				if( _queryOverrides != null )
				{
					Controls.Remove( _queryOverrides );
				}
				_queryOverrides = value;
				if( _queryOverrides != null )
				{
					Controls.Add( _queryOverrides );
				}
			}
		}	

		protected override void AddPropertyControls( bool dataBinding )
		{
			if( QueryOverrides != null )
			{
				Controls.Add( QueryOverrides );
			}
			base.AddPropertyControls( dataBinding );
		}

		public override object DataSource
		{
			get
			{
				if( _sections == null )
				{
					CSContext cs = GalleryControlUtility.Instance().GetCurrentCSContext( Page );
					CommunityServer.Components.SectionQuery query = new CommunityServer.Components.SectionQuery();
					query.ApplicationType = ApplicationType.Gallery;
					Group group = GalleryControlUtility.Instance().GetCurrentGroup( this );
					if( group != null )
					{
						query.GroupID = group.GroupID;
					}
					Gallery gallery = GalleryControlUtility.Instance().GetCurrentGallery( this );
					if( gallery != null )
					{
						query.SectionID = gallery.SectionID;
					}
					if( QueryOverrides != null )
					{
						QueryOverrides.ApplyQueryOverrides( query );
					}
					// A group ID below zero means no group was found or set, so every gallery
					// loads; otherwise only that group's galleries do.
					List<Section> allGalleries = query.GroupID < 0 ? Galleries.GetGalleries() : Galleries.GetGalleriesByGroupID( query.GroupID, false, true, false );
					int totalRecords = 0;
					// Filter applies the remaining query criteria and reports a record count
					// through totalRecords for the pager.
					_sections = Sections.Filter( allGalleries, query, ref totalRecords );
					// The pager takes the page index and size after the overrides were applied.
					if( QueryOverrides != null && QueryOverrides.Pager != null )
					{
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += new PagerEventHandler( PageIndexChanged );
						QueryOverrides.Pager.DataBind();
					}
				}
				return _sections;
			}
			set
			{
				// Assigning a list switches to explicit mode, so pager events stop clearing and
				// reloading it.
				if( value is List<Section> )
				{
					_sections = value as List<Section>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if( value == null )
				{
					// Assigning null drops the cached list and returns to implicit loading on the
					// next read.
					_sections = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
				{
					// Any other type is rejected here, not when the list is bound.
					throw new InvalidCastException( "DataSource must be a valid List<Section> object" );
				}
			}
		}

		/// <summary>
		/// Setting DataSource to null goes through this class's setter, which drops the cached list
		/// and resets implicit mode before the base flags a rebind.
		/// </summary>
		public override void FlagForDataBinding()
		{
			( ( Repeater )this ).DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged( IPager sender, PagerEventArgs e )
		{
			// An assigned list is left as it is, and only an implicit source is cleared and
			// reloaded for the new page.
			if( _isImplicitDataSource )
			{
				FlagForDataBinding();
			}
		}

		protected override void BindDefaultItemContent( ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer )
		{
			// Items that are not Gallery objects get no default content.
			Gallery gallery = dataItemContainer.DataItem as Gallery;

			if( gallery != null )
			{
				GalleryData data = new GalleryData();
				( ( WrappedContentBase )data ).DataSource = gallery;
				data.Text = gallery.Name;
				data.LinkTo = GalleryLinkTo.ViewGallery;
				listItem.Controls.Add( data );
			}
		}
	}
}
