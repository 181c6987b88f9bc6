using System.Collections.Specialized;
using System.Xml;

namespace CommunityServer
{
	/// <summary>
	/// One &lt;add name="..." type="..." .../&gt; entry of a providers list in
	/// communityserver.config; attributes other than name and type stay in Attributes.
	/// </summary>
	public class Provider
	{
		private string name;
		private string providerType;
		private NameValueCollection providerAttributes = new NameValueCollection();

		public Provider(XmlAttributeCollection attributes)
		{
			name = attributes["name"].Value;
			XmlAttribute typeAttribute = attributes["type"];
			providerType = typeAttribute == null ? null : typeAttribute.Value;

			foreach (XmlAttribute attribute in attributes)
			{
				if (attribute.Name != "name" && attribute.Name != "type")
					providerAttributes.Add(attribute.Name, attribute.Value);
			}
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Assembly-qualified type name of the provider class.
		/// </summary>
		public string Type
		{
			get { return providerType; }
		}

		public NameValueCollection Attributes
		{
			get { return providerAttributes; }
		}
	}
}
