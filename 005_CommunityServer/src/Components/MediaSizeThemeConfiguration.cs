using System.Xml;

namespace CommunityServer.Components
{
	/// <summary>
	/// The MediaSize node of an application's theme configuration: it names the theme values that
	/// hold the largest media width and height (attributes widthProperty and heightProperty) and
	/// the sizes used when the theme sets none (attributes width and height). A height of 0 lets
	/// the height follow the width.
	/// </summary>
	public class MediaSizeThemeConfiguration
	{
		private string _widthProperty = "maximumMediaWidth";
		private string _heightProperty = "maximumMediaHeight";
		private int _width = 550;
		private int _height = 0;

		public MediaSizeThemeConfiguration(XmlNode node)
		{
			XmlAttribute att = node.Attributes["widthProperty"];
			if (att != null)
				_widthProperty = att.Value;

			att = node.Attributes["heightProperty"];
			if (att != null)
				_heightProperty = att.Value;

			att = node.Attributes["width"];
			if (att != null)
				_width = int.Parse(att.Value);

			att = node.Attributes["height"];
			if (att != null)
				_height = int.Parse(att.Value);
		}

		public int GetMaxWidth(ThemeConfigurationData data)
		{
			return data.GetIntValue(_widthProperty, _width);
		}

		public int GetMaxHeight(ThemeConfigurationData data)
		{
			return data.GetIntValue(_heightProperty, _height);
		}
	}
}
