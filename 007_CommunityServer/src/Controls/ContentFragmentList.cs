/*
 * Lists the content fragments stored under one Property of a theme configuration. The DataSource
 * getter builds a ContentFragmentQuery for the site theme and lets QueryOverrides adjust it. It
 * then either runs the overrides' own query implementation or filters the fragments of the
 * section's theme configuration, or of the site theme's saved or preview configuration. The result
 * is cached and any pager in the overrides is synced. Assigning a list marks the data as explicit.
 * Assigning null, or calling FlagForDataBinding, clears the cache so the next read queries again,
 * and page changes reload the list this way. Each item is rendered as a ContentFragment control.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Components;
using System.ComponentModel;
using System.Collections.Generic;

namespace CommunityServer.Controls
{
	public class ContentFragmentList : PreTemplatedWrappedRepeaterBase
	{
		private ContentFragmentQuery _queryOverrides;
		private List<IContentFragment> _contentFragments;
        /// <summary>
        /// True while the fragments come from the built-in query; page changes trigger a reload
        /// only in that state.
        /// </summary>
        private bool _isImplicitDataSource = true;

		#region Properties

        /// <summary>
        /// The themable section/property we're currently displaying
        /// </summary>
		public virtual String Property
		{
			get { return ViewState["Property"] as String ?? String.Empty; }
			set { ViewState["Property"] = value; }
		}

		[Browsable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Overrides from the default implicit query")]
		[DefaultValue(null)]
		public virtual ContentFragmentQuery QueryOverrides
		{
			get { return _queryOverrides; }
			// Only the current overrides object is kept among the child controls.
			set
			{
				if (_queryOverrides != null)
					Controls.Remove(_queryOverrides);
				_queryOverrides = value;
				if (_queryOverrides != null)
					Controls.Add(_queryOverrides);
			}
		}

        #endregion

		protected override void AddPropertyControls(Boolean dataBinding)
		{
			if (QueryOverrides != null)
				Controls.Add(QueryOverrides);
			base.AddPropertyControls(dataBinding);
		}

		#region IWrappedRepeater Members

		public override object DataSource
		{
			get
			{
				if (_contentFragments == null)
				{
					CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);

                    ThemeConfigurationData config = null;
                    var configurationData = CSContext.Current.GetCurrent<ThemeConfigurationData>();
                    // The section configuration is used only when one exists in the context;
                    // otherwise the site theme's configuration is loaded below.
                    var queryType = (configurationData != null && configurationData.Exists) ? ContentFragmentQueryType.SectionThemeConfiguration : ContentFragmentQueryType.CurrentThemeConfiguration;

					CommunityServer.Components.ContentFragmentQuery query = new CommunityServer.Components.ContentFragmentQuery();

					query.ThemeName = context.SiteTheme;

					// Overrides are applied after ThemeName is set, so they can change it.
					if (QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(query);

					int totalRecords = 0;

				    // A custom query implementation replaces the configuration lookup entirely and
				    // receives the adjusted query.
				    if (QueryOverrides != null && QueryOverrides.HasQueryImplementation)
				    {
				        _contentFragments = QueryOverrides.QueryImplementation.GetQueryResults<IContentFragment>(query, out totalRecords);
				    }
				    else
				    {
				        switch (queryType)
				        {
				            case ContentFragmentQueryType.SectionThemeConfiguration:
				                config = context.GetCurrent<ThemeConfigurationData>();
				                break;

				            default:
				                // While the theme preview cookie reports a preview, the
				                // configuration for that preview ID is loaded instead.
				                if (context.ThemePreviewCookie.IsPreviewing())
				                    config = ThemeConfigurationDatas.GetThemeConfigurationData(query.ThemeName,
				                                                                               context.ThemePreviewCookie.
				                                                                                   PreviewID, true);
				                else
				                    config = ThemeConfigurationDatas.GetThemeConfigurationData(query.ThemeName, true);
				                break;
				        }

				        // The fragments under Property are filtered by the query, which also
				        // yields totalRecords for the pager.
				        _contentFragments = ContentFragments.Filter(config.GetContentFragments(Property), query,
				                                                    out totalRecords);
				    }
				    // Only update the pager if one exists
					if (QueryOverrides != null && QueryOverrides.Pager != null)
					{
						QueryOverrides.Pager.PageIndex = query.PageIndex;
						QueryOverrides.Pager.PageSize = query.PageSize;
						QueryOverrides.Pager.TotalRecords = totalRecords;
						// Page changes call back into PageIndexChanged so the list can reload.
						QueryOverrides.Pager.OnPageIndexChanged += PageIndexChanged;
						QueryOverrides.Pager.DataBind();
					}
				}
				return _contentFragments;
			}
			set
			{
				if (value is List<IContentFragment>)
				{
					_contentFragments = value as List<IContentFragment>;
					_isImplicitDataSource = false;
					RequiresDataBinding = true;
					OnDataPropertyChanged();
				}
				else if (value == null)
				{
					// Clearing sets the implicit flag back, so the next read rebuilds the query.
					_contentFragments = null;
					_isImplicitDataSource = true;
					OnDataPropertyChanged();
					RequiresDataBinding = true;
				}
				else
					throw new InvalidCastException("DataSource must be a valid List<IContentFragment> object");
			}
		}

		public override void FlagForDataBinding()
		{
			DataSource = null;
			base.FlagForDataBinding();
		}

		protected void PageIndexChanged(IPager sender, PagerEventArgs e)
		{
			// An explicitly assigned list is not reloaded, because there is no query to run again
			// for another page.
			if (_isImplicitDataSource)
				FlagForDataBinding();
		}


		protected virtual void BindDefaultItemContent(Control control, IDataItemContainer dataItemContainer)
		{
			// Items that are not IContentFragment add nothing.
			IContentFragment post = dataItemContainer.DataItem as IContentFragment;
			if (post != null)
			{
                ContentFragment postData = new ContentFragment();
                postData.DataSource = post;
                control.Controls.Add(postData);
            }
		}

		protected virtual void CreateDefaultItemControls(Control control)
		{
		}

		#endregion

		#region Overrides

		protected override ITemplate DefaultItemTemplate
		{
			// Item rows and alternating rows use the same template; the header, footer and empty
			// templates are null.
			get { return new ItemTemplate(BindDefaultItemContent, CreateDefaultItemControls); }
		}

		protected override ITemplate DefaultAlternatingTemplate
		{
			get { return new ItemTemplate(BindDefaultItemContent, CreateDefaultItemControls); }
		}
		protected override ITemplate DefaultHeaderTemplate
		{
			get
			{
				return null;
			}
		}

		protected override ITemplate DefaultFooterTemplate
		{
			get
			{
				return null;
			}
		}


		protected override ITemplate DefaultNoneTemplate
		{
			get
			{
				return null;
			}
		}

		#endregion
	}
}
