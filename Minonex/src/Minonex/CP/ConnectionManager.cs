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
		private static IProvEngineConn processConnection;

		public static IProvEngineConn CurrentProvEngine()
		{
			HttpContext context = HttpContext.Current;
			if (context != null && context.Session != null)
			{
				IProvEngineConn conn = context.Session[SessionKey] as IProvEngineConn;
				if (conn == null)
				{
					conn = CreateConnection();
					context.Session[SessionKey] = conn;
				}
				return conn;
			}
			if (processConnection == null)
				processConnection = CreateConnection();
			return processConnection;
		}

		private static IProvEngineConn CreateConnection()
		{
			if (ProvEngineType == null)
				throw new InvalidOperationException("No provisioning engine connection type set (ConnectionManager.ProvEngineType).");
			return (IProvEngineConn)Activator.CreateInstance(ProvEngineType);
		}
	}
}
