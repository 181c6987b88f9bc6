/*
 * Templated list of media galleries, built like the group list but over sections. The implicit
 * DataSource query is limited to Gallery sections, the current group, and the current gallery.
 * Inside a hub but outside any gallery, it returns an empty list without querying. Otherwise
 * QueryOverrides are applied, and either their query implementation or the gallery lookup produces
 * the sections. A pager, if present, gets the paging values, and its page changes clear the
 * implicit list. An assigned list turns that rebuild off, and each gallery renders as a
 * MediaGalleryData link to its home.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;
using Valbeto.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryList : PreTemplatedListBase
	{
		private CommunityServer.Controls.SectionQuery _queryOverrides;
		/// <summary>
		/// Defines query overrides from the default implicit query
		/// </summary>
		[Browsable(false), DefaultValue((String)null), Description("Overrides from the default implicit query"), PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual CommunityServer.Controls.SectionQuery QueryOverrides
		{
			get
			{ return _queryOverrides; }
			set
			{
				// Replacing the overrides removes the old child control, so only the current one
				// stays in the control tree.
				if ( _queryOverrides != null )
					this.Controls.Remove(_queryOverrides);
				_queryOverrides = value;
				if ( _queryOverrides != null )
					this.Controls.Add(_queryOverrides);
			}
		}

		/// <summary>
		/// Adds the <see cref="QueryOverrides"/> to the control
		/// </summary>
		protected override void AddPropertyControls(bool dataBinding)
		{
			if (QueryOverrides != null)
				this.Controls.Add(QueryOverrides);

			base.AddPropertyControls(dataBinding);
		}

		private List<Section> _sections = null;

		public override object DataSource
		{
			get
			{
				// The list is computed on first read and cached. When the gallery lookup finds
				// nothing, the field stays null, so the query runs again on the next read.
				if ( _sections == null )
				{
					CSContext csContext = MediaGalleryControlUtility.Instance().GetCurrentCSContext(this.Page);
					CommunityServer.Components.SectionQuery sectionQuery = new CommunityServer.Components.SectionQuery();
					sectionQuery.ApplicationType = ApplicationType.Gallery;
					Group group = MediaGalleryControlUtility.Instance().GetCurrentGroup(this);
					if ( group != null )
						sectionQuery.GroupID = group.GroupID;
					
					MediaGallery gallery = MediaGalleryControlUtility.Instance().GetCurrentMediaGallery(this);
					// Inside a gallery, the list is narrowed to that one section.
					if ( gallery != null )
						sectionQuery.SectionID = gallery.SectionID;
					else if (MediaGalleryControlUtility.Instance().GetCurrentHub(this) != null)
					{
						// In a hub but not in a gallery, the result is an empty cached list, and
						// both the overrides and the pager are skipped.
						this._sections = new List<Section>();
						return this._sections;
					}

					if ( QueryOverrides != null )
						QueryOverrides.ApplyQueryOverrides(sectionQuery);

					int totalRecords = 0;

					// A custom query implementation replaces the built-in gallery lookup.
					if ( QueryOverrides != null && QueryOverrides.HasQueryImplementation )
						_sections = QueryOverrides.QueryImplementation.GetQueryResults<Section>(sectionQuery, out totalRecords);
					else
					{
						PagedSet<MediaGallery> galleries = CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries(sectionQuery, csContext, true, false);
						// With no galleries found, _sections stays null and totalRecords stays 0,
						// and those values reach the pager below.
						if ( galleries != null && galleries.Items.Count > 0 )
						{
							this._sections = new List<Section>();
							// totalRecords takes the paged set's TotalItems, not the count of
							// items copied here.
							totalRecords = galleries.TotalItems;
							foreach (MediaGallery forum in galleries.Items )
								this._sections.Add( forum );
						}
					}

					// The pager takes the page index and size from the query after the overrides
					// ran, together with the total from the lookup.
					if ( QueryOverrides != null && QueryOverrides.Pager != null )
					{
						QueryOverrides.Pager.PageIndex = sectionQuery.PageIndex;
						QueryOverrides.Pager.PageSize = sectionQuery.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
						QueryOverrides.Pager.DataBind();
					}
				}
				return _sections;
			}
			set
			{
				// An assigned list marks the source as explicit, so page changes keep it. Null
				// restores the implicit query, and any other type throws InvalidCastException.
				if (value is List<Section>)
				{
					this._sections = value as List<Section>;
					this._isImplicitDataSource = false;
					this.RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					this._sections = null;
					this._isImplicitDataSource = true;
					OnDataPropertyChanged();
					this.RequiresDataBinding = true;
				}
				else
					throw new InvalidCastException(string.Format("DataSource must be a valid List<{0}> object", typeof(Section).Name));
			}
		}
		private bool _isImplicitDataSource = true;

		/// <summary>
		/// Sets the data source to null and requires databinding
		/// </summary>
		public override void FlagForDataBinding()
		{
			// Nulling DataSource through its setter restores implicit mode before the base flags
			// the list for binding.
			this.DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged( CommunityServer.Controls.IPager sender, PagerEventArgs e )
		{
			// Only the implicit list is cleared on a page change; an assigned list stays as it is.
			if ( _isImplicitDataSource )
				this.FlagForDataBinding();
		}

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			// Items that are not MediaGallery objects render nothing.
			CommunityServer.MediaGalleries.Components.MediaGallery mediaGallery = dataItemContainer.DataItem as CommunityServer.MediaGalleries.Components.MediaGallery;
			if ( mediaGallery != null )
			{
				MediaGalleryData data = new MediaGalleryData();
				data.DataSource = mediaGallery;
				data.Text = mediaGallery.Name;
				data.LinkTo = MediaGalleryLinkTo.MediaGalleryHome;
				listItem.Controls.Add(data);
			}
		}
	}
}
