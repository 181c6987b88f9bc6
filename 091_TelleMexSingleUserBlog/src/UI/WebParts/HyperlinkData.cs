/*
 * Holds one link's name, address and description, with no checks, so any of the three may be null
 * or empty.
 */
using System;

namespace TelleMex.SingleUserBlog.UI.WebParts
{
    /// <summary>
    /// One link of the FavoritesWebPart; serializable because the list is kept with the page's
    /// personalization.
    /// </summary>
    [Serializable]
    public class HyperlinkData
    {
        private string _displayName;
        private string _url;
        private string _description;

        /// <summary>
        /// A link made with this constructor has all three values null until its properties are
        /// set.
        /// </summary>
        public HyperlinkData() { }

        public HyperlinkData(string displayName, string url, string description)
        {
            _displayName = displayName;
            _url = url;
            _description = description;
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        /// <summary>
        /// The address is stored exactly as given, with no checks.
        /// </summary>
        public string URL
        {
            get { return _url; }
            set { _url = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
}
