using System.Xml;

namespace Valbeto.Components
{
    /// <summary>
    /// A provider entry of the configuration under the older Valbeto.Components name; see
    /// Valbeto.Common.Components.Provider.
    /// </summary>
    public class Provider : Valbeto.Common.Components.Provider
    {
        public Provider(XmlAttributeCollection attributes) : base(attributes) { }
    }
}
