/*
 * Central identity values for the Webalizer component: the fixed name and version build the
 * ServiceComponentID shared by the form, the instance and the virtual component, and _ looks up
 * localized strings from the global strings.
 */
using System;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.Webalizer
{
	public class CommonDefinitions
	{
		public static String ComponentName
		{
			get { return "webalizer"; }
		}
		
		public static String ComponentVersion
		{
			get { return "1.0.0"; }
		}
		
		public static String LongName
		{
			get { return _("MSGID_WVH_15237327"); }
		}
		
		public static ServiceComponentID ServiceComponentID
		{
            get { return new ServiceComponentID(ComponentName, ComponentVersion); }
		}

        public static string _(string str)
        {
            return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
        }
	}
}
