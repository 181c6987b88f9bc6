using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using System.Web.Caching;
using System.Xml;

namespace CommunityServer.ControlPanel.Components
{
	/// <summary>
	/// The news shown on the control panel's home page: the items of the RSS feed named by the
	/// appSetting "ControlPanelAnnouncementsUrl" (none when unset or unreadable), kept for an hour.
	/// </summary>
	public class AnnouncementsFeed
	{
		public class Announcement
		{
			public string Title { get; set; }
			public string Link { get; set; }
			public string Description { get; set; }
			public DateTime Date { get; set; }
		}

		public static List<Announcement> GetAnnouncements()
		{
			string url = ConfigurationManager.AppSettings["ControlPanelAnnouncementsUrl"];
			if (string.IsNullOrEmpty(url))
				return new List<Announcement>();

			Cache cache = HttpRuntime.Cache;
			List<Announcement> items = cache["CP-Announcements"] as List<Announcement>;
			if (items != null)
				return items;

			items = new List<Announcement>();
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(url);
				foreach (XmlNode item in doc.SelectNodes("//item"))
				{
					Announcement a = new Announcement();
					a.Title = Text(item, "title");
					a.Link = Text(item, "link");
					a.Description = Text(item, "description");
					DateTime date;
					if (DateTime.TryParse(Text(item, "pubDate"), out date))
						a.Date = date;
					items.Add(a);
				}
			}
			catch (Exception)
			{
				// an unreadable feed shows no news
			}
			cache.Insert("CP-Announcements", items, null, DateTime.Now.AddHours(1), Cache.NoSlidingExpiration);
			return items;
		}

		private static string Text(XmlNode parent, string name)
		{
			XmlNode node = parent[name];
			return node == null ? null : node.InnerText;
		}
	}
}
