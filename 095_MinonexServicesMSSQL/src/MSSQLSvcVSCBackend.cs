/*
 * Wraps named backend calls for the database service. Each method passes an operation name, and an
 * argument where needed, to Invoke and casts the result to the type the caller expects.
 */
using System;
using System.Collections;

using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.Services.MSSQL
{
   public class MSSQLSvcVSCBackend:
      Minonex.WVH.ServiceFrontendPlugin.VirtualServiceComponentBackendWrapper
   {
      // The config for MSSQL will be here
      public MSSQLVSCConfig Config;

      public MSSQLSvcVSCBackend ()
      {
      }

      // This is called from the MSSQLsvcOrgAdminPage frontend class
      public string GetMSSQLUser ()
      {
         string user = null ;
         try
         {
            user = (string) Invoke ( "GetMSSQLUser", null ) ;
         }
         catch ( Exception e )
         {
            // Exceptions from Invoke go on to the caller; this method adds no handling of its own.
            throw e;
         }

         return user;
      }

      // This is called from the MSSQLsvcOrgAdminPage frontend class
      public string GetMSSQLUrl ()
      {
         string url = null ;
         try
         {
            // The backend answers with a dictionary, and only its "url" entry is returned.
            EDictionary d = (EDictionary) Invoke ( "GetMSSQLUrl", null ) ;
            url = (string) (d["url"]);
         }
         catch ( Exception e )
         {
            throw e;
         }

         return url;
      }

        public string GetLogFileURL()
        {
            // The backend operation is named "GetViewLogURL", not after this method.
            return (string)Invoke("GetViewLogURL");
        }

        public string[] ListMSSQLDatabases()
        {
            return (string [])Invoke("ListMSSQLDatabases");
        }

        public ArrayList DatabaseToolList()
        {
            // The backend returns the chosen tool ids as an ArrayList; the view page matches these
            // entries against tool table ids as strings.
            return (ArrayList)Invoke("DatabaseToolList");
        }

        public void AddMSSQLDatabase(string DBname)
        {
            Invoke("AddMSSQLDatabase", DBname);
        }

        public void DeleteMSSQLDatabase(string DBname)
        {
            Invoke("DeleteMSSQLDatabase", DBname);
        }
    }
}
