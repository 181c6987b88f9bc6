using System;
using System.Web.UI;

namespace Valbeto.Glow
{
    /// <summary>
    /// Registers the scripts of Glow controls with the page of a control.
    /// </summary>
    public static class ClientScripts
    {
        /// <summary>Page key (and script file name) of the script every Glow control relies on.</summary>
        internal const string common = "Valbeto.Glow.Common";

        public static void RegisterStartupScript(Control control, Type type, string key, string script, bool addScriptTags)
        {
            control.Page.ClientScript.RegisterStartupScript(type, key, script, addScriptTags);
        }

        public static void RegisterClientScriptBlock(Control control, Type type, string key, string script, bool addScriptTags)
        {
            control.Page.ClientScript.RegisterClientScriptBlock(type, key, script, addScriptTags);
        }

        /// <summary>Includes a script embedded as a web resource in the assembly of type.</summary>
        public static void RegisterClientScriptResource(Control control, Type type, string resourceName)
        {
            control.Page.ClientScript.RegisterClientScriptResource(type, resourceName);
        }

        /// <summary>
        /// Includes the common Glow script from the site's script folder (see
        /// Valbeto.Web.UI.ClientScripts for where that is configured).
        /// </summary>
        public static void RegisterScriptsForCommon(Control control)
        {
            Valbeto.Web.UI.ClientScripts.RegisterClientScript(control.Page, common);
        }

        public static void RegisterScriptsForPopupPanel(Control control)
        {
            RegisterScriptsForCommon(control);
            Valbeto.Web.UI.ClientScripts.RegisterScriptsForPopupPanel(control.Page);
        }
    }
}
