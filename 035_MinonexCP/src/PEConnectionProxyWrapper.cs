/*
 * Wraps a provisioning-engine connection proxy so subclasses can call remote methods by name once
 * login details arrive through AuthInfo. Setting AuthInfo builds a fresh proxy of
 * ConnectionManager.ProvEngineType and passes it the credentials.
 */
using System;

using Minonex.WVH;
using Minonex.CoreLib;

internal class PEConnectionProxyWrapper {
	private IProvEngineConnProxy conn;
	public AuthInfoHeader AuthInfo {
		set {
			AuthInfoHeader authInfo = value;
			
			conn = (IProvEngineConnProxy)Activator.CreateInstance(Minonex.CP.ConnectionManager.ProvEngineType);
			conn.SetLoginInfo(authInfo.username, authInfo.password, authInfo.childName, false);
		}
		get {
			return null;
		}
	}

	protected PEConnectionProxyWrapper() {
		this.conn = null;
	}

	/// <summary>
	/// Refuses calls until AuthInfo has been set, because conn starts null.
	/// </summary>
	protected object InvokeMethod(string method, params object[] args) {
		if (this.conn == null) {
			throw new Exception("Auth info needs to be sent with SOAP request");
		}
		return conn.InvokeMethod(method, args);
	}
}
