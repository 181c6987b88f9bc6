using System;
using Minonex.Lib.WVH;

namespace Minonex.WVH
{
	/// <summary>
	/// A user (or administrator) account. Password is the clear text being set; EPassword is the
	/// stored, encrypted one. UserDetails holds the serialized profile (see MinonexFormatter).
	/// </summary>
	[Serializable]
	public class UserData
	{
		public UserKey UserID;
		/// <summary>The user's organisation unit (site).</summary>
		public OUKey OUID;
		public string UserName;
		/// <summary>Short name of the user's site (organisation unit).</summary>
		public string OUName;
		/// <summary>The user's Windows account name.</summary>
		public string sAMAccountName;
		public string Password;
		public string EPassword;
		public string FirstName;
		public string MiddleName;
		public string LastName;
		public string FullName;
		public bool IsAdmin;
		/// <summary>An account the installation made (the first administrator): it can be neither suspended nor removed.</summary>
		public bool IsPersistent;
		/// <summary>An administrator's role (AdminRole value).</summary>
		public int Role;
		/// <summary>The id of the skin the user chose.</summary>
		public int CurrentSkin;
		public bool Enabled;
		public string Email;
		public string AlternateEMail;
		public string Phone;
		public string Description;
		public string Street;
		public string City;
		public string State;
		public string Country;
		public string Zip;
		public string POBox;
		public string Company;
		public string Department;
		public string Office;
		public string SecretQuestion;
		public string SecretAnswer;
		public int PasswordRetrievalAttempts;
		public string UserDetails;

		public UserData() {}

		/// <summary>
		/// Fills the fields from the &lt;property name="..."&gt; children of an EXML node whose
		/// names match a field (ignoring case).
		/// </summary>
		public UserData(EXMLNode node)
		{
			EDictionary.EDictionary2Class(new EDictionary(node), this);
		}
	}

	/// <summary>The users a search found: the first totalcount entries of users.</summary>
	public class UserInfoList
	{
		public int totalcount;
		public UserInfo[] users;
	}

	/// <summary>A user with the services it has.</summary>
	public class UserInfo
	{
		public UserData User;
		public VirtualServiceUserInfo[] Services;

		/// <summary>A new user: its data is filled in afterwards.</summary>
		public UserInfo() { User = new UserData(); }

		public UserInfo(UserData user) : this(user, new VirtualServiceUserInfo[0]) {}

		public UserInfo(UserData user, VirtualServiceUserInfo[] services)
		{
			User = user;
			Services = services;
		}

		/// <summary>The components of all the user's services.</summary>
		[System.Xml.Serialization.XmlIgnore]
		public VirtualServiceComponentUserData[] ServiceOptions
		{
			get
			{
				System.Collections.ArrayList components = new System.Collections.ArrayList();
				if (Services != null)
					foreach (VirtualServiceUserInfo service in Services)
						if (service.Components != null)
							components.AddRange(service.Components);
				return (VirtualServiceComponentUserData[])components.ToArray(typeof(VirtualServiceComponentUserData));
			}
		}
	}
}
