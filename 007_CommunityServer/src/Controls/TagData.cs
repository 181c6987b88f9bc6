using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Represents a user interface element which displays and links to a Tag.
	/// </summary>
	public class TagData : ObjectDataBase
	{
		private Tag _tag = null;

		/// <summary>
		/// Gets a system.web.ui.webcontrols.hyperlink for the control to use as a link to the TagBrowser.
		/// </summary>
		/// <returns>HyperLink control to use as a link</returns>
		/// <remarks>
		/// For a HyperLink to be set, you cannot set LinkTo to Nothing.  If LinkTo is set to Nothing
		/// then we return null from the HyperLink property
		/// </remarks>
		protected override HyperLink GetHyperLink()
		{
			HyperLink hyperlink = null;

			// LinkTo defaults to Nothing, so no link is produced unless it is set.
			if ( LinkTo != TagLinkTo.Nothing )
			{
				ITag tag = this.DataSource as ITag;

				// A data source that is not an ITag also produces no link.
				if ( tag != null )
				{
					switch ( LinkTo )
					{
						// rel="tag" marks the anchor as a tag link; the RSS cases do not set it.
						case TagLinkTo.SiteTagBrowser:
						{
							hyperlink = new HyperLink();
							hyperlink.Attributes["rel"] = "tag";
							hyperlink.NavigateUrl = SiteUrls.Instance().TagsBrowser( tag.Name );
							break;
						}
						case TagLinkTo.ContextualTagBrowser:
						{
							hyperlink = new HyperLink();
							hyperlink.Attributes["rel"] = "tag";
							CSApplicationData appData = ApplicationSet.Applications[ CSControlUtility.Instance().GetCurrentApplicationType( this ) ];

							// An unresolved application falls back to the site-wide tag browser,
							// as does a null URI from a supporting application.
							if ( appData != null )
							{
								if(appData.SupportsTags)
								{
									Uri tagUri = appData.GetTagBrowserUri( new string[] { tag.Name }, true );

									if ( tagUri != null )
										hyperlink.NavigateUrl = tagUri.ToString();
									else
										hyperlink.NavigateUrl = SiteUrls.Instance().TagsBrowser( tag.Name );
								}
								else
									AutomatedVisible = false;
							}
							else
								hyperlink.NavigateUrl = SiteUrls.Instance().TagsBrowser( tag.Name );
							break;
						}
						case TagLinkTo.SiteRss:
						{
							if( CSControlUtility.Instance().GetCurrentCSContext( this.Page ).SiteSettings.EnableRssSearch )
							{
								SearchQuery query = new SearchQuery();

								query.Tags = new string[] { tag.Name };
								// Tags are combined with AND, and results sorted newest first.
								query.LogicallyOrTags = false;
								query.SortBy = SearchSort.Newest;

								hyperlink = new HyperLink();
								hyperlink.NavigateUrl = Globals.GetSiteUrls().SearchRss( SearchProvider.Instance().SearchQueryString( query ) );
							}
							else
								AutomatedVisible = false;

							break;						
						}

						case TagLinkTo.ContextualRss:
						{
							CSApplicationData appData = ApplicationSet.Applications[ CSControlUtility.Instance().GetCurrentApplicationType( this ) ];

							if ( appData != null )
							{
								if(appData.SupportsTags)
								{
									Uri rssFeedUri = appData.GetTagsRssUri( new[] { tag.Name }, false, true );

									if ( rssFeedUri != null )
									{
										hyperlink = new HyperLink();
										hyperlink.NavigateUrl = rssFeedUri.ToString();
									}
								}
								else
									AutomatedVisible = false;
							}

							// Reached when the application is unknown, does not support tags, or
							// gives no feed URI; falls back to the site search RSS, which may
							// still show the link even after the control was hidden above.
							if ( hyperlink == null )
							{
								if( CSControlUtility.Instance().GetCurrentCSContext( this.Page ).SiteSettings.EnableRssSearch )
								{
									SearchQuery query = new SearchQuery();

									query.Tags = new string[] { tag.Name };
									query.LogicallyOrTags = false;
									query.SortBy = SearchSort.Newest;

									hyperlink = new HyperLink();
									hyperlink.NavigateUrl = Globals.GetSiteUrls().SearchRss( SearchProvider.Instance().SearchQueryString( query ) );
								}
								else
									AutomatedVisible = false;
							}

							break;
						}
					}
				}
			}

			return hyperlink;
		}
		/// <summary>
		/// Gets or sets the datasource for the control to be set by framework or set manually in code.
		/// </summary>
		/// <value>A valid <see cref="CommunityServer.Components.Tag">Tag</see> object</value>
		public override object DataSource
		{
			get
			{
				// Lazily resolved from the page context when no tag was assigned; a null result is
				// retried on every read.
				if ( _tag == null )
					_tag = CSControlUtility.Instance().GetCurrentTag( this );
				
				return _tag;
			}
			set
			{
				// Null is rejected too, since it is not a Tag.
				if ( value is Tag )
					_tag = (Tag)value;
				else
					throw new InvalidCastException( "DataSource must be a valid Tag object" );
			}
		}

		/// <summary>
		/// Gets or sets the placed to which the tag text in the <see cref="TagData" /> control links.
		/// </summary>
		/// <value>One of the <see cref="TagLinkTo">TagLinkTo</see> enumerated values.</value>
		///<remarks>
		/// If TagLinkTo is set to Nothing, then GetHyperlink is going to return null.
		/// </remarks>
		public TagLinkTo LinkTo
		{
			get{ return (TagLinkTo)(this.ViewState["LinkTo"] ?? TagLinkTo.Nothing); }
			set{ this.ViewState["LinkTo"] = value; }
		}
	}
}
