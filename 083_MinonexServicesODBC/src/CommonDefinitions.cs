/*
 * Holds the ODBC component's shared identifier, built from "odbc" and "2.0.0", and a helper _ that
 * returns the localized text for a message key through GlobalStrings.
 */
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.ODBC
{
	public class CommonDefinitions
	{
		private const string COMPONENT_NAME  = "odbc";	
		private const string COMPONENT_VERSION = "2.0.0";

		public static ServiceComponentID m_ID = new ServiceComponentID(COMPONENT_NAME, COMPONENT_VERSION);
        
		#region Protected Functions...

		public static string _(string str)
		{
			return GlobalStrings.GetString(str);		
		}
		#endregion Protected Functions...

	}
}
