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

		public UserInfo() {}

		public UserInfo(UserData user, VirtualServiceUserInfo[] services)
		{
			User = user;
			Services = services;
		}
	}
}
