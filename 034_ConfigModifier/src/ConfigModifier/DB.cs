/*
 * Reads and writes one string column of a configuration table on the local SQL Server, using
 * Windows authentication with pooling turned off. GetData returns a Hashtable that maps each row's
 * integer key, as a string, to its column text. SetData takes a table of the same shape and
 * updates each row by its key. Table and column names are inserted into the SQL text, while the
 * component name, values and ids are passed as parameters.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Runtime.Serialization.Formatters.Soap;

using System.Text;
namespace ConfigModifier
{
	/// <summary>
	/// Configuration database management class
	/// </summary>
	class DB
	{
		
		private string m_connectionstring;
		private string SQLServer;
		
		public DB()
		{
			SQLServer = "localhost";
			
			m_connectionstring = "Data Source=" + SQLServer + ";Initial Catalog=Minonex_WVH_Configuration;Trusted_Connection=Yes;Pooling=false;";

		}
					
		public Hashtable GetData(string table, string primarykey, string field, string component)
		{
			SqlConnection connection = new SqlConnection();

			connection.ConnectionString = m_connectionstring;

			SqlCommand command = (SqlCommand)connection.CreateCommand();
			command.CommandType = System.Data.CommandType.Text;
			// Selects only the rows whose servicecomponentinstanceid equals the servicecomponentID
			// of the component type with the given name.
			command.CommandText = "select "+primarykey+","+field+" from "+table+" where servicecomponentinstanceid = (select servicecomponentID from servicecomponenttype where name=@component)";
			command.Parameters.Add(new SqlParameter("@component", component));
			Hashtable data = new Hashtable();
			try
			{
				connection.Open();
			}	
			catch(Exception ex)
			{
				throw new Exception("Cannot connect to Database: "+ex.Message);
				
			}
			try
			{
				SqlDataReader reader = command.ExecuteReader();
				while(reader.Read())
				{
					// The key column must be an int; a NULL in the value column makes GetString
					// throw.
					data.Add(reader.GetInt32(0).ToString(), reader.GetString(1));
				}
								
			}
			catch(Exception ex)
			{
				
				throw new Exception("Error while retrieving value from database: "+ex.Message);							
			}
			
			connection.Close();
			return data;


		}
		
		/// <summary>
		/// Sends one UPDATE per entry over a single connection, and exceptions reach the caller.
		/// </summary>
		public void SetData(string table, string primarykey, string field, Hashtable data)
		{
			
			SqlConnection connection = new SqlConnection();

			connection.ConnectionString = m_connectionstring;			
			connection.Open();
			SqlCommand command = (SqlCommand)connection.CreateCommand();
			command.CommandType = System.Data.CommandType.Text;			
			
			foreach(string id in data.Keys)
			{				
				command.CommandText = "Update "+table+" set "+field+"=@value where "+primarykey+"=@id";
				// The same command is reused, so the previous row's parameters are removed first.
				command.Parameters.Clear();
				command.Parameters.Add(new SqlParameter("@value", data[id].ToString()));
				command.Parameters.Add(new SqlParameter("@id", id.ToString()));
				command.ExecuteNonQuery();				
			}
			

			connection.Close();

		}
		

	}
}
