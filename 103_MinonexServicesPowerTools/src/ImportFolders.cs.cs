/*
 * Copies a database folder, datafolderpath\dbname, into the data directory under the MySQL install
 * path read from the registry. A copy failure is logged as a warning, and an info message is
 * logged either way. The install path and dbname are read outside the try, so failures there
 * propagate.
 */
using System;
using MinonexBackendLib;
using Minonex.WVH;
using Minonex.Lib.Backend;
using Minonex.Services.MySQL.backend;


namespace Minonex.Services.PowerTools
{
	public class ImportTables : BaseAction
	{

		public static string _(string str) { return str;} 
		private string datafolderpath = "";
		public ImportTables(string datafolderpath)
		{
			this.datafolderpath = datafolderpath;
		}

		public override void Execute(PowerTool pt)
		{	
			string mySQLDataPath = MySQLBackendLib.GetInstallationPath();
			string dbName = pt.InstanceData ["dbname"].ToString ();
			try
			{
				string from = String.Format("{0}\\{1}",datafolderpath, dbName);
				string to = String.Format("{0}\\data\\{1}", mySQLDataPath, dbName);

				MinonexServiceBackend os = new MinonexServiceBackend ();

				os.RecursiveDirectoryCopy(from, to, null);

			}
			catch(Exception ex)
			{
				ActionLog.Warn (_("MSGID_WVH_2C9CCF09"), new string[1] { ex.Message });
			}

			ActionLog.Info (_("MSGID_WVH_31D45347"));
		}
	}


}
