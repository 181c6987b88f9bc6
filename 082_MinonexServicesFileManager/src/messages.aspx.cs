/*
 * Holds two localized page texts, looked up once on first use of the class and kept in static
 * fields.
 */
using Minonex.CP.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.FileManager
{
	/// <summary>
	/// Summary description for messages.
	/// </summary>
	public class messages
	{
		public static string _(string str)
		{
			return GlobalStrings.GetString(str);
		}
		public static string help = _("MSGID_WVH_B9C50E5");
		public static string result =_("MSGID_WVH_1C4F8D61");
	}
}
