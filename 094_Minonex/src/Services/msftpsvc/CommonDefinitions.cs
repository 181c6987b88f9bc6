/*
 * Shared identity of the msftpsvc component: its name, the version "2.0.0", a ServiceComponentID
 * built from both, and a localized long name, with _ resolving a message id through GlobalStrings.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Servers;
using Minonex.Lib.utils;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.Lib.HtmlDocument;

namespace Minonex.Services.msftpsvc		
{
	/// <summary>
	/// Summary description for CommonDefinitions.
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
				return "msftpsvc";
			}
		}

		public static string ComponentVersion 
		{
			get
			{
				return "2.0.0";
			}
		}

		public static Minonex.WVH.ServiceComponentID ServiceComponentID 
		{
			get
			{
				// A new ID object is created on every read.
				return new Minonex.WVH.ServiceComponentID(ComponentName, ComponentVersion);
			}
		}
					
		public static string LongName 
		{
			get 
			{	
				return _("MSGID_WVH_16B4625A");
			}
		}
	}
}
