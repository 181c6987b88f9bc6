/*
 * Reads a theme's weblog settings from XML; only the Weblogs/MediaSize node is parsed, and
 * MediaSize stays null when that node is absent.
 */
using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
    public class WeblogThemeConfiguration
    {
        MediaSizeThemeConfiguration _mediaSize = null;

        public WeblogThemeConfiguration(XmlNode node)
        {
            XmlNode n = node.SelectSingleNode("Weblogs/MediaSize");
            if (n != null)
                _mediaSize = new MediaSizeThemeConfiguration(n);
        }

        public MediaSizeThemeConfiguration MediaSize
        {
            get { return _mediaSize; }
        }
    }
}
