namespace Minonex.Services.mail
{
	/// <summary>
	/// What the mail server object (mailBackendServer) offers the mail plug-ins, in-process or
	/// over .NET Remoting (tcp://server:19638/mail): running one of the mail vendor's API scripts,
	/// and whether the vendor's API is the older (3.x compliant) one.
	/// </summary>
	public interface mailRemotingInterface
	{
		void InvokeMailAPI(string mailapiname, string[] args, out string stdout);
		bool NeedBackwardCompatibility();
	}
}
