/*
 * Backs up an instance's SQL Server database to a file named after it in the data folder. The full
 * backup, written WITH FORMAT, goes first to the Temp folder under windir; it is then copied over
 * any existing target, and the temp file is deleted. For dbname "shop" that is
 * windir\Temp\shop.dat, then dataFolderPath\shop.dat. Any error is swallowed, and the msdb
 * connection is closed in every case.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using MinonexBackendLib;

namespace Minonex.Services.PowerTools
{
	public class ExportMSSQLDB: BaseAction 
	{
		private string dataFolderPath;

		public ExportMSSQLDB (string dataFolderPath)
		{
			this.dataFolderPath = dataFolderPath;
		}

		public override void Execute(PowerTool pt)
		{
			SqlConnection dbConnection = new SqlConnection ("Initial Catalog=" + "msdb" + ";Data Source=(local);Trusted_Connection=Yes;Pooling=false");

			try
			{

				string dbName = pt.InstanceData["dbname"].ToString();
				string toFile = String.Format("{0}\\{1}.dat",dataFolderPath, dbName);

				string tempFile = String.Format("{0}\\{1}.dat",System.Environment.GetEnvironmentVariable("windir") + "\\Temp", dbName);

				dbConnection.Open ();

				SqlCommand backupCommand = new SqlCommand ("BACKUP DATABASE @dbName TO DISK = @diskFile WITH FORMAT, NAME = @backupName", dbConnection);
				backupCommand.Parameters.AddWithValue ("@dbName", dbName);
				backupCommand.Parameters.AddWithValue ("@diskFile", tempFile);
				backupCommand.Parameters.AddWithValue ("@backupName", "Full Backup of " + tempFile + " ");
				backupCommand.ExecuteNonQuery();

				File.Copy(tempFile, toFile, true);
				File.Delete(tempFile);

			}
			catch
			{
			}
			finally
			{
				dbConnection.Close ();
			}
		}
	}
}
