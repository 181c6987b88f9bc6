/*
 * Converts between the server type codes PE and CP and their display names. Values with no mapping
 * are returned unchanged.
 */
using Minonex.CP.Web;
using Minonex.Lib;
using Minonex.Lib.UI.Fliplist;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.ispadmin.sdpmgmt
{
	public class SystemServerHelper
	{
		public static string ServerTypeName(string type)
		{
			// Matching is case-insensitive, so "pe" also maps; a null type throws.
			switch (type.ToUpper())
			{
				case "PE":
					return "Provisioning Engine";
				case "CP":
					return "Control Panel";
			}
			return type;
		}

		public static string ServerType(string name)
		{
			// The reverse mapping needs an exact, case-sensitive name.
			switch (name)
			{
				case "Provisioning Engine":
					return "PE";
				case "Control Panel":
					return "CP";
			}
			return name;
		}

	}
}
