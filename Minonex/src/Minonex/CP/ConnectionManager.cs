using System;
using System.Collections;
using System.Web;
using Minonex.WVH;

namespace Minonex.CP
{
	/// <summary>
	/// Hands the panel's pages the provisioning engine connection of the current session. The panel sets
	/// ProvEngineType at start (the connection class of its PEConnection assembly); one connection is
	/// made per session (per program when there is no web session) and kept.
	/// </summary>
	public class ConnectionManager
	{
		public static Type ProvEngineType;

		private const string SessionKey = "Minonex.CP.ProvEngine";
		private static Stack processConnections = new Stack();

		/// <summary>
		/// The session's logins, the latest on top: the login of the login page, then one per automatic
		/// login into a lower level (AutoLogin), which Logout leaves again.
		/// </summary>
		private static Stack Connections
		{
			get
			{
				HttpContext context = HttpContext.Current;
				if (context == null || context.Session == null)
					return processConnections;
				Stack stack = context.Session[SessionKey] as Stack;
				if (stack == null)
				{
					stack = new Stack();
					context.Session[SessionKey] = stack;
				}
				return stack;
			}
		}

		public static IProvEngineConn CurrentProvEngine()
		{
			Stack stack = Connections;
			if (stack.Count == 0)
				stack.Push(CreateConnection());
			return (IProvEngineConn)stack.Peek();
		}

		/// <summary>The session acts as a lower level's login that a higher login entered.</summary>
		public static bool IsAutoLoggedIn
		{
			get { return Connections.Count > 1; }
		}

		/// <summary>No login is left in the session.</summary>
		public static bool IsStackEmpty
		{
			get { return Connections.Count == 0; }
		}

		/// <summary>
		/// Enters the account of a lower level (a site's administrator or user) with the current login's
		/// credentials, acting as that account (the engine checks the login may).
		/// </summary>
		public static void AutoLogin(string userName)
		{
			IProvEngineConn current = CurrentProvEngine();
			AuthInfoHeader credentials = current.Credentials;
			IProvEngineConn conn = CreateConnection();
			conn.SetLoginInfo(credentials.username, credentials.password, userName, true);
			Connections.Push(conn);
		}

		/// <summary>Leaves the current login (back to the login that entered it, if any).</summary>
		public static void Logout()
		{
			Stack stack = Connections;
			if (stack.Count > 0)
				((IProvEngineConn)stack.Pop()).Logout();
		}

		private static IProvEngineConn CreateConnection()
		{
			if (ProvEngineType == null)
				throw new InvalidOperationException("No provisioning engine connection type set (ConnectionManager.ProvEngineType).");
			return (IProvEngineConn)Activator.CreateInstance(ProvEngineType);
		}
	}
}
