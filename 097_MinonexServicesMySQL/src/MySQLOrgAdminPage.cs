/*
 * Base page for organisation-level MySQL pages. It creates one MySQLVSCBackend on first use and
 * reuses it for the life of the page object.
 */
using Minonex.CP.siteadmin;
using Minonex.CP.Lib.Pages;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.MySQL
{
  /// <summary>
  /// The Organisation admin dialog implementation for MySQL.
  /// </summary>
  public class MySQLOrgAdminPage : VirtualServiceComponentOrgAdminPage
  {

    private MySQLVSCBackend _VSCBackend;

    protected virtual MySQLVSCBackend VSCBackend
    {
      get
      {
        if (null == _VSCBackend)
        {
          _VSCBackend = new MySQLVSCBackend();
        }

        return _VSCBackend;
      }
    }
  }
}
