using System;
using System.Data;
using System.IO;

namespace CommunityServer.Upgrader
{
	/// <summary>
	/// What the wizard steps gather and hand on: the site's folder and its config files (copied
	/// into the upgrader's folder: web.config becomes the upgrader's own config, so its connection
	/// strings are the site's), the database, the site chosen and the folders of its files.
	/// </summary>
	public class UpgradeInfo
	{
		private readonly string baseDirectory;
		private readonly string locationOfCS;

		public UpgradeInfo(string baseDirectory, string locationOfCS)
		{
			this.baseDirectory = baseDirectory;
			this.locationOfCS = locationOfCS;
		}

		public string LocationOfCS
		{
			get { return locationOfCS; }
		}

		public string CommunityServerConfigSource { get { return Path.Combine(locationOfCS, "communityserver.config"); } }
		public string CommunityServerConfigDestination { get { return baseDirectory + "communityserver.config"; } }
		public string SiteUrlsConfigSource { get { return Path.Combine(locationOfCS, "SiteUrls.config"); } }
		public string SiteUrlsConfigDestination { get { return baseDirectory + "SiteUrls.config"; } }
		public string WebConfigSource { get { return Path.Combine(locationOfCS, "web.config"); } }
		public string WebConfigDestination { get { return baseDirectory + "CommunityServer.Upgrader.exe.config"; } }
		public string ConnectionStringsConfigSource { get { return Path.Combine(locationOfCS, "connectionStrings.config"); } }
		public string ConnectionStringsConfigDestination { get { return baseDirectory + "connectionStrings.config"; } }

		public string ConnectionString { get; set; }
		public string LocationOfFileGalleries { get; set; }
		public string LocationOfPhotoGalleries { get; set; }
		public string LocationOfForumPostAttachments { get; set; }
		public string LocationOfBlogPostAttachments { get; set; }
		public string LocationOfRoleIcons { get; set; }

		/// <summary>
		/// The site to upgrade as "ApplicationName (SettingsID)", and its SettingsID.
		/// </summary>
		public string NameAndIdToUpgrade { get; set; }
		public int SiteIdToUpgrade { get; set; }

		/// <summary>
		/// All sites of the database: columns NameAndId, SettingsId.
		/// </summary>
		public DataTable Sites { get; set; }
	}
}
