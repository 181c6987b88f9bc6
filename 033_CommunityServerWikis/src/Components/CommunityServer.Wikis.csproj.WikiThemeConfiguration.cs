namespace CommunityServer.Wikis.Components
{
  using System.Xml;
  using System.Web.Caching;
  using CommunityServer.Components;
  using Valbeto.Common.Components;

  /// <summary>
  /// A Configuration class that overrides the base ThemeConfiguration
  /// to add some of the wiki specific tags
  /// </summary>
  public class WikiThemeConfiguration
  {
    private MediaSizeThemeConfiguration _mediaSize;

    /// <summary>
    /// The node is expected to contain a Wikis/MediaSize child; if it is absent, MediaSize stays
    /// null and callers must allow for that.
    /// </summary>
    public WikiThemeConfiguration(XmlNode node)
    {
        XmlNode themeWikis = node.SelectSingleNode("Wikis/MediaSize");
        
        if (themeWikis != null) 
            _mediaSize = new MediaSizeThemeConfiguration(themeWikis);
     
    }

    public MediaSizeThemeConfiguration MediaSize
    {
        get { return _mediaSize; }
    }
  }
}
