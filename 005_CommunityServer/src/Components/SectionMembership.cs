using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// A user's relation (owner, manager, member, pending member) to a section.
	/// </summary>
	public class SectionMembership
	{
		private Section section;
		private User user;

		public SectionMembership()
		{
			SectionID = -1;
			MembershipType = SectionMembershipType.None;
			PreviousMembershipType = SectionMembershipType.None;
			ApplicationType = ApplicationType.Unknown;
			DateAdded = DateTime.MinValue;
		}

		public SectionMembership(int sectionID, int userID, ApplicationType applicationType, SectionMembershipType membershipType) : this()
		{
			SectionID = sectionID;
			UserID = userID;
			ApplicationType = applicationType;
			MembershipType = membershipType;
		}

		public int SectionID { get; set; }

		public int UserID { get; set; }

		public ApplicationType ApplicationType { get; set; }

		public SectionMembershipType MembershipType { get; set; }

		/// <summary>
		/// The type before the last change, for handlers that react to promotions and demotions.
		/// </summary>
		public SectionMembershipType PreviousMembershipType { get; set; }

		/// <summary>
		/// When the membership was stored; MinValue while it is not stored yet.
		/// </summary>
		public DateTime DateAdded { get; set; }

		/// <summary>
		/// True until the data provider has stored the membership.
		/// </summary>
		public bool IsNew()
		{
			return DateAdded == DateTime.MinValue;
		}

		public Section Section
		{
			get
			{
				if (section == null && SectionID > 0)
					section = Sections.GetSection(SectionID, ApplicationType);
				return section;
			}
			set
			{
				section = value;
				if (value != null)
				{
					SectionID = value.SectionID;
					ApplicationType = value.ApplicationType;
				}
			}
		}

		public User User
		{
			get
			{
				if (user == null && UserID > 0)
					user = Users.GetUser(UserID, false);
				return user;
			}
			set
			{
				user = value;
				if (value != null)
					UserID = value.UserID;
			}
		}
	}
}
