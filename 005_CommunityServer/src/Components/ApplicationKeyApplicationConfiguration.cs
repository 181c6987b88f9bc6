using System;
using System.Xml;

namespace CommunityServer.Components
{
	/// <summary>
	/// Settings of an application whose sections are addressed by an application key (blogs,
	/// galleries, groups ...): the key used when a request names none.
	/// </summary>
	[Serializable]
	public abstract class ApplicationKeyApplicationConfiguration : ApplicationConfiguration
	{
		private string _defaultApplicationKey = string.Empty;

		/// <summary>
		/// The application key used when the url names none (attribute defaultApplicationKey).
		/// </summary>
		public string DefautApplicationKey
		{
			get { return _defaultApplicationKey; }
			set { _defaultApplicationKey = value; }
		}

		protected override void Initialize(XmlNode node)
		{
			base.Initialize(node);

			if (node != null)
			{
				XmlAttribute key = node.Attributes["defaultApplicationKey"];
				if (key != null)
					_defaultApplicationKey = key.Value;
			}
		}
	}
}
