/*
 * Displays a Link, optionally wrapped in a hyperlink to the link's URL. DataSource falls back to
 * the current link from the page context, and GetHyperLink builds a hyperlink only when LinkTo is
 * Url.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class LinkData : ObjectDataBase
	{
        private Link _link;

        protected override HyperLink GetHyperLink()
        {
			HyperLink hyperLink = null;
            // Reading DataSource here may trigger the lookup of the current link.
            Link link = DataSource as Link;
            if (link != null)
            {
                // Any LinkTo other than Url, including the default Nothing, leaves hyperLink null,
                // so no link is produced.
                switch (LinkTo)
                {
					case LinkLinkTo.Url:
						hyperLink = new HyperLink();

                        // The rel attribute is copied only when the link defines one.
                        if (!string.IsNullOrEmpty(link.Rel))
                            hyperLink.Attributes["rel"] = link.Rel;

						hyperLink.NavigateUrl = link.Url;
						break;
                }
            }

			return hyperLink;
		}


		/// <summary>
		/// Gets/Sets the datasource the control will use for data binding
		/// </summary>
		[Browsable(false)]
		public override object DataSource
		{
			get
			{
				// The looked-up link is cached; if the lookup returns null, it is tried again on
				// the next read.
				if (_link == null)
				{
					_link = CSControlUtility.Instance().GetCurrentLink(this);
				}

				return _link;
			}
			set
			{
				if (value is Link)
				{
					_link = value as Link;
				}
				else
				{
					throw new System.InvalidCastException("DataSource must be a valid Link object");
				}
			}
		}

		/// <summary>
		/// Gets or sets the target the link points to
		/// </summary>
		[Browsable(false)]
        public LinkLinkTo LinkTo
        {
            // Defaults to Nothing when never set.
            get { return (LinkLinkTo)(ViewState["LinkTo"] ?? LinkLinkTo.Nothing); }
            set { ViewState["LinkTo"] = value; }
        }
	}
}
