using System.Security;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace CommunityServer.Components
{
	/// <summary>
	/// The SOAP header of the platform's posting web services: who posts, and to which section
	/// (its application key).
	/// </summary>
	public class CSServiceCredentials : SoapHeader
	{
		public string Username;
		public string Password;
		public string SectionName;
	}

	/// <summary>
	/// Base of the posting web services (gallery, file gallery): each web method logs the caller
	/// in from the Credentials header, and LoginSetSection also finds the section the service works
	/// on (AllocateSection of the service).
	/// </summary>
	public abstract class CSWebServiceBase : WebService
	{
		public CSServiceCredentials Credentials;

		private User currentUser;

		protected User CurrentUser
		{
			get { return currentUser; }
		}

		/// <summary>
		/// Validates the header's user name and password; a missing header or a failed login stops
		/// the call with a SecurityException.
		/// </summary>
		protected void Login()
		{
			if (Credentials == null || Globals.IsNullorEmpty(Credentials.Username))
				throw new SecurityException("No credentials were given.");

			User user = new User();
			user.Username = Credentials.Username;
			user.Password = Credentials.Password;
			if (Users.ValidUser(user) != LoginUserStatus.Success)
				throw new SecurityException("The user name or password is not valid.");

			currentUser = Users.GetUser(-1, user.Username, false, false);
			CSContext.Current.User = currentUser;
		}

		protected void LoginSetSection()
		{
			Login();
			AllocateSection();
		}

		/// <summary>Finds the section named by Credentials.SectionName and checks the user's access to it.</summary>
		protected abstract void AllocateSection();
	}
}
