using System.Collections;

namespace Minonex.Services.ODBC
{
	/// <summary>
	/// What the ODBC server object (ODBCBackendServer) offers the ODBC plug-ins, in-process or over .NET Remoting (tcp://server:19638/ODBC).
	/// </summary>
	public interface ODBCRemotingInterface
	{
		void AddDataSource(string dsnname , Hashtable dsnproperties);
		void RemoveDataSource(string dsnname , string dsntype);
		void RemoveAllDataSource(Hashtable dsnlist);
		void SetDataSourceProperties(string dsnname , Hashtable dsnproperties);
		Hashtable GetDataSourceProperties(string dsnname , string dsntype);
		Hashtable GetRawDSNProperties(string dsnname);
		void SetRawDSNProperties(string dsnname , Hashtable ht);
	}
}
