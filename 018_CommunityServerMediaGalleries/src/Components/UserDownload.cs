/*
 * Holds one user's download record for a post: the user, the total download count and the latest
 * download date. The URL, username, display name and email properties read straight through to
 * User, so they throw if User was never set.
 */
using System;
using CommunityServer.Components;
using User = CommunityServer.Components.User;

namespace CommunityServer.MediaGalleries.Components
{
	public class UserDownload
	{
		public UserDownload()
		{
		}

		private User _user;
		public User User
		{
			get { return _user; }
			set { _user = value; }
		}

		private DateTime _latestDownloadDate;
		public DateTime LatestDownloadDate
		{
			get { return _latestDownloadDate; }
			set {_latestDownloadDate = value; }
		}

		private int _totalDownloads;
		public int TotalDownloads
		{
			get { return _totalDownloads; }
			set {_totalDownloads = value;}
		}

		private int _postID;
		public int PostID
		{
			get{return _postID;}
			set{_postID = value;}
		}

		public string ViewUserURL 
		{
			get
			{
				return SiteUrls.Instance().UserProfile(User.UserID);
			}
		}
		
		public string Username
		{
			get
			{
				return User.Username;
			}
		}

		public string UserDisplayName
		{
			get
			{
				return User.DisplayName;
			}
		}

		public string UserEmail
		{
			get
			{
				return User.Email;
			}
		}



	}
}
