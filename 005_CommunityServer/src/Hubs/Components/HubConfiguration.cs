/*
 * Holds the settings of the hub application with built-in defaults: pages on, a default hub avatar
 * image, 80x80 avatars with all avatar options enabled, a contact auto-moderate score of 10, and
 * no disabled sub-applications. Callers get the shared instance through Instance, which hands this
 * type and a cache flag to ApplicationConfiguration.Instance and casts the result. The overrides
 * at the end give the base class this type's config section path, default theme folder and
 * application type. Sub-applications are switched on and off by rebuilding the
 * DisabledSubApplications array rather than editing it in place.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	/// <summary>
	/// Marked serializable so the configuration object can be serialized along with its base class
	/// state.
	/// </summary>
	[Serializable]
	public class HubConfiguration : ThemedApplicationKeyApplicationConfiguration
	{
		#region Properties

        private bool _enablePages = true;
        public bool EnablePages
        {
            get { return _enablePages; }
            set { _enablePages = value; }
        }

		private string _defaultAvatarUrl = "~/utility/defaulthub.gif";
		public string DefaultAvatarUrl
		{
			get { return _defaultAvatarUrl; }
			set { _defaultAvatarUrl = value; }
		}


		/// <summary>
		/// Starts as an empty array rather than null, so a new instance reports every
		/// sub-application as enabled.
		/// </summary>
		private CommunityServer.Components.ApplicationType[] _disableSubApplications = new CommunityServer.Components.ApplicationType[0];

		public CommunityServer.Components.ApplicationType[] DisabledSubApplications
		{
			get { return _disableSubApplications; }
			set { _disableSubApplications = value; }
		}

		/// <summary>
		/// Checks to see if the specific sub-application type is disabled
		/// </summary>
		/// <param name="appType"></param>
		/// <returns></returns>
		public bool IsSubApplicationDisabled(CommunityServer.Components.ApplicationType appType)
		{
			// The setter accepts null, so a null array is treated the same as an empty one,
			// meaning nothing is disabled.
			if (this.DisabledSubApplications != null)
			{
				for (int i = 0; i < this.DisabledSubApplications.Length; i++)
				{
					if (this.DisabledSubApplications[i] == appType)
						return true;
				}
			}
			return false;
		}

		public void EnableSubApplication(CommunityServer.Components.ApplicationType appType)
		{
			List<CommunityServer.Components.ApplicationType> apptypes = new List<CommunityServer.Components.ApplicationType>(this.DisabledSubApplications);
			if (apptypes.Contains(appType))
			{
				// List.Remove deletes only the first match, so if the array was set with
				// duplicates, for example [Blog, Blog], enabling Blog leaves [Blog] and it stays
				// disabled.
				apptypes.Remove(appType);
				this.DisabledSubApplications = apptypes.ToArray();
			}
		}

		public void DisableSubApplication(CommunityServer.Components.ApplicationType appType)
		{
			List<CommunityServer.Components.ApplicationType> apptypes = new List<CommunityServer.Components.ApplicationType>(this.DisabledSubApplications);
			// Adds a type only when it is absent, so repeated calls never create duplicates, and
			// the array is replaced only when it actually changes.
			if (!apptypes.Contains(appType))
			{
				apptypes.Add(appType);
				this.DisabledSubApplications = apptypes.ToArray();
			}
		}

		private int _contactAutoModerateScore = 10;
		public int ContactAutoModerateScore
		{
			get { return _contactAutoModerateScore; }
			set { _contactAutoModerateScore = value; }
		}

		
		private int _avatarWidth = 80;
		public int AvatarWidth
		{
			get { return _avatarWidth; }
			set { _avatarWidth = value; }
		}

		private int _avatarHeight = 80;
		public int AvatarHeight
		{
			get { return _avatarHeight; }
			set { _avatarHeight = value; }
		}

		private bool _enableAvatars = true;
		public bool EnableAvatars
		{
			get { return _enableAvatars; }
			set { _enableAvatars = value; }
		}

		private bool _enableUploadedAvatars = true;
		public bool EnableUploadedAvatars
		{
			get { return _enableUploadedAvatars; }
			set { _enableUploadedAvatars = value; }
		}

		private bool _enableSelectableAvatars = true;
		public bool EnableSelectableAvatars
		{
			get { return _enableSelectableAvatars; }
			set { _enableSelectableAvatars = value; }
		}


		#endregion

		#region Initializing

		/// <summary>
		/// The type key that Instance passes to the base lookup to find or build this
		/// configuration.
		/// </summary>
		private static readonly Type thisType = typeof(HubConfiguration);

		public static HubConfiguration Instance()
		{
			// The parameterless overload always allows the cached instance to be returned.
			return Instance(true);
		}

		public static HubConfiguration Instance(bool useCache)
		{
			// The "as" cast yields null rather than throwing if the base lookup returns an object
			// that is not a HubConfiguration.
			return CommunityServer.Components.ApplicationConfiguration.Instance(thisType,useCache) as HubConfiguration;
		}

		protected override void Initialize(XmlNode node)
		{
			// The base class parses the shared themed application settings from the node before
			// any hub-specific handling.
			base.Initialize(node);

			if (node != null)
			{
				XmlAttributeCollection attributes = node.Attributes;
			}
		}

		protected override string ThemeLocationDefault()
		{
			// Default root folder for hub themes, used when no theme location is configured.
			return "~/Themes/Hubs/";
		}

		protected override string ConfigSection
		{
			get { return "CommunityServer/Hub"; }
		}

		public override CommunityServer.Components.ApplicationType ApplicationType
		{
			get { return CommunityServer.Components.ApplicationType.Hub; }
		}

		#endregion
	}
}
