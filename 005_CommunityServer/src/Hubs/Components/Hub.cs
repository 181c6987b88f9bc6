using System;
using System.Collections.ObjectModel;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	/// <summary>
	/// A group (hub): a section whose members share sub-application containers (its forum, blog,
	/// media gallery ...). Access follows the hub's memberships (see HubPermission).
	/// </summary>
	public class Hub : Section
	{
		public Hub()
		{
			ApplicationType = ApplicationType.Hub;
		}

		public override PermissionBase DefaultRolePermission
		{
			get { return new HubPermission(); }
		}

		public override AccessCheckDelegate AccessCheck
		{
			get { return new AccessCheckDelegate(HubPermission.AccessCheck); }
		}

		public override ValidatePermissionsDelegate ValidatePermissions
		{
			get { return new ValidatePermissionsDelegate(HubPermission.Validate); }
		}

		public override string Url
		{
			get { return HubUrls.Instance().HomePage(ApplicationKey); }
		}

		/// <summary>
		/// Whether users join at once (true) or their requests wait for approval.
		/// </summary>
		public bool MembershipIsOpen
		{
			get { return GetBool("MembershipIsOpen", false); }
			set { SetExtendedAttribute("MembershipIsOpen", value.ToString()); }
		}

		/// <summary>
		/// The hub's description as its owners edit it (HTML).
		/// </summary>
		public string HtmlDescription
		{
			get { return Description; }
			set { Description = value ?? string.Empty; }
		}

		/// <summary>
		/// The description as shown: HTML on web pages, plain text elsewhere (feeds, mail ...).
		/// </summary>
		public string RenderedDescription(PostTarget target)
		{
			if (target == PostTarget.Web || target == PostTarget.WebQuote || target == PostTarget.Unknown)
				return HtmlDescription;
			return Formatter.RemoveHtml(HtmlDescription);
		}

		public string Theme
		{
			get { return GetExtendedAttribute("Theme"); }
			set { SetExtendedAttribute("Theme", value); }
		}

		public string AvatarUrl
		{
			get { return GetExtendedAttribute("AvatarUrl"); }
			set { SetExtendedAttribute("AvatarUrl", value); }
		}

		public bool EnablePages
		{
			get { return GetBool("EnablePages", true); }
			set { SetExtendedAttribute("EnablePages", value.ToString()); }
		}

		public bool EnableContact
		{
			get { return GetBool("EnableContact", true); }
			set { SetExtendedAttribute("EnableContact", value.ToString()); }
		}

		/// <summary>
		/// Whether the hub offers RSS feeds of its tags (004/009 TagRssLink).
		/// </summary>
		public bool EnableTagsRss
		{
			get { return GetBool("EnableTagsRss", true); }
			set { SetExtendedAttribute("EnableTagsRss", value.ToString()); }
		}

		/// <summary>
		/// The container the given application keeps for this hub (e.g. its forum), or null.
		/// </summary>
		public IContentContainer GetSubApplicationContainer(ApplicationType applicationType, bool enabledOnly)
		{
			CSApplicationData application = ApplicationSet.Applications[applicationType];
			if (application == null || !application.SupportsHubs || (enabledOnly && !application.Enabled))
				return null;
			return application.GetContainer(this, enabledOnly);
		}

		/// <summary>
		/// The containers of every application that keeps one for this hub.
		/// </summary>
		public Collection<IContentContainer> GetAllSubApplicationContainers(bool enabledOnly)
		{
			Collection<IContentContainer> containers = new Collection<IContentContainer>();
			foreach (CSApplicationData application in ApplicationSet.Applications)
			{
				if (application.ApplicationType == ApplicationType.Hub || !application.SupportsHubs || (enabledOnly && !application.Enabled))
					continue;

				IContentContainer container = application.GetContainer(this, enabledOnly);
				if (container != null)
					containers.Add(container);
			}
			return containers;
		}
	}
}
