using System.Diagnostics;

namespace Minonex.Lib.Backend
{
	/// <summary>
	/// Runs the server's command-line tools for the back ends.
	/// </summary>
	public class ServerManager
	{
		/// <summary>Sets an environment variable of this process (the programs it starts inherit it).</summary>
		public static void SetEnv(string name, string value)
		{
			System.Environment.SetEnvironmentVariable(name, value);
		}

		/// <summary>Runs the command, waits for it, and returns its exit code with what it printed.</summary>
		public static int ExecuteCommand(string command, string args, out string stdOut)
		{
			return ExecuteCommand(command, args, out stdOut, true);
		}

		/// <summary>
		/// Runs the command without a window; with wait false it returns at once (exit code 0, no
		/// output), leaving the command to run on.
		/// </summary>
		public static int ExecuteCommand(string command, string args, out string stdOut, bool wait)
		{
			ProcessStartInfo info = new ProcessStartInfo(command, args);
			info.UseShellExecute = false;
			info.CreateNoWindow = true;
			info.RedirectStandardOutput = wait;
			Process p = Process.Start(info);
			stdOut = "";
			if (!wait)
				return 0;
			stdOut = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return p.ExitCode;
		}
	}
}
