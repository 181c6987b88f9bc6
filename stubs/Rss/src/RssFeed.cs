// Stand-in for the RSS.NET library (namespace Rss): RssFeed.Read fetches and parses an RSS 2.0 (or
// 0.9x) feed into channels and items; a "304 Not Modified" answer gives an empty feed marked Cached.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;

namespace Rss
{
	public class RssFeed
	{
		private RssChannelCollection channels = new RssChannelCollection();

		public RssChannelCollection Channels
		{
			get { return channels; }
		}

		/// <summary>
		/// True when the server answered that the feed has not changed since the request's conditions.
		/// </summary>
		public bool Cached { get; private set; }

		public static RssFeed Read(HttpWebRequest request)
		{
			try
			{
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (Stream stream = response.GetResponseStream())
				{
					return Read(stream);
				}
			}
			catch (WebException ex)
			{
				HttpWebResponse response = ex.Response as HttpWebResponse;
				if (response != null && response.StatusCode == HttpStatusCode.NotModified)
				{
					response.Close();
					RssFeed cached = new RssFeed();
					cached.Cached = true;
					return cached;
				}
				throw;
			}
		}

		public static RssFeed Read(Stream stream)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(stream);

			RssFeed feed = new RssFeed();
			foreach (XmlNode channelNode in doc.SelectNodes("/rss/channel"))
				feed.channels.Add(RssChannel.Parse(channelNode));
			return feed;
		}

		internal static string Text(XmlNode parent, string name)
		{
			XmlNode node = parent[name];
			return node == null ? null : node.InnerText;
		}

