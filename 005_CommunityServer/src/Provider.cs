using System.Xml;

namespace CommunityServer
{
	/// <summary>
	/// One &lt;add name="..." type="..." .../&gt; entry of a providers list in
	/// communityserver.config; attributes other than name and type stay in Attributes. It is the
	/// Valbeto provider entry under the platform's name, so code that casts the entries to
	/// Valbeto.Components.Provider or Valbeto.Common.Components.Provider gets them too.
	/// </summary>
	public class Provider : Valbeto.Components.Provider
	{
		public Provider(XmlAttributeCollection attributes)
			: base(attributes)
		{
		}
	}
}
