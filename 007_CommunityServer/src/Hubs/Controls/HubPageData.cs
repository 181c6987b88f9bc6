/*
 * Data control for a hub page. It returns the rendered body, points and poster IP address on
 * request, and can link the value to view or edit the page. It may count a view when the body is
 * read. Unless a page is assigned, it takes the page from the current context, and only when pages
 * are enabled.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;
using HyperLink = System.Web.UI.WebControls.HyperLink;

namespace CommunityServer.Hubs.Controls
{
	public class HubPageData : ObjectDataBase
	{
		private HubPage _hubPage;

		#region Overrides

		protected override object GetPropertyValue(string property)
		{
			if(!string.IsNullOrEmpty(property) && this.DataSource != null)
			{
				HubPage page = this.DataSource as HubPage;

				// Names compare case-insensitively; any others go to the base class.
				switch(property.ToLower())
				{
					case "formattedbody":
					case "body":
						// A view is counted only when IncrementViewCount is set and TruncateAt is
						// negative; a body read with TruncateAt of zero or more counts nothing.
						if(this.IncrementViewCount && this.TruncateAt < 0)
						{
							HubControlUtility.Instance().IncrementViewsCount(this.Page, page);
						}

						// body and formattedbody both return the body as rendered for the
						// view-post target.
						return page.RenderedBody(PostTarget.ViewPost);

					case "points":
						return Formatter.PostPoints(page, false);
                    
					case "userhostaddress":
						return Formatter.PostIPAddress(page, false);
				}
			}

			return base.GetPropertyValue(property);
		}

		protected override HyperLink GetHyperLink()
		{
            HyperLink link = null;

		    // Nothing gives no link and leaves visibility untouched.
		    if (this.LinkTo != HubPageLinkTo.Nothing)
		    {
		        HubPage page = this.DataSource as HubPage;
		        CSContext context = HubControlUtility.Instance().GetCurrentCSContext(this.Page);
		        if (page != null)
		        {
		            switch (this.LinkTo)
		            {
		                case HubPageLinkTo.ViewPage:
		                    link = new HyperLink();
		                    link.NavigateUrl = HubUrls.Instance().Page(page);
		                    break;

		                case HubPageLinkTo.EditPage:
                            // Without edit permission on the page's section, the control hides
                            // itself and returns no link, unless IgnoreLinkPermissions is set.
                            if(!this.IgnoreLinkPermissions && !Permissions.ValidatePermissions(page.Section, Permission.Page_Access_Edit, context.User, page))
		                    {
                                this.AutomatedVisible = false;
                                return null;
		                    }

						    link = new HyperLink();
                            link.NavigateUrl = HubUrls.Instance().EditPage(page.Section.ApplicationKey, page.PostID);
		                    break;

		                // DeletePage produces no link and leaves the control visible.
		                case HubPageLinkTo.DeletePage:
		                    // there should never be a delete link
		                    break;
		            }
		        }
		    }

		    return link;
		}

		#endregion

		#region Properties

        public override object DataSource
        {
			get 
			{
				// if pages are turned on, fetch HubPage from context
				if(this._hubPage == null && HubConfiguration.Instance().EnablePages)
				{
					// When pages are disabled, DataSource stays null unless assigned, and property
					// reads fall back to the base class.
					this._hubPage = HubControlUtility.Instance().GetCurrentHubPage(this);
				}

				return this._hubPage;
				
			}
            set
			{
				if(value is HubPage)
				{
					this._hubPage = value as HubPage;
				}
				else
				{
					// Any other type, null included, throws.
					throw new InvalidCastException("DataSource must be a valid HubPage object");
				}
			}
        }

		/// <summary>
		/// Defines what object the link will point to
		/// </summary>
		public HubPageLinkTo LinkTo
		{
			// Reads as Nothing when unset.
			get{return ((ViewState["LinkTo"] != null) ? (HubPageLinkTo)ViewState["LinkTo"] : HubPageLinkTo.Nothing);}		
			set{ViewState["LinkTo"] = value;}
		}

		/// <summary>
		/// Determines, if a Page is rendered, if the view count should be incremented
		/// </summary>
		public bool IncrementViewCount
		{
			// Reads as false when unset.
			get {return (bool)(ViewState["IncrementViewCount"] ?? false);}
			set {ViewState["IncrementViewCount"] = value;}
		}

		#endregion
	}
}
