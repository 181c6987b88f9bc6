
/*
 * Thin client for the ODBC backend service. Each method forwards to the inherited Invoke with the
 * remote method name and its arguments packed in an object array, casting any result to
 * EDictionary. Lookup and delete identify a data source by name and driver type, while add and set
 * send the whole record as an EDictionary.
 */
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.WVH;
using Minonex.Lib;
using Minonex.CP.Lib;

namespace Minonex.Services.ODBC
{
	public class ODBCVSCBackend : VirtualServiceComponentBackendWrapper
	{
        public odbcVSCConfig Config;

        public ODBCVSCBackend()
        {
        }

        public EDictionary GetODBCDataSource(string dsnname, string dsntype)
        {            
            return (EDictionary) Invoke("GetODBCDataSource", new object[2]{dsnname, dsntype});
        }
        
		public EDictionary GetAllDataSource () 
        {
			return (EDictionary) Invoke("GetAllDataSource", new object [0] {});
        }

        public void DeleteDataSource(string dsnname, string dsntype)
        {
			Invoke("DeleteDataSource", new object[2]{dsnname, dsntype});
        }
        
        public void AddODBCDataSource(EDictionary dictdata)
        {
			Invoke("AddODBCDataSource", new object[1]{dictdata});
        }

        public void SetODBCDataSource(EDictionary dictdata)
        {
			Invoke("SetODBCDataSource", new object[1]{dictdata});
		}
	}
}
