using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;

namespace Minonex.Services.w3svc {
	/// <summary>
	/// Static names shared by the w3svc frontend pages: component name, version, localized long
	/// name and component ID.
	/// </summary>
	public class CommonDefinitions {

		///<summary>
		//Localization shorthand
		///</summary>
		public static string _(string str)
		{
			// Message IDs are looked up through GlobalStrings on each call, so nothing is cached
			// here.
			return GlobalStrings.GetString(str);
		}
		
		/// <summary>
		/// Returns the component name
		/// </summary>
		public static string ComponentName	{
			get { 
				return "w3svc" ;
			}
		}
		
		/// <summary>
		/// Returns the component version
		/// </summary>
		public static string ComponentVersion {
			get { 
				return "2.0.0" ;
			}
		}

		/// <summary>
		/// Returns the long name of the service
		/// </summary>
		public static string LongName	{
			get { 
				return _("MSGID_WVH_681ABA0");
			}
		}
		
		/// <summary>
		/// Returns the component ID struct
		/// </summary>
		public static ServiceComponentID ServiceComponentID	{
			get { 
				// A new ID is built on every read, so it always reflects ComponentName and
				// ComponentVersion.
				return new ServiceComponentID (ComponentName, 
							    ComponentVersion);
			}
		}		
	}
}
