/*
 * Supplies the DNS component's fixed name, version and GUID, plus its localized long name, and
 * combines name and version into the ServiceComponentID that both plugin classes return as
 * PluginID.
 */
using System;
using Minonex.WVH;
using I18N=Minonex.Lib.UI.I18N;

namespace Minonex.Services.DNS
{

	public class CommonDefinitions
	{

		public static string _(string str)
		{
			return I18N.GlobalStrings.GetString(str);
		}

	public static String ComponentName{
			get{
				return "msdns";
			}
		}
		
		public static string ComponentVersion {
			get{
				return "2.0.0";
			}
		}


		public static String LongName {
			get{
				return _("MSGID_DNS_2717FE0D");
			}
		}
			

		public static ServiceComponentID ServiceComponentID {
			get{
				// A new ID object is built on every read.
				return new ServiceComponentID( ComponentName,ComponentVersion);
			}
		}

		public static string GUID {
			get{
				return "{247FF151-95FD-4a2e-8389-F150E7DCD057}";
			}
		}
	}
}
