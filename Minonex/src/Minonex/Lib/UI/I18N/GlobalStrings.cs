using System;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Web;

namespace Minonex.Lib.UI.I18N
{
	/// <summary>Keys under which the web programs keep their string table and culture (Application/Session state).</summary>
	public class ResConsts
	{
		public const string ResourceManager = "Minonex.ResourceManager";
		public const string ExactAppPath = "Minonex.ExactAppPath";
		public const string Culture = "Minonex.Culture";
	}

	/// <summary>
	/// Looks message IDs (MSGID_...) up in the string table the web program loads at start
	/// ("unify" resources built by reglangpack, kept in Application[ResConsts.ResourceManager]),
	/// in the culture chosen for the session.
	/// </summary>
	public class GlobalStrings
	{
		public static CultureInfo GetCurrentCultureInfo()
		{
			HttpContext context = HttpContext.Current;
			if (context != null && context.Session != null)
			{
				CultureInfo ci = context.Session[ResConsts.Culture] as CultureInfo;
				if (ci != null)
					return ci;
			}
			return Thread.CurrentThread.CurrentUICulture;
		}

		private static System.Resources.ResourceManager CurrentResourceManager()
		{
			HttpContext context = HttpContext.Current;
			if (context != null && context.Application != null)
			{
				System.Resources.ResourceManager rm = context.Application[ResConsts.ResourceManager] as System.Resources.ResourceManager;
				if (rm != null)
					return rm;
			}
			// Outside a web program (back-end services) there is no string table.
			return null;
		}

		/// <summary>The text of a message ID; the ID itself when the table has no entry for it.</summary>
		public static string GetString(string id)
		{
			if (id == null)
				return null;
			System.Resources.ResourceManager rm = CurrentResourceManager();
			if (rm == null)
				return id;
			string text = null;
			try
			{
				text = rm.GetString(id, GetCurrentCultureInfo());
			}
			catch (MissingManifestResourceException)
			{
			}
			return text == null ? id : text;
		}
	}
}
