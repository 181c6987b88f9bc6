/*
 * Lazily loads an RSS feed from a URL. The first read or write of Title or RssFeedItems fetches
 * the feed once, and TotalItems, which counts the items, does the same; Url does not. If the fetch
 * fails, Title stays equal to the URL and the item list stays empty.
 */
using System.Collections.Generic;
using System.Net;
using Valbeto.Common.Components;
using Rss;
using CommunityServer.Components;

namespace CommunityServer.Components
{
    public class TemporaryRssFeed
    {
        private string _title;
        private string _url;
        private List<TemporaryRssFeedItem> _rssFeedItems;
        private bool _isPopulated;

        public TemporaryRssFeed(string url)
        {
            _url = url;
            // The URL is the fallback title until a channel title is loaded.
            _title = _url;
            _rssFeedItems = new List<TemporaryRssFeedItem>();
        }

        public string Title
        {
            get
            {
                EnsurePopulated();
                return _title; 
            }
            set
            {
                EnsurePopulated();
                _title = value; 
            }
        }

        public string Url
        {
            get 
            {
                return _url; 
            }
            set 
            {
                _url = value; 
            }
        }

        public int TotalItems
        {
            get { return RssFeedItems.Count; }
        }

        public List<TemporaryRssFeedItem> RssFeedItems
        {
            get
            {
                EnsurePopulated();
                return _rssFeedItems; 
            }
            set
            {
                EnsurePopulated();
                _rssFeedItems = value; 
            }
        }

        public bool IsPopulated
        {
            get { return _isPopulated; }
        }

        protected virtual void EnsurePopulated()
        {
            if (_isPopulated)
                return;

            // The flag is set before Populate runs, so when Populate assigns Title and
            // RssFeedItems their EnsurePopulated calls return at once and nothing recurses.
            _isPopulated = true;
            Populate();
        }

        protected virtual void Populate()
        {
            RssFeed rssFeed = null;

            try
            {
                // Request creation and reading are wrapped, so any network or parse error leaves
                // the feed empty.
                HttpWebRequest request = TRequest.CreateRequest(Url);

                if (request != null)
                {
                    // The timeout is in milliseconds, so the wait is five seconds.
                    request.Timeout = 5000;
                    rssFeed = RssFeed.Read(request);
                }
            }
            catch { }

            // Only the first channel is used.
            if (rssFeed != null && rssFeed.Channels != null && rssFeed.Channels.Count >= 1)
            {
                if (!string.IsNullOrEmpty(rssFeed.Channels[0].Title))
                    Title = Formatter.RemoveHtml(rssFeed.Channels[0].Title, 250);
                if (rssFeed.Channels[0].Link != null)
                {
                    Url = Globals.EnsureHtmlEncoded(rssFeed.Channels[0].Link.ToString());

                    // A link that does not pass the HTTP URL check leaves Url empty.
                    if (!Globals.IsValidHttpUrl(Url))
                        Url = string.Empty;
                }

                string link;
                foreach (RssItem item in rssFeed.Channels[0].Items)
                {
                    link = Globals.EnsureHtmlEncoded(item.Link.ToString());

                    // An item link that does not pass the check is kept as an empty string; the
                    // item is still added.
                    if (!Globals.IsValidHttpUrl(link))
                        link = string.Empty;

                    RssFeedItems.Add(new TemporaryRssFeedItem(link, Formatter.RemoveHtml(item.Title, 250), Formatter.RemoveHtml(item.Description, 250)));

                    // The check follows the add, so at most 21 items are kept: the loop stops once
                    // the count reaches 21.
                    if (RssFeedItems.Count > 20)
                        break;
                }
            }
        }
    }
}
