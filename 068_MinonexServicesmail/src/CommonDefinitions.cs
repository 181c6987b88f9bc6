/*
 * Holds the mail component's fixed identity values, and a helper, _, that looks up a localized
 * string by its message ID in the global string table.
 */
namespace Minonex.Services.mail
{
	using Minonex.CP.Lib;
	using Minonex.WVH;

	public class CommonDefinitions
	{
		public static string _(string str)
		{
			return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
		}


		public static string ComponentName
		{ 
			get { return "mail"; }
		}

		public static string ComponentVersion
		{ 
			get { return "1.5.0"; }
		}

		public static string LongName
		{ 
			get { return _("MSGID_MAIL_753AF04"); } 
		}

		public static ServiceComponentID ServiceComponentID
		{
			// Builds a new ID object from the name and version on each read.
			get { return new ServiceComponentID( ComponentName, ComponentVersion); }
		}

		public static string GUID
		{ 
			get { return "{F1A598E5-D41E-412d-9860-A84BDFA4CA5E}"; }
		}
	}
}	
