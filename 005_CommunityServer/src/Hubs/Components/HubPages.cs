/*
 * Creates, updates, deletes and reads hub pages through HubDataProvider, with caching in two
 * layers: the request's CSContext.Items and CSCache. Before Create saves a page, FormatHubPage
 * checks or derives the page Name, records the IP address and raises PrePost and BeforePost. Each
 * write clears the single-page cache key and every cached HubPageQuery result, so later list
 * queries reload from the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	public class HubPages
	{
		/// <summary>
		/// A name may start with digits but must contain at least one non-digit after them,
		/// followed by up to 224 more characters. For example, "123" fails and "123 notes" matches.
		/// </summary>
		public static readonly string PageNamePattern = "^[0-9]*[^0-9].{0,224}$";

		public static void FormatHubPage(HubPage page)
		{
		    if (!string.IsNullOrEmpty(page.Name))
		    {
	            // A Name that is already set must match the pattern, or an ArgumentException is
	            // thrown.
	            if (!Regex.IsMatch(page.Name, PageNamePattern, RegexOptions.IgnoreCase))
	            {
	                throw new ArgumentException(string.Format("Invalid name format. Must match pattern {0}", PageNamePattern));
	            }
		    }
            else
		    {
                // With no Name set, one is derived from Subject: invalid characters become spaces,
                // runs of spaces collapse, and the result is trimmed, lowercased and cut to 225
                // characters. If the result still fails the pattern, as "42" would, Name stays
                // empty.
                string roughPath = CSRegex.SpacerSingleLineRegex().Replace(CSRegex.NameInvalidCharsRegex().Replace(page.Subject, " "), " ").Trim().ToLower();
                if (roughPath.Length > 225)
                    roughPath = roughPath.Substring(0, 225).Trim();

                if (Regex.IsMatch(roughPath, PageNamePattern, RegexOptions.IgnoreCase))
                    page.Name = roughPath;
		    }

			// The IP address is recorded only for new pages, during a web request, when the site
			// setting EnableTrackPostsByIP is on.
			if(page.PostID <= 0)
			{
				CSContext csContext = CSContext.Current;
				if(csContext.IsWebRequest && csContext.SiteSettings.EnableTrackPostsByIP)
				{
					string ipAddress = csContext.Context.Request.UserHostAddress;
					if(ipAddress != null)
						page.UserHostAddress = ipAddress;
				}
			}

			// FormattedBody starts as a copy of Body, so PrePost and BeforePost handlers work on
			// it.
			page.FormattedBody = page.Body;
			CSEvents.PrePost(page, ObjectState.Create, ApplicationType.Hub);
			CSEvents.BeforePost(page, ObjectState.Create, ApplicationType.Hub);
		}

		public static void Create(int hubID, HubPage page)
		{
			CSContext csContext = CSContext.Current;

			page.SectionID = hubID;
			page.PostDate = DateTime.Now;
			page.UserID = csContext.User.UserID;
			page.Username = csContext.User.Username;

			FormatHubPage(page);

			HubDataProvider.Instance().CreateHubPage(page);

			// The cache is cleared only if the provider set a positive PostID.
			if (page.PostID > 0)                
				ClearHubPageCache(page.SectionID, page.PostID);

			CSEvents.AfterPost(page, ObjectState.Create, ApplicationType.Hub);

		}

		/// <summary>
		/// Update does not call FormatHubPage, so the Name is not checked and no IP address is
		/// recorded.
		/// </summary>
		public static void Update(HubPage page)
		{
			page.FormattedBody = page.Body;

			CSEvents.PrePost(page, ObjectState.Update, ApplicationType.Hub);
			CSEvents.BeforePost(page, ObjectState.Update, ApplicationType.Hub);

			HubDataProvider.Instance().UpdateHubPage(page, CSContext.Current.User.UserID);
			ClearHubPageCache(page.SectionID, page.PostID);
			CSEvents.AfterPost(page, ObjectState.Update, ApplicationType.Hub);
		}

		public static void Delete(HubPage page)
		{
			// The provider deletes by ThreadID, while the cache is cleared by PostID.
			HubDataProvider.Instance().DeleteHubPage(page.SectionID, page.ThreadID);
			ClearHubPageCache(page.SectionID, page.PostID);
		}

		public static HubPage GetHubPage(int postID)
		{
			return GetHubPage(postID, true);			
		}

		public static HubPage GetHubPage(int postID, bool useCache)
		{
			CSContext csContext = CSContext.Current;
			int userId = Users.GetUser(true).UserID;
			// The key is made of the site settings ID and the post ID only.
			string key = string.Format("HubPage-Site:{0}PostID:{1}", csContext.SiteSettings.SettingsID, postID);					
			// The request's Items are checked first, even when useCache is false.
			HubPage post = csContext.Items[key] as HubPage;
			if( post == null )
			{
                if (useCache)
                    post = CSCache.Get(key) as HubPage;
				if( post == null )
				{
				    post = HubDataProvider.Instance().GetHubPage(postID, userId);
					// The loaded page, null included, is stored in the request's Items, so later
					// reads in the same request skip the database.
					csContext.Items.Add(key,post);
                    if (useCache)
        			    CSCache.Insert(key, post, CSCache.MinuteFactor, CacheItemPriority.BelowNormal);
				}

			}
			return post;
		}	

		public static ThreadSet GetHubPages(HubThreadQuery query)
		{
            return GetHubPages(query, true);
		}

        /// <summary>
        /// Gets a page. If <see cref="cacheable"/> is <c>true</c> the page will be retrieved from the cache, otherwise a fresh page will be retrieved from the database.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="cacheable"></param>
        /// <returns></returns>
        public static ThreadSet GetHubPages(HubThreadQuery query, bool cacheable)
		{
            CSContext csContext = CSContext.Current;
            // The key includes the query's own key and the roles cache key, so users whose roles
            // differ get separate cached results, each kept for five minutes.
            string key = cacheable ? string.Format("HubPageQuery-{0}{1}", query.Key(csContext.SettingsID, ApplicationType.Hub), csContext.RolesCacheKey) : null;
            ThreadSet ts = null;
            if (cacheable)
                ts = CSCache.Get(key) as ThreadSet;
            if (ts == null)
            {
                ts = HubDataProvider.Instance().GetHubPages(query);
                if (cacheable)
                    CSCache.Insert(key, ts, CSCache.MinuteFactor * 5, CacheItemPriority.BelowNormal);
            }
            return ts;
        }

        public static void ClearHubPageCache(int hubID, int postID)
		{
			
			CSContext context = CSContext.Current;
			// A postID of -1 clears nothing. Otherwise, besides the single page, every
			// HubPageQuery entry is removed, because any page change can alter list results.
			if (postID != -1)
			{
                CSCache.Remove(string.Format("HubPage-Site:{0}PostID:{1}", context.SiteSettings.SettingsID, postID));
                CSCache.RemoveByPattern(@"HubPageQuery\-.*");
			}
		}
	}
}
