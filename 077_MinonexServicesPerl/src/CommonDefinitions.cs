/*
 * Static identity data for the Perl component: a name and version combined into its
 * ServiceComponentID, a GUID string, and a long name translated through GlobalStrings via the _
 * helper.
 */
namespace Minonex.Services.Perl
{
	using Minonex.Lib.UI.I18N;
	using Minonex.WVH;
	using Minonex.WVH.ServiceFrontendPlugin;

	/// <summary>
	/// This class contains Perl component specific definitions.
	/// </summary>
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
				return "perl";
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
				return _("MSGID_WVH_171095CA");
			}
		}

		public static string GUID
		{
			get
			{
				return "{E8424404-114A-485f-B6C6-6D996B26015E}";
			}
		}

		public static ServiceComponentID ServiceComponentID
		{
			get
			{
				// Built anew on each read; both Perl plugin classes report this ID.
				return new ServiceComponentID(ComponentName, ComponentVersion);
			}
		}
	}
}
