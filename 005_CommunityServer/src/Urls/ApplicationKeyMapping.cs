/*
 * Pairs a location name with a regular expression compiled once, ignoring case; IsMatch finds the
 * pattern anywhere in a URL unless the pattern itself is anchored.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;


namespace CommunityServer.Urls
{
	public class ApplicationKeyMapping
	{
		private string _locationName;

		public string LocationName
		{
			get {return _locationName;}
		}

		private Regex regex;

		public ApplicationKeyMapping(string locationName, string pattern)
		{
			_locationName = locationName;
			regex = new Regex(pattern,RegexOptions.IgnoreCase | RegexOptions.Compiled);
		}

		public Boolean IsMatch(string url)
		{
			return regex.IsMatch(url);
		}

	}


}
