using Minonex.WVH;

namespace Minonex.WebServices
{
	/// <summary>
	/// Flat user record with public fields. Every string starts empty, not null.
	/// </summary>
	public class User
	{
		/// <summary>
		/// Username of the user
		/// </summary>
		public string Username;
		/// <summary>
		/// Password of the user
		/// </summary>
		public string Password;
		/// <summary>
		/// Name of the template that user can use to access his/her services
		/// </summary>
		public string Template;
		/// <summary>
		/// First name of the user
		/// </summary>
		public string FirstName;
		/// <summary>
		/// Middle name of the user
		/// </summary>
		public string MiddleName;
		/// <summary>
		/// Last name of the user
		/// </summary>
		public string LastName;
		/// <summary>
		/// Status of Administrative access granted to user
		/// </summary>
		public bool Admin;
		/// <summary>
		/// E-mail address of the user
		/// </summary>
		public string Email;
		/// <summary>
		/// Phone number of the user
		/// </summary>
		public string Phone;
		/// <summary>
		/// Description about the user object
		/// </summary>
		public string Description;
		/// <summary>
		/// User status to decide to allow the user to access his/her available services
		/// </summary>
		public bool Enabled;
		/// <summary>
		/// User's street 
		/// </summary>
		public string Street;
		/// <summary>
		/// User's City
		/// </summary>
		public string City;
		/// <summary>
		/// User's State
		/// </summary>
		public string State;
		/// <summary>
		/// User's Country
		/// </summary>
		public string Country;
		/// <summary>
		/// User's Company
		/// </summary>
		public string Company;
		/// <summary>
		/// User's Department
		/// </summary>
		public string Department;
		/// <summary>
		/// User's Office
		/// </summary>
		public string Office;
		/// <summary>
		/// User's Alternate E-mail address
		/// </summary>
		public string AlternateEMail;
		public string SecretQuestion;
		public string SecretAnswer;
		/// <summary>
		/// Starts at zero in the constructor, and nothing in this class changes it.
		/// </summary>
		public int PasswordRetrievalAttempts;

		public User()
		{
			// 
			// Initialize the defaults
			//
			Username = "";
			Password = "";
			Template = "";
			FirstName = "";
			MiddleName = "";
			LastName = "";
			Admin = false;
			Email = "";
			Phone = "";
			Description = "";
			// New users are enabled by default, while Admin stays false.
			Enabled = true;
			Street = "";
			City = "";
			State = "";
			Country = "";
			Company = "";
			Department = "";
			Office = "";
			AlternateEMail = "";
			SecretQuestion = "";
			SecretAnswer = "";
			PasswordRetrievalAttempts = 0;
		} 
	}
	/// <summary>
	/// Update counterpart of User. It has no Password or Template field, and it carries the four
	/// per-service objects, which start null.
	/// </summary>
	public class UserForUpdate
	{
		/// <summary>
		/// Username of the user
		/// </summary>
		public string Username;
		/// <summary>
		/// First name of the user
		/// </summary>
		public string FirstName;
		/// <summary>
		/// Middle name of the user
		/// </summary>
		public string MiddleName;
		/// <summary>
		/// Last name of the user
		/// </summary>
		public string LastName;
		/// <summary>
		/// Status of Administrative access granted to user
		/// </summary>
		public bool Admin;
		/// <summary>
		/// E-mail address of the user
		/// </summary>
		public string Email;
		/// <summary>
		/// Phone number of the user
		/// </summary>
		public string Phone;
		/// <summary>
		/// Description about the user object
		/// </summary>
		public string Description;
		/// <summary>
		/// User status to decide to allow the user to access his/her available services
		/// </summary>
		public bool Enabled;
		/// <summary>
		/// User's street 
		/// </summary>
		public string Street;
		/// <summary>
		/// User's City
		/// </summary>
		public string City;
		/// <summary>
		/// User's State
		/// </summary>
		public string State;
		/// <summary>
		/// User's Country
		/// </summary>
		public string Country;
		/// <summary>
		/// User's Company
		/// </summary>
		public string Company;
		/// <summary>
		/// User's Department
		/// </summary>
		public string Department;
		/// <summary>
		/// User's Office
		/// </summary>
		public string Office;
		/// <summary>
		/// User's Alternate E-mail address
		/// </summary>
		public string AlternateEMail;
		public string SecretQuestion;
		public string SecretAnswer;
		public int PasswordRetrievalAttempts;
		/// <summary>
		/// Web server (IIS) specific properties
		/// </summary>
		public User_W3SVC w3svc;
		/// <summary>
		/// FTP server (IIS) securific properties
		/// </summary>
		public User_MSFTPSVC msftpsvc;
		/// <summary>
		/// FrontPage Server specific properties
		/// </summary>
		public User_FRONTPAGE frontpage;
		/// <summary>
		/// Mail server specific properties
		/// </summary>
		public User_MAIL mail;

		public UserForUpdate()
		{
			// 
			// Initialize the defaults
			//
			Username = "";
			FirstName = "";
			MiddleName = "";
			LastName = "";
			Admin = false;
			Email = "";
			Phone = "";
			Description = "";
			// Enabled defaults to true here as well, so an update built without setting it carries
			// true. Admin defaults to false in the same way.
			Enabled = true;
			Street = "";
			City = "";
			State = "";
			Country = "";
			Company = "";
			Department = "";
			Office = "";
			AlternateEMail = "";
			SecretQuestion = "";
			SecretAnswer = "";
			PasswordRetrievalAttempts = 0;
			// The service objects are left null. A caller that sends settings for a service must
			// assign that service's object.
			this.w3svc = null;
			this.msftpsvc = null;
			this.frontpage = null;
			this.mail = null;
		}
	}
}
