using System.Collections.Generic;
using System.Xml;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	/// <summary>
	/// The extra profile fields of the site: the keys of the extended attributes a registration
	/// form fills from controls of the same ID, listed in communityserver.config as
	/// &lt;ExtendedUserData&gt;&lt;add key="..." /&gt;&lt;/ExtendedUserData&gt; inside &lt;CommunityServer&gt;.
	/// </summary>
	public static class ExtendedUserData
	{
		public static List<string> Fields
		{
			get
			{
				List<string> fields = new List<string>();
				XmlNode node = CSConfiguration.GetConfig().GetConfigSection("CommunityServer/ExtendedUserData");
				if (node != null)
				{
					foreach (XmlNode child in node.ChildNodes)
					{
						XmlAttribute key = child.Attributes == null ? null : child.Attributes["key"];
						if (child.Name == "add" && key != null && key.Value.Length > 0)
							fields.Add(key.Value);
					}
				}
				return fields;
			}
		}
	}
}
