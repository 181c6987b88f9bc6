using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// The site's named content (articles, ads and other editable page parts), kept by the data
	/// provider and cached by ID and by name until changed. Urls are the named urls of
	/// SiteUrls.config: "content_article" (name), "cp_content_article" (id), "cp_content_ads",
	/// "cp_content_edit".
	/// </summary>
	public static class Contents
	{
		private static string CacheKey(int id)
		{
			return "Content-ID:" + id;
		}

		private static string CacheKey(string name)
		{
			return "Content-Name:" + name.ToLowerInvariant();
		}

		public static Content GetContent(int contentID, bool cacheable)
		{
			string key = CacheKey(contentID);
			Content content = cacheable ? CSCache.Get(key) as Content : null;
			if (content == null)
			{
				content = CommonDataProvider.Instance().GetContent(contentID);
				if (content != null && cacheable)
					CSCache.Insert(key, content, CSCache.MinuteFactor * 5);
			}
			return content;
		}

		/// <summary>
		/// The content of the given name; a new (not existing) content of that name when none is
		/// stored, so that it can be written.
		/// </summary>
		public static Content GetContent(string name)
		{
			string key = CacheKey(name);
			Content content = CSCache.Get(key) as Content;
			if (content == null)
			{
				content = CommonDataProvider.Instance().GetContent(name);
				if (content == null)
					return new Content(0, name, null, null, null, DateTime.Now, false);
				CSCache.Insert(key, content, CSCache.MinuteFactor * 5);
			}
			return content;
		}

		public static List<Content> GetAllContent()
		{
			return CommonDataProvider.Instance().GetAllContent() ?? new List<Content>();
		}

		public static Content Add(Content content)
		{
			content.ID = CommonDataProvider.Instance().CreateContent(content);
			Expire(content);
			return content;
		}

		public static void Update(Content content)
		{
			CommonDataProvider.Instance().UpdateContent(content);
			Expire(content);
		}

		private static void Expire(Content content)
		{
			CSCache.Remove(CacheKey(content.ID));
			if (!string.IsNullOrEmpty(content.Name))
				CSCache.Remove(CacheKey(content.Name));
		}

		public static string ArticleUrl(string name)
		{
			return SiteUrls.Instance().UrlData.FormatUrl("content_article", Globals.UrlEncodePathComponent(name));
		}

		public static string EditArticleUrl(int contentID)
		{
			return SiteUrls.Instance().UrlData.FormatUrl("cp_content_article", contentID);
		}

		public static string EditAdUrl()
		{
			return SiteUrls.Instance().UrlData.FormatUrl("cp_content_ads");
		}

		public static string EditContentUrl()
		{
			return SiteUrls.Instance().UrlData.FormatUrl("cp_content_edit");
		}
	}
}
