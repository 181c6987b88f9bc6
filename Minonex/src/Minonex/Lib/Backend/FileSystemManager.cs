using System.Diagnostics;
using System.IO;

namespace Minonex.Lib.Backend
{
	/// <summary>File-system work of the back ends on the service's server.</summary>
	public class FileSystemManager
	{
		/// <summary>
		/// Makes the folder link a junction to target, or (delete) removes the junction link, with
		/// the linkd tool (off Windows: a symbolic link, with ln and rm); throws when the tool fails.
		/// </summary>
		public static void Linkd(string link, string target, bool delete)
		{
			string args = delete ? "\"" + link + "\" /D" : "\"" + link + "\" \"" + target + "\"";
			string tool = "linkd.exe";
			if (Path.DirectorySeparatorChar == '/')
			{
				// No junctions nor linkd off Windows: a symbolic link does the same work.
				tool = delete ? "rm" : "ln";
				args = delete ? "\"" + link.Replace('\\', '/') + "\"" : "-s \"" + target.Replace('\\', '/') + "\" \"" + link.Replace('\\', '/') + "\"";
			}
			ProcessStartInfo info = new ProcessStartInfo(tool, args);
			info.UseShellExecute = false;
			info.CreateNoWindow = true;
			info.RedirectStandardOutput = true;
			using (Process p = Process.Start(info))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				if (p.ExitCode != 0)
					throw new IOException(tool + " " + args + " failed: " + output);
			}
		}

		/// <summary>Deletes the folder with all it holds; a folder that is not there is left alone.</summary>
		public static void DeleteDir(string path)
		{
			if (Directory.Exists(path))
				Directory.Delete(path, true);
		}
	}
}
