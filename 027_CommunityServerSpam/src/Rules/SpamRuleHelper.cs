/*
 * Static helpers shared by spam rules: counting regex matches of one term across a post's text
 * fields, counting link-like substrings, and asking the database how many recent posts came from
 * an IP address. The private constructor keeps the class from being instantiated.
 */
using System;
using System.Text.RegularExpressions;
using CommunityServer.Blogs.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.Spam.Rules
{
	public class SpamRuleHelper
	{
		private SpamRuleHelper()
		{}

		public static int CountBadWord(string word, Post post)
		{
			int count = 0;
			if(word.Trim().Length > 0)
			{
				try
				{
					// Matches are counted separately in the body, the subject and, for blog and
					// gallery posts, their name and URL fields, so one occurrence in each of two
					// fields counts as 2.
					Regex query = new Regex(word.Trim(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
					count = query.Matches(post.Body).Count;
					count += query.Matches(post.Subject).Count;

					WeblogPost weblogPost = post as WeblogPost;
					if(weblogPost != null)
					{
						if (weblogPost.HasSubmittedUserName)
							count += query.Matches(weblogPost.SubmittedUserName).Count;
						if (!Globals.IsNullorEmpty(weblogPost.TrackBackName))
							count += query.Matches(weblogPost.TrackBackName).Count;
						if (weblogPost.HasTitleUrl)
							count += query.Matches(weblogPost.TitleUrl).Count;
					}

					MediaGalleryPost mediaGalleryPost = post as MediaGalleryPost;
					if(mediaGalleryPost != null)
					{
						if (mediaGalleryPost.HasSubmittedUserName)
							count += query.Matches(mediaGalleryPost.SubmittedUserName).Count;
						if (mediaGalleryPost.HasTitleUrl)
							count += query.Matches(mediaGalleryPost.TitleUrl).Count;
					}
				}
				catch(Exception ex)
				{
					// A pattern that won't compile, or a failure while matching, is logged as a
					// warning and the count gathered so far is returned, so one bad term does not
					// stop the calling rule.
					EventLogs.Warn("The following term could not be processed by a spam rule " +  word, "Spam Rules", 444, ex, CSContext.Current.SettingsID);
				}
			}

			return count;
		}

		public static int CountLinks(string content)
		{
			string regexPattern = @"(?:(?:ftp|http|https|mailto):\/{0,2}|(?:www|ftp|mail)\.)(?:[a-zA-Z0-9\-\@]{1,63}\.)+[a-zA-Z]{2,63}";
			return Regex.Matches(content, regexPattern, RegexOptions.IgnoreCase ).Count;
		}

		public static int GetPostCountFromIPAddress(string ipAddress, int duration)
		{
			System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[]
				{
					SqlHelper.CreateParameter("@IPAddress", System.Data.SqlDbType.NVarChar, 64, ipAddress),
					SqlHelper.CreateParameter("@Duration", System.Data.SqlDbType.Int, duration),
					SqlHelper.CreateParameter("@SettingsID", System.Data.SqlDbType.Int, CSContext.Current.SettingsID)
				};

			int count = (int)SqlHelper.ExecuteScalar("spam_GetRecentPostCountFromIP", parameters);
			return count;
		}

	}
}
