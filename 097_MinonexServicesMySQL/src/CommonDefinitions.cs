/*
 * Defines the fixed identity of the MySQL component: its name, version and GUID, a localized long
 * name, and a ServiceComponentID that the plugin classes in this namespace return as their
 * PluginID.
 */
using Minonex.WVH;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.MySQL
{
  /// <summary>
  /// Common definitions for the MySQL service component
  /// </summary>
  public class CommonDefinitions
  {
    /// <summary>
    /// Looks up a message id through GlobalStrings, so LongName returns the localized text and not
    /// the raw id.
    /// </summary>
    public static string _(string str)
    {
      return GlobalStrings.GetString(str);
    }

    public static string ComponentName
    {
      get
      {
        return "mysql";
      }
    }

    public static string ComponentVersion
    {
      get
      {
        return "1.5.0";
      }
    }

    public static string LongName
    {
      get
      {
        return _("MSGID_WVH_1BAEE62D");
      }
    }

    public static ServiceComponentID ServiceComponentID
    {
      get
      {
        return new ServiceComponentID(ComponentName, ComponentVersion);
      }
    }

    public static string GUID
    {
      get
      {
        return "{FF9D8BB7-04F8-4377-B4FC-991A885C1645}";
      }
    }

  }
}
