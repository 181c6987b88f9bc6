using System;
using System.Collections.Generic;

namespace CommunityServer.Components
{
	/// <summary>
	/// Encapsulates clean site map loc/lastmod
	/// </summary>
	public class SiteMapWriter:BaseSiteMapWriter
	{
		private List<SiteMapItem> items;

		public SiteMapWriter(List<SiteMapItem> _items, List<Post> posts, Section s, string baseUrl) : base(posts, s, baseUrl) 
		{
			items = _items;
		}

		/// <summary>
		/// Start the urlset element.
		/// </summary>
		protected override void StartDocument()
		{
			WriteStartElement("urlset");
		}

		protected override void BuildItems()
		{
			int i = 1;
			foreach (SiteMapItem item in items)
			{
				//limit the number of items to 50,000
				if (i < 50000)
				{
					this.StartItem();
					WriteItem(item);
					this.EndItem();
					i++;
				}
			}
		}

		/// <summary>
		/// Start the item element.
		/// </summary>
		protected override void StartItem()
		{
			WriteStartElement("url");
		}

		/// <summary>
		/// writes all the child item nodes of the item element
		/// </summary>
		/// <param name="item"></param>
		protected virtual void WriteItem(SiteMapItem item)
		{
			WriteStartElement("loc");
			WriteString(FormatUrl(item.loc));
			WriteEndElement();

			WriteStartElement("lastmod");
			WriteString(FormatDate(item.lastmod));
			WriteEndElement();

			WriteStartElement("changefreq");
			WriteString(item.changefeq);
			WriteEndElement();

			// The priority is left out when it is exactly "0.5", the sitemap default.
			if (!item.priority.Equals("0.5"))
			{
				WriteStartElement("priority");
				WriteString(item.priority);
				WriteEndElement();
			}
		}

		protected override string EnclosureUrl(PostAttachment pa)
		{
			return null;
		}
	}
}
