/*
 * Tries once to open a Windows-authenticated connection to a local SQL Server database and, only
 * on failure, appends a -1 marker to a log file on the system drive.
 */
using System;
using System.Data.SqlClient;
using System.IO;
namespace CheckMSSQLConnection
{
	class ConnectionChecker
	{				
		[STAThread]
		static void Main (string[] args)
		{
			string connectionString;

			// With pooling off, each open attempt makes a new physical connection.
			connectionString = "Data Source=localhost;" +
				"Initial Catalog=Minonex_WVH_Configuration;" +
				"Trusted_Connection=Yes;" +
				"Pooling=false;";

			SqlConnection objConWVHConfig = new SqlConnection();
			objConWVHConfig.ConnectionString = connectionString;
			try
			{
				objConWVHConfig.Open();
			}
			catch(Exception )
			{
				string lstrMessage = "-1";		
				// Passing true appends, so earlier markers stay in the log.
				StreamWriter fw = new StreamWriter(Environment.GetEnvironmentVariable ("SystemDrive")+ "\\"+ "configmodifier.log",true);
				fw.WriteLine(lstrMessage);
				fw.WriteLine();
				fw.Close();; 
			}
		}
	}
}
