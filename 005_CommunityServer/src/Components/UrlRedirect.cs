/*
 * Holds one stored URL with its description and impression count, and derives a short link from
 * the ID passed through Base36.NumberToBase36.
 */
using System;
using System.Data.SqlClient;
using CommunityServer.Components.HttpHandler;

namespace CommunityServer.Components 
{
	/// <summary>
	/// Class to encapsulate an Url to be displayed.
	/// </summary>
	public class UrlRedirect : System.IComparable
	{
		private int     _id;
		private string  _url;
        private string  _description;
		private int     _impressions;


        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public int Impressions
        {
            get { return _impressions; }
            set { _impressions = value; }
        }

        public string Base36ID
        {
            get { return Base36.NumberToBase36(this.ID); }
        }

        //Builds the full tiny Url pointing to: r.ashx
        public string TinyUrl
        {
            // The converted ID is the entire query string, with no parameter name, appended to the
            // full home URL.
            get { return Globals.FullPath(Globals.GetSiteUrls().Home) + "r.ashx?" + Base36ID; }
        }

        public UrlRedirect()
		{
		}

		/// <summary>
		/// Sets all four fields at once; the parameterless constructor leaves ID and Impressions at
		/// zero and the strings null.
		/// </summary>
		public UrlRedirect (int id, string url, string description, 
                            int impressions)
		{
			_id = id;
			_url = url;
            _description = description;
			_impressions = impressions;
		}

        public int CompareTo(object obj)
        {
            return 0;
        } 
	}
}
