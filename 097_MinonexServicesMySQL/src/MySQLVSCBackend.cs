/*
 * Client wrapper for the per-site MySQL backend: each method calls Invoke with a remote method
 * name and its arguments, then casts the reply. The user and URL getters expect a dictionary reply
 * and read one key from it. The list methods expect a string array or an ArrayList, and add and
 * delete return nothing.
 */
using System;
using System.Collections;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.WVH;
using Minonex.Lib.WVH;

namespace Minonex.Services.MySQL
{

  /// <summary>
  /// MySQL VirtualServiceComponent Backend
  /// </summary>
  public class MySQLVSCBackend : VirtualServiceComponentBackendWrapper
  {
    public MySQLVSCConfig Config = null;

    public MySQLVSCBackend() { }

    /// <summary>
    /// Get the MySQL Username.
    /// </summary>
    /// <returns></returns>
    public string GetMySQLUser()
    {
      string username = null;

      try
      {
        // The reply must be an EDictionary holding a string under "user"; a reply of another type
        // makes the cast throw, and that exception is rethrown to the caller.
        EDictionary dictionary = (EDictionary)Invoke("GetMySQLUser", null);

        username = (string)dictionary["user"];
      }
      catch (Exception e)
      {
        throw e;
      }

      return username;
    }

    /// <summary>
    /// Get the MySQL Home Page URL
    /// </summary>
    /// <returns></returns>
    public string GetMySQLUrl()
    {
      string urlstr = null;
      try
      {
        EDictionary dictionary = (EDictionary)Invoke("GetMySQLUrl", null);

        urlstr = (string)dictionary["url"];
      }
      catch (Exception e)
      {
        throw e;
      }

      return urlstr;
    }


    public string[] ListMySQLDatabases()
    {
      return (string[])Invoke("ListMySQLDatabases", new object[0]);
    }

    public ArrayList DatabaseToolList()
    {
      return (ArrayList)Invoke("DatabaseToolList", new object[0]);
    }


    public void AddMySQLDatabase(string DBname)
    {
      Invoke("AddMySQLDatabase", new object[] { DBname });
    }

    public void DeleteMySQLDatabase(string DBname)
    {
      Invoke("DeleteMySQLDatabase", new object[] { DBname });
    }

  }
}
