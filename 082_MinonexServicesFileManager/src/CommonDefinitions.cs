/*
 * Supplies the file manager's fixed identity (name, version, GUID and a localized long name),
 * which both service component classes return as their plugin ID.
 */
using Minonex.Lib.UI.I18N;
using Minonex.WVH;

namespace Minonex.Services.FileManager
{
	public  class CommonDefinitions
	{
		/// <summary>
		/// Looks the key up through GlobalStrings on each call, so LongName is not cached.
		/// </summary>
		public static string _(string str)
		{
			return GlobalStrings.GetString(str);
		}
		public static string ComponentName
		{
			get
			{
				return "filemanager";
			}
		}

		public static string ComponentVersion
		{
			get
			{
				return "2.0.0";
			}
		}

		public static string LongName
		{
			get
			{
				return  _("MSGID_WVH_132338EF");
			}
		}

		public static ServiceComponentID ServiceComponentID
		{
			get
			{
				// A new ServiceComponentID is built from name and version on every read.
				return new ServiceComponentID(ComponentName, ComponentVersion);
			}
		}

		public static string GUID 
		{
			get
			{
				return "{FC1411BC-8BDC-4c72-B7DF-C23F4463CD56}";
			}
		}
	}
}
