/*
 * Invitation record that keeps its key, user, email and date in fields, while SectionID,
 * membership type and message live in extended attributes as strings. The Section property looks
 * up and caches the section for the current SectionID, and GetCurrentRelated hands it to callers
 * that ask for a Section.
 */
using System;

namespace CommunityServer.Components
{
	public class UserInvitation : ExtendedAttributes, IRelatedDataContainer
	{
		public UserInvitation() { }

		public Guid InvitationKey
		{
			get { return _invitationKey; }
			set { _invitationKey = value; }
		}
		private Guid _invitationKey;

		public int UserID
		{
			get { return _userID; }
			set { _userID = value; }
		}
		/// <summary>
		/// UserID starts at -1, and DateInvited takes the time the object is created.
		/// </summary>
		private int _userID = -1;

		public int SectionID
		{
			get { return GetInt("SectionID", -1); }
			set { SetExtendedAttribute("SectionID", value.ToString()); }
		}

		public Section Section
		{
			get
			{
				if( SectionID <= 0 )
					return null;

				// Queries again when nothing is cached or SectionID has changed since the last
				// lookup. The query ignores permissions and the language filter, and a miss leaves
				// null.
				if( _section == null || _section.SectionID != SectionID)
				{
                    SectionSet set = Sections.GetSections(new SectionQuery { SectionID = SectionID, IgnorePermissions = true, IgnoreLanguageFilter = true }, CSContext.Current, true, false);
					if( set.HasResults )
						_section = set.SectionList[0];
					else
						_section = null;
				}

				return _section;
			}
		}
		private Section _section;


		public SectionMembershipType SectionMembershipType
		{
			get
			{
				// An empty attribute defaults to Member, and a stored name that is not one of the
				// enum's names makes Enum.Parse throw.
				if(!string.IsNullOrEmpty(GetExtendedAttribute("SectionMembershipType")))
					return (SectionMembershipType) Enum.Parse(typeof(SectionMembershipType), GetExtendedAttribute("SectionMembershipType"));

				return SectionMembershipType.Member;
			}
			set { SetExtendedAttribute("SectionMembershipType", value.ToString()); }
		}
		
        public string Email
		{
			get { return _email; }
			set { _email = value; }
		}
		private string _email;


        public DateTime DateInvited
		{
			get { return _dateInvited; }
			set { _dateInvited = value; }
		}
		private DateTime _dateInvited = DateTime.Now;


        public string Message
		{
			get { return GetExtendedAttribute("Message"); }
			set { SetExtendedAttribute("Message", value); }
		}

        #region IRelatedDataContainer Members

        public bool GetCurrentRelated<T>(out T relatedObject) where T : class
        {
            Type typeT = typeof(T);
            relatedObject = default(T);

            if (Globals.MayBeType(typeof(Section), typeT))
            {
                relatedObject = this.Section as T;
                if (relatedObject != null)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