		internal static Uri ToUri(string text)
		{
			Uri uri;
			if (!string.IsNullOrEmpty(text) && Uri.TryCreate(text.Trim(), UriKind.RelativeOrAbsolute, out uri))
				return uri;
			return null;
		}
	}

	public class RssChannelCollection : List<RssChannel>
	{
	}

	public class RssItemCollection : List<RssItem>
	{
	}

	public class RssCategoryCollection : List<RssCategory>
	{
	}

	public class RssChannel
	{
		private RssItemCollection items = new RssItemCollection();

		public string Title { get; set; }

		public Uri Link { get; set; }

		public string Description { get; set; }

		public RssItemCollection Items
		{
			get { return items; }
		}

		internal static RssChannel Parse(XmlNode node)
		{
			RssChannel channel = new RssChannel();
			channel.Title = RssFeed.Text(node, "title") ?? string.Empty;
			channel.Link = RssFeed.ToUri(RssFeed.Text(node, "link"));
			channel.Description = RssFeed.Text(node, "description") ?? string.Empty;
			foreach (XmlNode itemNode in node.SelectNodes("item"))
				channel.items.Add(RssItem.Parse(itemNode));
			return channel;
		}
	}

	public class RssItem
	{
		private RssCategoryCollection categories = new RssCategoryCollection();

		public string Title { get; set; }

		public string Description { get; set; }

		public Uri Link { get; set; }

		/// <summary>
		/// The address of the item's comments page.
		/// </summary>
		public string Comments { get; set; }

		/// <summary>
		/// The slash:comments count; 0 when the feed gives none.
		/// </summary>
		public int CommentCount { get; set; }

		/// <summary>
		/// MinValue when the item has no (readable) pubDate.
		/// </summary>
		public DateTime PubDate { get; set; }

		public RssGuid Guid { get; set; }

		public RssCategoryCollection Categories
		{
			get { return categories; }
		}

		internal static RssItem Parse(XmlNode node)
		{
			RssItem item = new RssItem();
			item.Title = RssFeed.Text(node, "title") ?? string.Empty;
			item.Description = RssFeed.Text(node, "description") ?? string.Empty;
			item.Link = RssFeed.ToUri(RssFeed.Text(node, "link"));
			item.Comments = RssFeed.Text(node, "comments");
			item.PubDate = ParseDate(RssFeed.Text(node, "pubDate"));

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.LocalName == "comments" && child.NamespaceURI == "http://purl.org/rss/1.0/modules/slash/")
				{
					int count;
					if (int.TryParse(child.InnerText.Trim(), out count))
						item.CommentCount = count;
				}
			}

			foreach (XmlNode categoryNode in node.SelectNodes("category"))
				item.categories.Add(new RssCategory(categoryNode.InnerText, categoryNode.Attributes["domain"] == null ? null : categoryNode.Attributes["domain"].Value));

			XmlNode guidNode = node["guid"];
			if (guidNode != null)
			{
				XmlAttribute permaLink = guidNode.Attributes["isPermaLink"];
				DBBool isPermaLink = permaLink == null ? DBBool.Null : (string.Compare(permaLink.Value.Trim(), "false", StringComparison.OrdinalIgnoreCase) == 0 ? DBBool.False : DBBool.True);
				item.Guid = new RssGuid(guidNode.InnerText.Trim(), isPermaLink);
			}

			return item;
		}

		/// <summary>
		/// RFC 822 dates ("Sat, 07 Sep 2002 09:42:31 GMT", also with +hhmm offsets or zone names).
		/// </summary>
		internal static DateTime ParseDate(string text)
		{
			if (string.IsNullOrEmpty(text))
				return DateTime.MinValue;

			text = text.Trim();
			string[] zones = { "GMT", "UT", "UTC", "EST", "EDT", "CST", "CDT", "MST", "MDT", "PST", "PDT", "Z" };
			string[] offsets = { "+0000", "+0000", "+0000", "-0500", "-0400", "-0600", "-0500", "-0700", "-0600", "-0800", "-0700", "+0000" };
			for (int i = 0; i < zones.Length; i++)
			{
				if (text.EndsWith(" " + zones[i], StringComparison.OrdinalIgnoreCase))
				{
					text = text.Substring(0, text.Length - zones[i].Length) + offsets[i];
					break;
				}
			}

			string[] formats = { "ddd, d MMM yyyy HH:mm:ss zzz", "d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm zzz", "d MMM yyyy HH:mm zzz" };
			DateTime date;
			string normalized = System.Text.RegularExpressions.Regex.Replace(text, @"([+-]\d\d)(\d\d)$", "$1:$2");
			if (DateTime.TryParseExact(normalized, formats, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date))
				return DateTime.SpecifyKind(date, DateTimeKind.Utc);
			if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
				return DateTime.SpecifyKind(date, DateTimeKind.Utc);
			return DateTime.MinValue;
		}
	}

	public class RssCategory
	{
		public RssCategory(string name, string domain)
		{
			Name = name;
			Domain = domain;
		}

		public string Name { get; set; }

		public string Domain { get; set; }
	}

	public class RssGuid
	{
		public RssGuid(string name, DBBool permaLink)
		{
			Name = name;
			PermaLink = permaLink;
		}

		public string Name { get; set; }

		/// <summary>
		/// The isPermaLink attribute; Null when the feed leaves it out.
		/// </summary>
		public DBBool PermaLink { get; set; }
	}

	/// <summary>
	/// A three-valued boolean; ToString gives "DBBool.Null", "DBBool.False" or "DBBool.True".
	/// </summary>
	public struct DBBool
	{
		public static readonly DBBool Null = new DBBool(0);
		public static readonly DBBool False = new DBBool(-1);
		public static readonly DBBool True = new DBBool(1);

		private readonly int value;

		private DBBool(int value)
		{
			this.value = value;
		}

		public bool IsNull { get { return value == 0; } }

		public bool IsTrue { get { return value > 0; } }

		public bool IsFalse { get { return value < 0; } }

		public override string ToString()
		{
			return value == 0 ? "DBBool.Null" : (value > 0 ? "DBBool.True" : "DBBool.False");
		}
	}
}
