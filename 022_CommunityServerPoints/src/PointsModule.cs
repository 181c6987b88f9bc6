/*
 * Hooks point recalculation into the application's post-update, rate and favorite events,
 * subscribing only if the licensing check for the "Points" component passes at Init. Each handler
 * checks the site's EnablePointSystem setting again at event time and forwards the object, its
 * application type and its state to the shared PointsProvider instance.
 */
using System.Xml;
using System.Web;
using System.Security.Permissions;
using CommunityServer.Components;
using static Valbeto.Registration.Licensing;

namespace CommunityServer.Points
{
	public class PointsModule : ICSModule
	{
		public PointsModule()
		{
		}

		public void Init(CSApplication csa, XmlNode node)
		{
			if(! Valbeto.Registration.Licensing.CommunityServer.IsComponentEnabled("Points"))
				return;

			csa.PostPostUpdate += new CSPostEventHandler(csa_AfterUpdatePost);
			csa.Rate += new CSRateEventHandler(csa_Rate);
			csa.Favorite += new CSFavoriteEventHandler(csa_Favorite);
		}

		private void csa_AfterUpdatePost(IContent content, CSPostEventArgs e)
		{
			// The cast gives null for any content that is not a Post, and such content is ignored.
			Post post = content as Post;
			if(post != null && CSContext.Current.SiteSettings.EnablePointSystem)
				PointsProvider.Instance().CalculatePoints(post, e.ApplicationType, e.State);
		}

		private void csa_Rate(Rating rating, CSEventArgs e)
		{
			if(rating != null && CSContext.Current.SiteSettings.EnablePointSystem)
				PointsProvider.Instance().CalculatePoints(rating, e.ApplicationType, e.State);
		}

		private void csa_Favorite(Favorite favorite, CSEventArgs e)
		{
			if(favorite != null && CSContext.Current.SiteSettings.EnablePointSystem)
				PointsProvider.Instance().CalculatePoints(favorite, e.ApplicationType, e.State);
		}
	}
}
