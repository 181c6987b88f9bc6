using CommunityServer;
using CommunityServer.Components;
using System.Xml;

namespace CommunityServer.Components
{
	public class SectionMembershipModule : ICSModule
	{

		/// <summary>
		/// Create a new instance of the SectionMembershipModule.
		/// </summary>
		public SectionMembershipModule()
		{
		}

		/// <summary>
		/// Called on CSApplication start.
		/// </summary>
		/// <param name="csa">The CSApplication object.</param>
		/// <param name="node">The XmlNode that represents the modules configuration element.</param>
		public void Init(CSApplication csa, XmlNode node)
		{
			csa.PreSectionUpdate += new CSSectionEventHandler(csa_PreSectionUpdate);
			csa.PreUserUpdate += new CSUserEventHandler(csa_PreUserUpdate);
		}

		/// <summary>
		/// Runs before the user update is applied, so memberships are removed while the user row
		/// still exists.
		/// </summary>
		private void csa_PreUserUpdate(CommunityServer.Components.User user, CSEventArgs e)
		{
			if(e.State == ObjectState.Delete)
				SectionMemberships.DeleteSectionMembership(user.UserID);
		}

		/// <summary>
		/// Same as for users: on section delete, every membership row for the section is removed
		/// first.
		/// </summary>
		private void csa_PreSectionUpdate(CommunityServer.Components.Section section, CSEventArgs e)
		{
			if(e.State == ObjectState.Delete)
				SectionMemberships.DeleteSectionMembers(section.SectionID);
		}

	}
}
