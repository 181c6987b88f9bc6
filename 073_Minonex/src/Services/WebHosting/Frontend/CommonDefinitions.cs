/*
 * Shared identity of the WebHosting plugin: a localization shortcut, the component name and
 * version, a localized long name, and a plugin ID built from the name and version.
 */
using Minonex.Lib.UI.I18N;
using Minonex.WVH;

namespace Minonex.Services.WebHosting.Frontend
{
	// <summary>
	/// Contains all the common definitions namely component name and version
	/// </summary>
	public class CommonDefinitions
	{
		public static string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public static string ComponentName
		{
			get { return "WebHosting"; }
		}

		public static string ComponentVersion
		{
			get { return "2.0.0"; }
		}

		public static string LongName
		{
			get { return _("MSGID_WVH_8F5D8F5") ; }
		}

		public static ServiceComponentID PluginID
		{
			// A new ID object is built on each read.
			get { return new ServiceComponentID(ComponentName, ComponentVersion); }
		}
	}
}
