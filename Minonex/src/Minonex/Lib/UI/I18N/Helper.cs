using System;

namespace Minonex.Lib.UI.I18N
{
	/// <summary>Localizing what the engine and back ends report.</summary>
	public class Helper
	{
		/// <summary>
		/// The text of an error for the user: back ends report message IDs (or plain text), so the
		/// message is looked up in the string table; text that is no ID comes back as it is.
		/// </summary>
		public static string GetLocalizedMessage(Exception ex)
		{
			if (ex == null)
				return "";
			return GlobalStrings.GetString(ex.Message);
		}
	}
}
