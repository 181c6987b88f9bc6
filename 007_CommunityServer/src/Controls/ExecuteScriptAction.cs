/*
 * When executed with a non-empty Script, this action registers a startup script that wraps Script,
 * passed through JavaScript.Encode, in new Function and runs it through window.setTimeout after 99
 * ms.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{

    public class ExecuteScriptAction : ActionBase
    {

        public override void Execute(System.Web.UI.Control sender, Object parameter)
        {
            if (!string.IsNullOrEmpty(Script))
            {
                // ClientID serves as the script key, so each action instance registers its own
                // block.
                CSControlUtility.Instance().RegisterStartupScript(this, typeof(ExecuteScriptAction), ClientID, "<script type=\"text/javascript\">\n// <![CDATA[\n window.setTimeout(new Function('" + JavaScript.Encode(Script) + "'), 99);\n// ]]>\n</script>", false);
            }
        }

        public string Script
        {
            get { return (String)(ViewState["Script"] ?? String.Empty); }
            set { ViewState["Script"] = value; }
        }
    }
}
