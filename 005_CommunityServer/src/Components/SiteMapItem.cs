/*
 * Holds one entry of a sitemap XML file: its location, last modification time, change frequency
 * (Daily by default) and priority (0.5 by default), exposed in the string forms a sitemap writer
 * emits.
 */
using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// An item for a sitemap xml file
	/// </summary>
	public class SiteMapItem
	{
		private string _loc = "";
		private DateTime _lastmod;
		private ChangeFreq _changefreq = ChangeFreq.Daily;
		public double _priority = 0.5;

		public SiteMapItem(string loc, DateTime lastmod)
		{
			_loc = loc;
			_lastmod = lastmod;
		}

		public SiteMapItem(string loc, DateTime lastmod, double priority, ChangeFreq changefreq)
		{
			_loc = loc;
			_lastmod = lastmod;
			SetPriority(priority);
			_changefreq = changefreq;
		}

		public string loc {get{return _loc;}}
		public DateTime lastmod {get{return _lastmod;}}
		public string changefeq {get{return _changefreq.ToString();}}
		/// <summary>
		/// Formats to one decimal place and turns a comma separator into a dot, so 0.5 under a
		/// comma culture becomes "0,5" and then "0.5".
		/// </summary>
		public string priority {get{return _priority.ToString("0.0").Replace(',','.');}}

		/// <summary>
		/// Priority should be clamped
		/// </summary>
		public void SetPriority(double d)
		{
			// Out-of-range values are clamped, so -2 becomes 0 and 1.5 becomes 1.
			if ( d < 0 ) _priority = 0;
			else if ( d > 1 ) _priority = 1;
			else _priority = d;
		}

		public void SetChangeFreq(ChangeFreq cf)
		{
			_changefreq = cf;
		}
	}
}
