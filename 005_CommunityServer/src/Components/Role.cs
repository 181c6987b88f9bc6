/*
 * A role identified by a GUID and a name: equality requires both to match, and ordering goes by
 * case-insensitive name unless the IDs match.
 */
using System;

namespace CommunityServer.Components
{
	[Serializable]
	public class Role : IComparable
	{
		private string name;
		private string description;
		/// <summary>
		/// An empty GUID means no ID has been assigned yet, which IsRoleIDAssigned tests.
		/// </summary>
		private Guid roleID = System.Guid.Empty;

		public Role()
		{
		}

		public Role(Guid roleID, string name)
		{
			this.roleID = roleID;
			this.name = name;
		}

		public Guid RoleID
		{
			get { return roleID; }
			set { roleID = value; }
		}

		public string Name
		{
			get {return name;}
			set {name = value;}
		}

		public string Description
		{
			get {return description;}
			set {description = value;}
		}

		public override bool Equals(object obj)
		{
			var r = obj as Role;
			if(r != null && r.RoleID == RoleID && r.Name == Name)
				return true;
			return false;
		}

		public bool IsRoleIDAssigned
		{
			get { return RoleID != System.Guid.Empty; }
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}


		#region IComparable Members

		public int CompareTo(Object obj)
		{
			Role r = obj as Role;
			if(r != null)
			{
				// Equal IDs give 0 whatever the names; otherwise the names compare
				// case-insensitively, so "admin" against "Admin" also gives 0. A non-Role argument
				// gives -1.
				if (RoleID == r.RoleID)
					return 0;
				else
					return string.Compare(Name, r.Name, true);
			}
			else
				return -1;
		}

		#endregion
	}
}
