/*
 * Provider-level service component plugin for MySQL: it shares the component ID from
 * CommonDefinitions, shows the webhosting.gif icon, has no overview or edit page, and offers one
 * shortcut to the provider-wide database list page.
 */
using System.Web;
using System.Collections;

using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.WVH.ServiceFrontendPlugin;


namespace Minonex.Services.MySQL
{
  /// <summary>
  /// Summary description for MySQLServiceComponent.
  /// </summary>
  public class MySQLServiceComponent : ServiceComponent
  {
    public override ServiceComponentID PluginID
    {
      get { return CommonDefinitions.ServiceComponentID; }
    }


    public override ShortcutLink[] Shortcuts
    {
      get
      {
        // The links are collected in an ArrayList and converted with
        // ToArray(typeof(ShortcutLink)), so the cast to ShortcutLink[] is valid; the result holds
        // one element.
        ArrayList Results = new ArrayList();

          Results.Add( new ShortcutLink( _("MSGID_WVH_19166685"), "list_mysqldatabases.aspx") );

          return (ShortcutLink[]) Results.ToArray(typeof(ShortcutLink));
      }
    }

    /// <summary>
    /// Icon Image
    /// </summary>
    public override string Icon
    {

      get
      {
        return "webhosting.gif";
      }
    }


   /// <summary>
	  /// OverView Page URL
	  /// </summary>
    public override string OverviewPage
	  {
	    get {
		    return null;
	    }
    }


    /// <summary>
    /// Edit Page URL
    /// </summary>
    public override string EditPage
    {
     get {
        return null;
      }
    }
  }
}
