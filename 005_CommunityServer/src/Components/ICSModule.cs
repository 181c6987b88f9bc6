using System.Xml;

namespace CommunityServer.Components
{ 
    /// <summary>
    /// Defines methods for a CS module, which is a code snippet that is executed in an automated fashion when an associated
    /// event occurs.
    /// </summary>
	public interface ICSModule
	{
        /// <summary>
        /// Configures the module.
        /// </summary>
        /// <param name="csa">The CommunityServer weblog context.</param>
        /// <param name="node">The configuration node to use for configuring the module.</param>
        void Init(CSApplication csa, XmlNode node);
    }
}
