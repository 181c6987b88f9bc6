using Minonex.Lib;
using Minonex.Lib.WVH;

using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

using Minonex.Lib.UI.Fliplist;
using System.Web.UI;

using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.MSSQL {
    /// <summary>
    /// Component instance descriptor for the plugin; it offers no shortcuts, overview page or edit
    /// page of its own.
    /// </summary>
    public class MSSQLComponentInstance : ServiceComponentInstance {
        public MSSQLComponentInstance () { }

        // Unique constant identifying the component type.
        public override ServiceComponentID PluginID {
            // Built from the shared name and version, so it stays equal to the ID the form
            // component reports.
            get { return CommonDefinitions.ServiceComponentID; }
        }

        public override ShortcutLink [] Shortcuts {
            // Null means no shortcut links are offered for this component.
            get { return null; }
        }


        public override string Icon {
            get { return "mssql.gif"; }
        }


        // Page within web (or other) Service Component 
        // that displays its consumer status overview. 
        // This url is appended to the current working 
        // directory of the component.

        public override string OverviewPage {
            // Null means no overview page is offered for this component.
            get { return null; }
        }

        // Page within web (or other) Service Component 
        // that edits its consumer status. This url is appended
        // to the current working directory of the component.

        public override string EditPage {
            get { return null; }
        }
    }

}
