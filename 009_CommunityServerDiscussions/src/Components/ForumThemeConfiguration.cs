using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// This class represents the data contained in the Themes/forum folder configuration file.  
	/// </summary>
	public class ForumThemeConfiguration
	{
		private MediaSizeThemeConfiguration _mediaSize;
		public ForumThemeConfiguration(XmlNode node)
		{
			// The path is relative to the given node, so it must be the theme root.
			XmlNode mediaSizeNode = node.SelectSingleNode("Forums/MediaSize");
			// Without that element MediaSize stays null, and callers must check for it.
			if (mediaSizeNode != null)
				_mediaSize = new MediaSizeThemeConfiguration(mediaSizeNode);
		}

		public MediaSizeThemeConfiguration MediaSize
		{
			get { return _mediaSize; }
		}
	}
}
