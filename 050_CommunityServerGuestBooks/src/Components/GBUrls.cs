using System;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.GuestBooks.Components 
{
	/// <summary>
	/// Guestbook Urls
	///	Centralized management of url formatting in views
	/// </summary>
	public class GBUrls:ApplicationUrls 
	{
		private static readonly GBUrls _instance = new GBUrls();
		private GBUrls():base(){}

		public static GBUrls Instance() 
		{
			return _instance;
		}

		/// <summary>
		/// Convert username to app key and encode it
		/// </summary>
		private string ConvertUsernameToAppKey(string username) 
		{
			Globals.ValidateApplicationKey(username, out username);
			return Globals.UrlEncode(username);
		}

		#region Book Urls
		/// <summary>
		///  Url format path: book_User
		/// </summary>
		public string Book(string username) 
		{
			string urlName = "book_User";
			object[] urlParameters = {ConvertUsernameToAppKey(username)};
			return FormatUrl(urlName, urlParameters);
		}

		/// <summary>
		///  Url format path: book_UserRedirect
		/// </summary>
		public string Book(string username, bool isRedirect) 
		{
			string urlName = "book_UserRedirect";
			object[] urlParameters = {ConvertUsernameToAppKey(username), isRedirect};
			return FormatUrl(urlName, urlParameters);
		}
		#endregion

		#region Post Links
		/// <summary>
		/// Url format path: book_PostLink
		/// </summary>
		public string PostList(string appKey, int postid, int pageIndex) 
		{
			string urlName = "book_PostLink";
			object[] urlParameters = {appKey, postid, pageIndex};
			return FormatUrl(urlName, urlParameters);
		}
		#endregion
	}
}
