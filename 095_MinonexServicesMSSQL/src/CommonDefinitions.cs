/*
 * Holds the component's static identity: the short name "mssql", the version, a localized long
 * name, and a component ID built from name and version. The _ helper looks strings up in the
 * global string table.
 */
using Minonex.Lib.UI.I18N;

using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.MSSQL
{
	public class CommonDefinitions
        {

         public static string _ (string str ) {
            return GlobalStrings.GetString ( str );

         }

         // ComponentName string
         
         public static string ComponentName 
         {
            get { return "mssql"; }
         }
         
          // ComponentVersion string
         
         public static string ComponentVersion 
         {
            get { return "1.5.0"; }
         }
         
 		// Component long name 
         
         public static string LongName 
         {
            get { return _("MSGID_WVH_1D993D8"); }
         }
         
         // Service Component ID
         
         public static ServiceComponentID ServiceComponentID 
         {
            get
            {
               // A new ID object is built on every read, always from the same name and version.
               ServiceComponentID CompID = 
                  new ServiceComponentID( ComponentName, ComponentVersion);
               return CompID;
            }
         }
         
         public static string GUID {
            get {
               return "{4974F11D-3139-407B-B45A-CD074D85477F}";
            }
         }


        }
}
