/*
 * A Section subtype that carries mailing-list settings: an on/off flag and the list address in
 * fields, and passive mode, list name, welcome and footer text in the section's extended
 * attributes. DetermineEmailAddress builds the full address by appending the configured default
 * domain, and the permission overrides pick forum or weblog rules from the section's application
 * type.
 */
using System.Web;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Mail.Common.Components
{
	/// <summary>
	/// Stores the email address of a list and stores other information related to a mailing list.
	/// </summary>
	public class MailingList : Section
	{
		/// <summary>
		/// Off and empty by default; CSMCSModule sends nothing for a section whose IsMailingList is
		/// false.
		/// </summary>
		internal bool _isMailingList = false;
		internal string _emailAddress = string.Empty;

		public MailingList() {}

		public bool IsMailingList
		{
			get { return _isMailingList; }
			set { _isMailingList = value; }
		}

        public string EmailAddress
		{
			get { return _emailAddress; }
			set { _emailAddress = value; }
		}

        public bool EnableAutoDelete { get; set; }

        public int AutoDeleteThreshold { get; set; }

        public bool PassiveMode
		{
            // Reads false when the attribute has never been set; the value is stored as the bool's
            // string form.
            get { return GetBool("PassiveMode", false); }
            set { SetExtendedAttribute("PassiveMode", value.ToString()); }
		}

        public string PassiveModeAddress
        {
            get { return GetExtendedAttribute("PassiveModeAddress"); }
            set { SetExtendedAttribute("PassiveModeAddress", value); }
        }

        public string ListName
		{
            get { return GetExtendedAttribute("ListName"); }
            set { SetExtendedAttribute("ListName", value); }
		}

        public string WelcomeMessage
		{
            get { return GetExtendedAttribute("WelcomeMessage"); }
            set { SetExtendedAttribute("WelcomeMessage", value); }
		}

        public string FooterMessage
		{
            get { return GetExtendedAttribute("FooterMessage"); }
            set { SetExtendedAttribute("FooterMessage", value); }
		}

        /// <summary>
        /// Forum lists use one shared address, the list address plus the domain; other application
        /// types get an address for the current user from MailingLists.GetListUserEmailID, so the
        /// result depends on who is calling.
        /// </summary>
        public string DetermineEmailAddress()
        {
            if (ApplicationType == ApplicationType.Forum)
            {
                return EmailAddress + CSMConfiguration.Instance().DefaultEmailDomain;
            }
            else
            {
                return MailingLists.GetListUserEmailID(this, CSContext.Current.User) + CSMConfiguration.Instance().DefaultEmailDomain;
            }

        }

	   #region Overridable abstract methods override

		public override PermissionBase DefaultRolePermission
		{
			get
			{
				// Only forum and weblog sections get permissions; any other type gets null here
				// and from the two overrides below.
				if(ApplicationType == ApplicationType.Forum)
					return new ForumPermission();
				else if (ApplicationType == ApplicationType.Weblog)
					return new WeblogPermission();
				return null;
			}
		}

		public override AccessCheckDelegate AccessCheck
		{
			get
			{
				if(ApplicationType == ApplicationType.Forum)
					return ForumPermission.AccessCheck;
				else if (ApplicationType == ApplicationType.Weblog)
					return WeblogPermission.AccessCheck;
				return null;
			}
		}

		public override string Url
		{
			get
			{
				// The list has no URL of its own, so this is always empty.
				return string.Empty;
			}
		}

		public override ValidatePermissionsDelegate ValidatePermissions
		{
			get
			{
				if(ApplicationType == ApplicationType.Forum)
					return ForumPermission.Validate;
				else if (ApplicationType == ApplicationType.Weblog)
					return WeblogPermission.Validate;
				return null;
			}
		}
		#endregion

	}
}
