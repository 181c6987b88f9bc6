/*
 * Copies a tool's files from the data-folder subfolder named by the instance's url_path value into
 * its install_loc directory; any failure is logged as a warning with the exception message and is
 * not rethrown.
 */
using System;
using MinonexBackendLib;
using Minonex.WVH;
using Minonex.Lib.Backend;


namespace Minonex.Services.PowerTools
{
	public class CopyToolFiles : BaseAction
	{

		public static string _(string str) { return str;}

		private string datafolderpath = "";

		public CopyToolFiles(string datafolderpath)
		{
			this.datafolderpath = datafolderpath;
		}

		public override void Execute(PowerTool pt)
		{
			try
			{

				string from = String.Format("{0}\\{1}",datafolderpath, pt.InstanceData["url_path"]);

				string to = pt.InstanceData["install_loc"].ToString();

				MinonexServiceBackend os = new MinonexServiceBackend ();

				os.RecursiveDirectoryCopy(from, to, null);

			}
			catch(Exception ex)
			{
				ActionLog.Warn (_("MSGID_WVH_2C9CCF09"), new string[1] { ex.Message });
			}
		}
	}


}
