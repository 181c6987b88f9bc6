using System;
using Minonex.WVH;

namespace Minonex.Client
{
	/// <summary>
	/// The command-line tools' connection to the provisioning engine: one engine proxy and one
	/// login per process.
	/// </summary>
	public class Backend
	{
		private static ProvEngineSoap provEngine;

		/// <summary>The login of the last successful LogIn; null before it and after LogOut.</summary>
		public static LoginInfo login;

		/// <summary>The engine's web service; made on first use, pointed at by the ProvEngineUrl setting.</summary>
		public static ProvEngineSoap ProvEngine
		{
			get
			{
				if (provEngine == null)
					provEngine = new ProvEngineSoap();
				return provEngine;
			}
		}

		/// <summary>
		/// Sends the credentials with every later call and has the engine verify them. The login
		/// must have one of the required roles; otherwise the credentials are dropped and this
		/// throws.
		/// </summary>
		public static void LogIn(string username, string password, LoginRole[] requiredRoles)
		{
			AuthInfoHeader header = new AuthInfoHeader();
			header.username = username;
			header.password = password;
			header.childName = "";
			ProvEngine.AuthInfoHeaderValue = header;

			LoginInfo info = ProvEngine.VerifyLogin();
			foreach (LoginRole role in requiredRoles)
			{
				if (info.role == role)
				{
					login = info;
					return;
				}
			}
			LogOut();
			throw new Exception("User is not allowed to perform this operation");
		}

		/// <summary>Drops the credentials; later calls go without them until the next LogIn.</summary>
		public static void LogOut()
		{
			ProvEngine.AuthInfoHeaderValue = null;
			login = null;
		}
	}
}
