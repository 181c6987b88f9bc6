using System;
using System.Globalization;

namespace CommunityServer.Components
{
	/// <summary>
	/// A built syndication feed kept in the cache with the values a conditional GET is checked against.
	/// </summary>
	public class CachedFeed
	{
		private DateTime lastModified;
		private string etag;
		private string xml;

		/// <summary>
		/// A null etag is derived from lastModified, so every feed can be answered with an ETag header.
		/// </summary>
		public CachedFeed(DateTime lastModified, string etag, string xml)
		{
			// HTTP dates carry whole seconds only, so the stored date is cut to seconds to compare
			// with If-Modified-Since.
			this.lastModified = new DateTime(lastModified.Ticks - (lastModified.Ticks % TimeSpan.TicksPerSecond), lastModified.Kind);
			this.etag = etag ?? this.lastModified.Ticks.ToString(CultureInfo.InvariantCulture);
			this.xml = xml;
		}

		public DateTime LastModified
		{
			get { return lastModified; }
		}

		public string Etag
		{
			get { return etag; }
		}

		public string Xml
		{
			get { return xml; }
		}

		/// <summary>
		/// True when the client's copy is current: its If-None-Match names this feed's ETag, or,
		/// without an If-None-Match, its If-Modified-Since is not older than LastModified.
		/// </summary>
		public bool IsCacheOK(string ifNoneMatch, string ifModifiedSince)
		{
			if (!string.IsNullOrEmpty(ifNoneMatch))
				return ifNoneMatch.Trim().Trim('"') == etag.Trim('"');

			if (!string.IsNullOrEmpty(ifModifiedSince))
			{
				DateTime since;
				if (DateTime.TryParse(ifModifiedSince, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out since))
					return since >= lastModified.ToUniversalTime();
			}

			return false;
		}
	}
}
