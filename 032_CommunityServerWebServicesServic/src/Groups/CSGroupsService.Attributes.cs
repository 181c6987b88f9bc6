/*
 * Supplies the group-specific hooks of the shared extended-attribute handling: finding the group a
 * request names along with the caller's right on it, building an attribute's URL, and saving a
 * changed group.
 */
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Common.Rest;

namespace CommunityServer.WebServices.Services.Groups
{
	/// <summary>
	/// The extended attributes of a group ("groups/{id}/attributes/{key}"), which group administrators
	/// may change, as the other services give those of their sections.
	/// </summary>
	public partial class CSGroupsService
	{
		protected override ExtendedAttributePermission GetExtendedAttributeObject(RequestInfo ri, out ExtendedAttributes eaobj)
		{
			Hub group = null;
			ExtendedAttributePermission permission = ExtendedAttributePermission.None;

			// Only requests under "groups" resolve a group; any other request returns None with a
			// null object.
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("groups"))
			{
				group = GetHub(ParseSubRequest(ri));

				// Group administrators get Write; everyone else gets None, even when the group
				// exists.
				if (group != null && CSContext.Current.User.IsGroupAdministrator)
					permission = ExtendedAttributePermission.Write;
			}

			eaobj = group;
			return permission;
		}

		protected override string GetExtendedAttributeUrl(ExtendedAttributes eaobj, string key)
		{
			Hub group = eaobj as Hub;
			return group == null ? null : urls.GroupAttributeUrl(group.SectionID, key);
		}

		protected override void SaveExtendedAttribute(ExtendedAttributes eaobj)
		{
			Hub group = eaobj as Hub;
			if (group != null)
			{
				Hubs.Components.Hubs.Update(group);
				// The cache is expired after the update, so later reads see the changed
				// attributes.
				Hubs.Components.Hubs.ExpireCache(group);
			}
		}
	}
}
