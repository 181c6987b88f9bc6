/*
 * Holds the fixed identity of the FrontPage component: internal name "frontpage", version "2.0.0",
 * a localized display name, and a ServiceComponentID built from name and version that other
 * classes return as their plugin ID.
 */
using Minonex.Lib.UI.I18N;
using Minonex.WVH;

namespace Minonex.Services.FrontPage
{
	public class CommonDefinitions
	{
		public static string _(string str)
		{
			return GlobalStrings.GetString(str); 
		}

		public static string ComponentName
		{
			get
			{
				return  "frontpage";
			}
		}
		
		public static string ComponentVersion
		{
			get
			{
				return "2.0.0";
			}
		}

		/*
		 * Display name
		 */
		public static string LongName
		{
			get
			{
				return _("MSGID_WVH_33E63F73"); 
			}
		}

		public static ServiceComponentID ServiceComponentID
		{
			get
			{
				return new ServiceComponentID(CommonDefinitions.ComponentName, CommonDefinitions.ComponentVersion);
			}
		}

		public static string GUID
		{
			get
			{
				return "{5DBD05CA-CE8F-4cb4-AD2A-8F7578CABA99}";
			}
		}
	}
}
