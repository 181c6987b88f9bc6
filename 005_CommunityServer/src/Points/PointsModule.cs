/*
 * Hooks point calculation into post updates, ratings and favorites when the Points component is
 * licensed. Each handler passes its item, the application type and the event state to the points
 * provider.
 */
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Points
{
	public class PointsModule : ICSModule
	{
		public PointsModule()
		{
		}


		#region ICSModule Members

		public void Init(CSApplication csa, System.Xml.XmlNode node)
		{
			if(Valbeto.Registration.Licensing.CommunityServer.IsComponentEnabled("Points"))
			{
				csa.PostPostUpdate += new CSPostEventHandler(csa_AfterUpdatePost);
				csa.Rate += new CSRateEventHandler(csa_Rate);
				csa.Favorite += new CSFavoriteEventHandler(csa_Favorite);
			}
		}

		private void csa_AfterUpdatePost(IContent content, CSPostEventArgs e)
		{
			Post post = content as Post;
			// The site's point-system switch is read at event time, so turning it off stops
			// calculation without re-initializing the module; content other than posts is ignored.
			if(post != null && CSContext.Current.SiteSettings.EnablePointSystem)
			{
				PointsProvider.Instance().CalculatePoints(post, e.ApplicationType, e.State);
			}
		}

		private void csa_Rate(Rating rating, CSEventArgs e)
		{
			if(rating != null && CSContext.Current.SiteSettings.EnablePointSystem)
			{
				PointsProvider.Instance().CalculatePoints(rating, e.ApplicationType, e.State);
			}
		}

		private void csa_Favorite(Favorite favorite, CSEventArgs e)
		{
			if (favorite != null && CSContext.Current.SiteSettings.EnablePointSystem)
			{
				PointsProvider.Instance().CalculatePoints(favorite, e.ApplicationType, e.State);
			}
		}

		#endregion
	}
}
