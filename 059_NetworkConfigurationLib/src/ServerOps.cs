/*
 * Runs iisreset.exe with /REBOOT through ServerManager.ExecuteCommand and reports success only
 * when the exit code is zero.
 */
using Minonex.Lib.Backend;


namespace NetworkConfigurationLib
{
	public class ServerOps
	{
		public bool DoRestart ()
		{
			string		args	= "/REBOOT";
			int		exitCode;
			string		stdOut;
			exitCode = ServerManager.ExecuteCommand("iisreset.exe", args, out stdOut);

			if( exitCode != 0 )
			{
				return false;
			}

			return true;
		}
	}
}
