/*
 * Two data controls bind to the blog post or post category of the current context. Each DataSource
 * getter asks WeblogControlUtility for the current object when none has been set, and keeps it.
 * The setter rejects any other type. PostCategoryData also builds a hyperlink according to LinkTo,
 * which is kept in ViewState. The link comes from BlogUrls, SiteUrls or HubUrls, depending on the
 * link kind and on whether the category's weblog belongs to a hub.
 */
namespace CommunityServer.Blogs.Controls
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Valbeto.Common;
	using Valbeto.Common.Components;
	using CommunityServer.Blogs.Components;
	using CommunityServer.Configuration;
	using CommunityServer.Components;
	using CommunityServer.Controls;
	using CommunityServer.Hubs.Components;
	

	public class WeblogPostPropertyComparison : PropertyComparisonBase
	{
		WeblogPost _dataSource = null;
		public override object DataSource
		{
			get 
			{
				// Looked up lazily and kept. If the lookup returns null, it is tried again on the
				// next access.
				if(_dataSource == null)
				{
					_dataSource = WeblogControlUtility.Instance().GetCurrentWeblogPost(this);
 				}
				return _dataSource;
			}
			set 
			{
				// Null and wrong types both throw, so DataSource cannot be cleared by assigning
				// null.
				if(value as WeblogPost != null)
				{
					_dataSource = (WeblogPost)value;
					return;
				}
				else
				{
					throw new System.InvalidCastException("DataSource must be a valid WeblogPost object");
				}
			}
		}
		
	}

	public class PostCategoryData : ObjectDataBase
	{

		PostCategory _postCategory = null;
		public override object DataSource
		{
			get 
			{
				if(_postCategory == null)
				{
					_postCategory = WeblogControlUtility.Instance().GetCurrentPostCategory(this);
				}
				return _postCategory;
			}
			set 
			{
				if(value as PostCategory != null)
				{
					_postCategory = value as PostCategory;
					return;
				}
				else
				{
					throw new System.InvalidCastException("DataSource must be a valid PostCategory object");
				}
			}
		}

		public PostCategoryLinkTo LinkTo
		{
			get
			{
				// ViewState keeps the choice across postbacks. When it was never set, the value is
				// PostCategoryLinkTo.Nothing.
				return (PostCategoryLinkTo)(ViewState["LinkTo"] ?? PostCategoryLinkTo.Nothing );
			}
			set
			{
				ViewState["LinkTo"] = value;
			}
		}

		protected override HyperLink GetHyperLink()
		{
			HyperLink linkTo = null;
			// With Nothing, no weblog or context lookup happens and null is returned.
			if(LinkTo != PostCategoryLinkTo.Nothing)
			{
				PostCategory dataItem = DataSource as PostCategory;
				if(dataItem != null)
				{
					// The category's SectionID finds its weblog, which decides hub handling and
					// supplies the application key.
					Weblog weblog = Weblogs.GetWeblog(dataItem.SectionID);
					CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(Page);

					switch( LinkTo)
					{
						case PostCategoryLinkTo.CategoryPage :

							// Blogs inside a hub throw here instead of falling back to another
							// URL.
							if(weblog.Hub != null)
							{
								throw new InvalidOperationException("The 'CategoryPage' link is not valid for blogs within hubs");
							}
							linkTo = new HyperLink();
							linkTo.NavigateUrl = BlogUrls.Instance().IndividualCategoryPage( weblog.ApplicationKey, dataItem.CategoryID  ) ;

							break;
						case PostCategoryLinkTo.Rss :

							if(weblog.Hub != null)
							{
								throw new InvalidOperationException("The 'Rss' link is not valid for blogs within hubs");
							}
							// If anonymous users may view the weblog, the plain category feed URL
							// is used.
							if(Permissions.ValidatePermissions( weblog, Permission.View, Users.GetAnonymousUser( true ) ) )
							{
								linkTo = new HyperLink();
								linkTo.NavigateUrl = BlogUrls.Instance().Rss( weblog.ApplicationKey, dataItem.CategoryID );
							}
							else
							{
								// If the feed is not public and secure syndication is on, the
								// current user's name token is added to the feed URL. Otherwise
								// the control hides itself and the link stays null.
								if(csContext.SiteSettings.EnableSecureSyndication)
								{
									linkTo = new HyperLink();
									linkTo.NavigateUrl = SiteUrls.FormatUrlWithUserNameToken(BlogUrls.Instance().Rss( weblog.ApplicationKey, dataItem.CategoryID ), csContext.User);
								}
								else
								{
									this.AutomatedVisible = false;
								}
							}

							break;
						case PostCategoryLinkTo.SiteTagsBrowser :

							linkTo = new HyperLink();
							// A site-wide tag link, so there is no hub check.
							linkTo.NavigateUrl = SiteUrls.Instance().TagsBrowser( new string[] { dataItem.Name } );

							break;
						case PostCategoryLinkTo.TagsBrowser :

							linkTo = new HyperLink();
							// Blogs inside a hub use the hub's tag browser under the hub's
							// application key.
							if(weblog.Hub == null)
							{
								linkTo.NavigateUrl = BlogUrls.Instance().TagsBrowser( weblog.ApplicationKey, new string[] { dataItem.Name } ) ;
							}
							else
							{
								linkTo.NavigateUrl = HubUrls.Instance().TagsBrowser( weblog.Hub.ApplicationKey, new string[] { dataItem.Name } );
							}


							break;
					}

				}
			}
			// Null when LinkTo is Nothing, when there is no category, when the feed link is
			// hidden, or when LinkTo matches no case.
			return linkTo;
		}
	}
}
