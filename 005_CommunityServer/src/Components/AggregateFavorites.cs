using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{

	///<summary>
	/// Methods to assist with aggregate favorites
	///</summary>
	///<remarks>
	/// Only applications which have favorites support will
	/// be included in application lists.
	/// This class is a static class.
	///</remarks>
	public static class AggregateFavorites
	{
		///<summary>
		/// Used to populate the favorites list for the specified user
		/// and chooses between blogs, photos, and forums.  Used for the
		/// Aggregate favorites page.
		///</summary>
		///<returns>
		/// <see cref="PagedSet" />
		///</returns>
		public static PagedSet<IFavorableContent> GetFavorites(User user, int pageSize, int pageIndex)
		{
			List<IFavorableContent> lis = new List<IFavorableContent>();

			// # of blogs, photos, and forums
			int numPages = 0;
			int numItems = 0;

			// get the number of applications that support favorites
			//
			int numApps = 0;
			// Counts the enabled applications that support favorites; each one is asked for a
			// share of the page.
			foreach(CSApplicationData app in ApplicationSet.Applications)
			{
				if(app.Enabled && app.SupportsFavorites)
					numApps++;
			}

			// nothing to return
			//
			if(numApps == 0)
				return new PagedSet<IFavorableContent>(pageIndex, pageSize);

			// divide the page size by the numer of blogs, photos, and forums to get the page size
			//
			int pSize = (pageSize/numApps) + ((pageSize % numApps) > 0 ? 1 : 0);

			// get the favorites for each application
			//
			foreach(CSApplicationData app in ApplicationSet.Applications)
			{
				if(app.Enabled && app.SupportsFavorites)
				{
					// get the favorites from the application
					//
					PagedSet<IFavorableContent> favorites = app.GetFavorites(user, pageIndex, pSize);
					if(favorites != null)
					{
						// add the items
						//
						foreach(IFavorableContent o in favorites.Items)
							lis.Add(o);

						// get the number of pages the application has
						//
						int pages = favorites.TotalItems/pSize + (favorites.TotalItems % numApps > 0 ? 1 : 0);
						if(pages > numPages)
							numPages = pages;
						numItems += favorites.TotalItems;
					}
				}
			}

			// sort by title
			//
			lis.Sort(delegate(IFavorableContent c1, IFavorableContent c2){return c1.TitleHtml(PostTarget.Web).CompareTo(c2.TitleHtml(PostTarget.Web));});

			return new PagedSet<IFavorableContent>(pageIndex, pageSize, (int)numItems, lis);
		}

		/// <summary>
		/// Populates a <see cref="PagedSet" /> of <see cref="IFavorableContent"/> from results of an
		/// <see cref="CommunityServer.Components.FavorableContentQuery"/>
		/// </summary>
		/// <param name="query"><see cref="CommunityServer.Components.FavorableContentQuery"/> which holds the details for the favorableContentquery to perform</param>
		/// <returns><see cref="PagedSet"/> of <see cref="IFavorableContent"/></returns>
		public static PagedSet<IFavorableContent> GetFavorites(FavorableContentQuery query)
		{
			// Without a user, an empty page is returned rather than an error.
			if(query.User != null)
			{
				return GetFavorites(query.User, query.PageSize, query.PageIndex);
			}
			else
			{
				return new PagedSet<IFavorableContent>(query.PageIndex, query.PageSize);
			}
		}
	}
}
