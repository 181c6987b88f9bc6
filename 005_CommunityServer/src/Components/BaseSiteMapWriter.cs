using System;
using System.Collections.Generic;
using System.Xml;

namespace CommunityServer.Components
{	
	// SiteMap information may be found at:
	// http://www.sitemaps.org/protocol.php
	// ... this is an XML Schema that defines the elements and attributes that can appear:
	// http://www.sitemaps.org/schemas/sitemap/0.9/sitemap.xsd

	/// <summary>
	/// Encapsulates creating SiteMap Xml from site objects.
	/// </summary>
	public abstract class BaseSiteMapWriter : BaseSyndicationWriter
	{
		public BaseSiteMapWriter(List<Post> posts, Section section, string baseUrl) : base(posts, section, baseUrl) { }

		/// <summary>
		/// Builds the site map.
		/// </summary>
		protected override void Build()
		{
			StartDocument();

			SetNamespaces();

			// If building the items fails, the error text goes into an XML comment and the
			// document is still closed.
			try
			{
				BuildItems();
			}
			catch(Exception e)
			{
				this.WriteRaw("<!--" + e.ToString() + "-->");
			}

			// Closes the root element opened by StartDocument.
			EndDocument();
		}

		protected abstract void StartDocument();
		protected abstract void BuildItems();
		protected abstract void StartItem();

		protected virtual void SetNamespaces()
		{
			// Writes xmlns as an attribute of the root element, so it must follow StartDocument
			// before any child element is written.
			WriteAttributeString("xmlns", "http://www.sitemaps.org/schemas/sitemap/0.9");
		}

		protected virtual string WritePubDate(Post post) 
		{
			DateTime dt = post.PostDate;
			// "r" gives an RFC 1123 date in UTC.
			return dt.ToUniversalTime().ToString("r");
		}

		protected virtual string GetUserName(Post post)
		{
			return post.Username;
		}

		protected void EndItem()
		{
			WriteEndElement();
		}

		protected void EndChannel()
		{
			WriteEndElement();
		}

		protected void EndDocument()
		{
			WriteEndElement();
		}

		/// <summary>
		/// Pads month and day to two digits, so 5 March 2024 becomes "2024-03-05"; the year is not
		/// padded.
		/// </summary>
		protected string FormatDate(System.DateTime dateTime)
		{
			//SiteMap Protocol requires the following date format: yyyy-mm-dd
			string strDateTime = dateTime.Year.ToString() + "-";
			
			if(dateTime.Month.ToString().Length == 1)
				strDateTime = strDateTime + "0" + dateTime.Month + "-";
			else
				strDateTime = strDateTime + dateTime.Month + "-";

			if(dateTime.Day.ToString().Length == 1)
				strDateTime = strDateTime + "0" + dateTime.Day;
			else
				strDateTime = strDateTime + dateTime.Day;
			
			return strDateTime;
		}

	}
}
