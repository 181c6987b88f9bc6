/*
 * Service component instance plugin for MySQL: it reports the shared component ID and the
 * mysql.gif icon, and returns null for its shortcuts, overview page and edit page.
 */
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.WVH;

namespace Minonex.Services.MySQL
{
  /// <summary>
  /// Summary description for MySQLComponentInstance.
  /// </summary>
  public class MySQLComponentInstance : ServiceComponentInstance
  {
    public MySQLComponentInstance() { }

    public override ServiceComponentID PluginID
    {
      // A new ID object is built on each read from the fixed name "mysql" and version "1.5.0".
      get { return CommonDefinitions.ServiceComponentID; }
    }

    public override ShortcutLink[] Shortcuts
    {
      get { return null; }
    }

    public override string Icon
    {
    
      get {
        return "mysql.gif";
      }

    }
    
    public override string OverviewPage { 
      get {
        return null;
      }
    }


      public override string EditPage {
    
     get {
          return null;
        }
    }

  }
}
