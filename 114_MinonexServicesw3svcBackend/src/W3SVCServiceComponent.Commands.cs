using Minonex.Lib.Backend;

namespace Minonex.Services.w3svc.Backend
{
	public partial class W3SVCServiceComponent
	{
		/// <summary>Runs a server tool (dnscmd) and waits for it; gives what it printed.</summary>
		internal static string Execute(string command, string args)
		{
			string output;
			ServerManager.ExecuteCommand(command, args, out output);
			return output;
		}
	}
}
