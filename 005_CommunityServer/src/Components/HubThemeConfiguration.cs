/*
 * Reads the Hubs/MediaSize child of a theme configuration node; MediaSize stays null when that
 * child is absent.
 */
using System.Xml;

namespace CommunityServer.Components
{
	public class HubThemeConfiguration
	{
		private MediaSizeThemeConfiguration _mediaSize;

		public HubThemeConfiguration(XmlNode node)
		{
			XmlNode mediaSizeNode = node.SelectSingleNode("Hubs/MediaSize");
			if(mediaSizeNode != null)
			{
				_mediaSize = new MediaSizeThemeConfiguration(mediaSizeNode);
			}
		}

		public MediaSizeThemeConfiguration MediaSize
		{
			get { return _mediaSize; }
		}
	}
}
