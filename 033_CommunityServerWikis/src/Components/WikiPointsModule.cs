using System;
using System.Xml;
using System.Web;
using System.Web.Caching;
using System.Web.UI;

using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Awards points for wiki events.
	/// </summary>
	public class WikiPointsModule : ICSModule
	{
		#region ICSModule Members

		/// <summary>
		/// Initializes the specified CSA.
		/// </summary>
		/// <param name="csa">The CSA.</param>
		/// <param name="node">The node.</param>
		/// <see cref="ICSModule"/>
		public void Init(CSApplication csa, XmlNode node)
		{
			// Handlers are added on each Init call, so calling Init twice would calculate points
			// twice per event.
			WikiEvents.AfterAddPage += new PageEventHandler(WikiEvents_AfterAddPage);
			WikiEvents.AfterAddPageComment += new PageCommentEventHandler(WikiEvents_AfterAddPageComment);
			WikiEvents.AfterUpdatePage += new PageEventHandler(WikiEvents_AfterUpdatePage);
		}

        /// <summary>
        /// Handles the AfterUpdatePage event of the WikiEvents control.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void WikiEvents_AfterUpdatePage(Page page, EventArgs e)
        {
            if (page != null)
            {
                // The setting is read from the current request context when each event fires, so a
                // change to it applies without re-registering.
                if (!CSContext.Current.SiteSettings.EnablePointSystem)
                    return;

                // Points are recalculated for the page's author only, not for the user who made
                // the edit, unless those are the same user.
                CommunityServer.Points.PointsProvider.Instance().CalculatePoints(UserFilterType.User, page.UserID);
            }
        }

        /// <summary>
        /// Handles the AfterAddPageComment event of the WikiEvents control.
        /// </summary>
        /// <param name="comment">The comment.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void WikiEvents_AfterAddPageComment(PageComment comment, EventArgs e)
        {
            if (comment != null)
            {
                if (!CSContext.Current.SiteSettings.EnablePointSystem)
                    return;

                // The comment's author is recalculated, not the author of the page.
                CommunityServer.Points.PointsProvider.Instance().CalculatePoints((UserFilterType.User), comment.UserID);
            }
        }

        /// <summary>
        /// Handles the AfterAddPage event of the WikiEvents control.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void WikiEvents_AfterAddPage(Page page, EventArgs e)
        {
            if (page != null)
            {
                if (!CSContext.Current.SiteSettings.EnablePointSystem)
                    return;

                CommunityServer.Points.PointsProvider.Instance().CalculatePoints((UserFilterType.User), page.UserID);

            }
        }
        #endregion
    }
}
