/*
 * Creates a database schema for a tool instance by running either a list of SQL script files or
 * one query against the instance's database on the local SQL Server, using Windows authentication
 * with pooling turned off. Execute first reads dbname from the instance data into the dbName
 * field, and both runners build their connection string from that field, so they rely on Execute
 * having set it. Scripts are split into batches on GO lines and sent one at a time over a single
 * connection. SchemaCreated starts false and becomes true once the chosen runner returns.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using MinonexBackendLib;
using Minonex.WVH;


namespace Minonex.Services.PowerTools
{
	public class CreateDBSchema : BaseAction
	{

		private string dbName;
		private string[] inputArray;
		private string sqlQuery = string.Empty;

		public CreateDBSchema(string[] sqlScriptArray)
		{
			this.inputArray = sqlScriptArray;
			State["SchemaCreated"] = false;
		}

		public CreateDBSchema (string sqlQuery)
		{
			this.sqlQuery = sqlQuery;
			State ["SchemaCreated"] = false;
		}

		public override void Execute(PowerTool pt)
		{
			dbName = pt.InstanceData["dbname"].ToString();
			string toolPath = pt.toolPath;

			if (inputArray != null)
			{
				foreach (string path in inputArray)
				{
					// Script names are relative to the tool's folder and joined with a backslash;
					// a missing file throws FileNotFoundException out of Execute.
					this.ExecuteSqlScript (toolPath + "\\" + path);
				}
			} 
			else if (sqlQuery != string.Empty)
			{
				this.ExecuteSqlQuery (sqlQuery);
			}
			State ["SchemaCreated"] = true;
		}

		private bool ExecuteSqlQuery (string singleQuery)
		{
			SqlConnection conn = new SqlConnection("Initial Catalog=" + dbName + ";Data Source=(local);Trusted_Connection=Yes;Pooling=false"); 
			SqlCommand cmd = new SqlCommand ();
			conn.Open ();
			cmd.Connection = conn;
			cmd.CommandType = CommandType.Text;
			cmd.CommandText = singleQuery;
			int rowsModified = cmd.ExecuteNonQuery ();
			conn.Close ();
			if (rowsModified > 0)
			{
				return true;
			}
			return false;
		}

		public bool ExecuteSqlScript(string pathToSqlScriptFile)
		{
			if(!File.Exists(pathToSqlScriptFile)) throw new FileNotFoundException();

			StreamReader reader;
			SqlConnection conn;
			string nSqlStatement = "";

			try
			{
				Stream sqlFileStreamObj = File.OpenRead(pathToSqlScriptFile);
				reader = new StreamReader(sqlFileStreamObj);
				conn = new SqlConnection("Initial Catalog=" + dbName + ";Data Source=(local);Trusted_Connection=Yes;Pooling=false"); 

				SqlCommand cmd = new SqlCommand ();
				conn.Open ();
				cmd.Connection = conn;
				cmd.CommandType = CommandType.Text;

				// Every batch reuses the same command and connection; an error in any batch ends
				// the loop and returns false, and the batches already run stay applied.
				while((nSqlStatement=this.ReadNextStatementFromStream(reader))!=null)
				{
					cmd.CommandText = nSqlStatement;
					Console.WriteLine (nSqlStatement);
					cmd.ExecuteNonQuery();
				}

				//emptying and close streamreader + sqlfilestreamobj
				reader.Close();
				conn.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}

		public string ReadNextStatementFromStream(StreamReader reader)
		{
			StringBuilder sb = new StringBuilder();
			try
			{
				while(true)
				{
					string lineOfText = reader.ReadLine();
					// A null line means end of stream: any pending text is returned as the last
					// batch, otherwise null stops the caller's loop.
					if (lineOfText == null)
					{
						if(sb.Length > 0)
							return sb.ToString();
						else
							return null;
					}
  
					// A line counts as a separator only when it reads GO, in any case, with
					// nothing before it; trailing spaces are allowed. For the lines "CREATE TABLE
					// t (x int)", "go  ", "INSERT ...", the first call returns the CREATE line
					// plus a newline and the second call returns the INSERT line.
					if (lineOfText.TrimEnd().ToUpper() == "GO")
						break;

					sb.Append(lineOfText + Environment.NewLine);
				}

				return sb.ToString();
			}
			catch
			{
				return null;
			}
		}

		public override void Rollback(PowerTool pt)
		{
			// RemoveMSSQLDB is run only when the DataBaseCreated state flag is true.
			if((bool)State["DataBaseCreated"])
			{
				IAction action = new RemoveMSSQLDB();
				action.Execute(pt);
			}
		}
	}
}
