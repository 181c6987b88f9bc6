namespace Minonex.WebServices
{
using System;
using System.Reflection;
using Minonex.WVH;

/// <summary>
/// Provides a wrapper for the PEConnection object. Used in the ASP.Net WebService
/// endpoint, where the auth information will be sent with every SOAP request
/// </summary>
internal class PEConnectionProxyWrapper
{
	/// <summary>
	/// This is where authentication information provided in SOAP message is stored
	/// </summary>
	public IProvEngineConnProxy conn;

	public AuthInfoHeader AuthInfo
	{
		get
		{
			// The getter always returns null, so the header can be set but never read back.
			return null;
		}
		set
		{
			AuthInfoHeader AuthInfo = value;
			string assemblyName = "Minonex.PEConnection.WWP";
			// The assembly is loaded by name on every set, so each request gets its own new
			// connection object.
			System.Reflection.Assembly asm = System.AppDomain.CurrentDomain.Load(assemblyName);
			
			// load connection
			conn = (IProvEngineConnProxy) System.Activator.CreateInstance(
				asm.GetType("Minonex.PEConnection.ProvEngineConn") );
			
			// Do remote Authentication at the backend
			((ILogin)conn).SetLoginInfo(AuthInfo.username, AuthInfo.password, AuthInfo.childName, false);
		}
	}


	protected PEConnectionProxyWrapper()
	{
		//conn = null, just a formality
		conn = null;
	}


	/// <summary>
	/// All function call to be forwarded
	/// </summary>
	/// <param name="method">FunctionName</param>
	/// <param name="args">function arguments</param>
	protected object InvokeMethod(string method, params object[] args)
	{
		// conn stays null until AuthInfo is set, so a request sent without the header fails here.
		if (conn == null)
			throw new Exception("Auth info needs to be sent with SOAP request");
		return conn.InvokeMethod(method, args);
	}
}
}
