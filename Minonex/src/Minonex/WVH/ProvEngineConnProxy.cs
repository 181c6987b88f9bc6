namespace Minonex.WVH
{
	/// <summary>
	/// The login side of an engine connection: the credentials it sends (and the child
	/// organisation unit to act as), and what the engine said of them (role and OU).
	/// </summary>
	public interface ILogin
	{
		void SetLoginInfo(string username, string password, string childName, bool verify);
		/// <summary>Sends the new password with the later calls (after the login's password was changed).</summary>
		void SetLoginPass(string password);
		LoginInfo Login { get; }
	}

	/// <summary>A panel session's engine connection: its credentials (to enter lower levels with) and leaving it.</summary>
	public interface IPanelLogin : ILogin
	{
		AuthInfoHeader Credentials { get; }
		void Logout();
	}

	/// <summary>
	/// An engine connection the web services forward their calls through: the engine operation
	/// named by method, with its arguments in order; returns what the operation returns.
	/// </summary>
	public interface IProvEngineConnProxy : ILogin
	{
		object InvokeMethod(string method, params object[] args);
	}
}
