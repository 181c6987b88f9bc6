/*
 * Abstract base for a templated control that renders a link button whose click opens a popup menu
 * filled on the client from item formats a subclass supplies. The template must hold a PopupMenu
 * with ID "Menu". OnLoad lets the first instance in a request publish its menu through
 * Context.Items and keep it visible, while later instances hide their own and adopt the shared
 * one. OnPreRender registers the script include once per page and, once per ClientID, a startup
 * script that builds window.<ClientID>. Render then writes the anchor whose onclick calls LoadMenu
 * on that object with the view-state Parameters and MenuParameterJavaScript.
 */
using System;
using System.Collections;
using System.Text;
using CommunityServer.Controls;
using CommunityServer.Configuration;
using CommunityServer.Components;
using System.Web.UI;
using Valbeto.Glow;

namespace CommunityServer.ControlPanel.Controls
{
    public abstract class ClientPopulatedPopupMenu : TemplatedWebControl
    {
        /// <summary>
        /// Set from the template in AttachChildControls, then possibly replaced in OnLoad by the
        /// menu shared across the request.
        /// </summary>
        protected PopupMenu menu;

        public ClientPopulatedPopupMenu()
        {
        }

        /// <summary>
        /// Each element is cast to ClientMenuItemFormat while the startup script is built, so
        /// subclasses must fill the list with that type only.
        /// </summary>
        protected abstract ArrayList ClientMenuItemFormats
        {
            get;
        }

        protected override void AttachChildControls()
        {
            // Relies on the template declaring a PopupMenu with ID "Menu"; a control of another
            // type makes this cast throw.
            menu = (PopupMenu)this.FindControl("Menu");
        }

        protected override void OnLoad(EventArgs e)
        {
            // Makes sure the template has been instantiated and menu assigned before menu is
            // touched.
            this.EnsureChildControls();
            this.menu.Visible = false;

            // The first instance to load in the request publishes its menu and renders it. Every
            // later one hides its own and points menu at the published one, so one menu element
            // serves all buttons.
            if (this.Context.Items["ClientPopulatedPopupMenu_Menu"] == null)
            {
                this.Context.Items.Add("ClientPopulatedPopupMenu_Menu", menu);
                this.menu.Visible = true;
            }
            else
                menu = (PopupMenu)this.Context.Items["ClientPopulatedPopupMenu_Menu"];

            base.OnLoad(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The include is keyed on a fixed string, so it is emitted once per page however many
            // instances exist.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(typeof(ClientPopulatedPopupMenu), "CommunityServer.ControlPanel.Controls.ClientPopulatedPopupMenu"))
            {
                string scriptInclude = string.Format("<script type=\"text/javascript\" src=\"{0}\"></script>", this.ResolveUrl("~/ControlPanel/utility/ClientPopulatedPopupMenu.js"));
                CSControlUtility.Instance().RegisterClientScriptBlock(this, typeof(ClientPopulatedPopupMenu), "CommunityServer.ControlPanel.Controls.ClientPopulatedPopupMenu", scriptInclude, false);
            }

            // Keyed on ClientID. Instances of the same subclass sharing the menu get the same
            // ClientID, so their script object is created once.
            if (!this.Page.ClientScript.IsStartupScriptRegistered(typeof(ClientPopulatedPopupMenu), this.ClientID))
            {
                StringBuilder clientMenuItemsJson = new StringBuilder();
                clientMenuItemsJson.Append("[");

                foreach(ClientMenuItemFormat format  in ClientMenuItemFormats)
                {
                    // After the opening bracket the length is 1, so the comma goes only before the
                    // second and later entries; e.g. two formats give [[f,'a',...],[g,'b',...]].
                    if (clientMenuItemsJson.Length > 1)
                        clientMenuItemsJson.Append(",");

                    clientMenuItemsJson.Append("[");
                    // Written raw, not quoted, so the client receives it as a script expression
                    // rather than a string.
                    clientMenuItemsJson.Append(format.ClientSideDisplayFunction);
                    clientMenuItemsJson.Append(",");
                    clientMenuItemsJson.Append(FormatJavaScript(format.Text, true));
                    clientMenuItemsJson.Append(",");
                    clientMenuItemsJson.Append(FormatJavaScript(format.Icon, true));
                    clientMenuItemsJson.Append(",");
                    clientMenuItemsJson.Append(FormatJavaScript(format.NavigateUrl, true));
                    clientMenuItemsJson.Append(",");
                    clientMenuItemsJson.Append(FormatJavaScript(format.Target, true));
                    clientMenuItemsJson.Append(",");
                    clientMenuItemsJson.Append(FormatJavaScript(format.ClientSideCommand, true));
                    clientMenuItemsJson.Append("]");
                }

                clientMenuItemsJson.Append("]");

                string createScript = string.Format(
@"<script type=""text/javascript"">
// <![CDATA[
window.{0} = new ClientPopulatedPopupMenu('{0}','{1}','{2}','{3}',{4});
// ]]>
</script>",
this.ClientID, this.menu.ClientID, this.InactiveButtonCssClass, this.ActiveButtonCssClass, clientMenuItemsJson.ToString());

                CSControlUtility.Instance().RegisterStartupScript(this, typeof(ClientPopulatedPopupMenu), this.ClientID, createScript, false);
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Empty or null becomes the unquoted literal null. Backslashes are doubled before quotes
        /// are escaped, because escaping quotes first would have their added backslashes doubled
        /// too; e.g. it's becomes 'it\'s' when wrapped.
        /// </summary>
        protected string FormatJavaScript(string value, bool wrapInQuotes)
        {
            if (Globals.IsNullorEmpty(value))
                return "null";

            value = value.Replace(@"\", @"\\");
            value = value.Replace("'", @"\'");

            if (wrapInQuotes)
                return "'" + value + "'";
            else
                return value;
        }

        protected string GetOpenPopupMenuScript(string menuParameterJavaScript, params string[] parameters)
        {
            // Each parameter becomes a single-quoted string with its quotes escaped, and a null
            // one becomes ''; e.g. {"5", null} with no menu parameter gives
            // window.X.LoadMenu(this,event,['5',''],null);.
            StringBuilder parametersArray = new StringBuilder();

            parametersArray.Append("[");
            for (int i = 0; i < parameters.Length; i++)
            {
                // Same length test as above: the comma precedes every element after the first.
                if (parametersArray.Length > 1)
                    parametersArray.Append(",");

                parametersArray.Append("'");
                if (parameters[i] != null)
                    parametersArray.Append(parameters[i].Replace("'", @"\'"));
                parametersArray.Append("'");
            }
            parametersArray.Append("]");

            // this and event are the anchor element and click event of the onclick handler that
            // Render writes this script into.
            return string.Format("window.{0}.LoadMenu(this,event,{1},{2});", this.ClientID, parametersArray.ToString(),
                Globals.IsNullorEmpty(menuParameterJavaScript) ? "null" : menuParameterJavaScript);
        }

        /// <summary>
        /// Uses the values stored in view state; with none set this gives an empty array and the
        /// string null.
        /// </summary>
        protected string GetOpenPopupMenuScript()
        {
            return GetOpenPopupMenuScript(this.MenuParameterJavaScript, this.Parameters);
        }

        /// <summary>
        /// Stored in view state as a string array so it survives postbacks; unset returns a new
        /// empty array.
        /// </summary>
        protected string[] Parameters
        {
            get
            {
                if (this.ViewState["ParameterString"] != null)
                    return (string[])this.ViewState["ParameterString"];
                else
                    return new string[0];
            }
            set
            {
                this.ViewState["ParameterString"] = value;
            }
        }

        /// <summary>
        /// Inserted into the script as raw script text; unset yields "null", which
        /// GetOpenPopupMenuScript passes through unchanged.
        /// </summary>
        protected string MenuParameterJavaScript
        {
            get
            {
                if (this.ViewState["MenuParameterJavaScript"] != null)
                    return (string)this.ViewState["MenuParameterJavaScript"];
                else
                    return "null";
            }
            set
            {
                this.ViewState["MenuParameterJavaScript"] = value;
            }
        }

        /// <summary>
        /// Built from the menu's ClientID plus the concrete type name. After OnLoad, menu may be
        /// the shared one, so the result depends on whether it is read before or after loading.
        /// </summary>
        public override string ClientID
        {
            get
            {
                EnsureChildControls();
                return this.menu.ClientID + "_" + this.GetType().Name;
            }
        }

        /// <summary>
        /// Written as the anchor's class and passed to the client object; unset returns an empty
        /// string, as do the other string properties below.
        /// </summary>
        public virtual string InactiveButtonCssClass
        {
            get
            {
                string val = (string)this.ViewState["InactiveButtonCssClass"];
                if (val == null)
                    return "";
                else
                    return val;
            }
            set
            {
                this.ViewState["InactiveButtonCssClass"] = value;
            }
        }

        public virtual string ActiveButtonCssClass
        {
            get
            {
                string val = (string)this.ViewState["ActiveButtonCssClass"];
                if (val == null)
                    return "";
                else
                    return val;
            }
            set
            {
                this.ViewState["ActiveButtonCssClass"] = value;
            }
        }

        /// <summary>
        /// Class of the inner span that wraps the label.
        /// </summary>
        public virtual string InnerButtonCssClass
        {
            get
            {
                string val = (string)this.ViewState["InnerButtonCssClass"];
                if (val == null)
                    return "";
                else
                    return val;
            }
            set
            {
                this.ViewState["InnerButtonCssClass"] = value;
            }
        }

        protected string Text
        {
            get
            {
                string val = (string)this.ViewState["Text"];
                if (val == null)
                    return "";
                else
                    return val;
            }
            set
            {
                this.ViewState["Text"] = value;
            }
        }

        /// <summary>
        /// When set, the label is looked up by this name in ResourceFileName and Text is ignored.
        /// </summary>
        protected string ResourceName
        {
            get
            {
                string val = (string)this.ViewState["ResourceName"];
                if (val == null)
                    return "";
                else
                    return val;
            }
            set
            {
                this.ViewState["ResourceName"] = value;
            }
        }

        protected string ResourceFileName
        {
            get
            {
                string val = (string)this.ViewState["ResourceFileName"];
                if (val == null)
                    return "";
                else
                    return val;
            }
            set
            {
                this.ViewState["ResourceFileName"] = value;
            }
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // The onclick returns whatever LoadMenu returns; a false result stops the browser from
            // following href "#".
            writer.Write("<a href=\"#\" onclick=\"return ");
            writer.Write(GetOpenPopupMenuScript());
            writer.Write("\" class=\"");
            writer.Write(this.InactiveButtonCssClass);
            writer.Write("\" style=\"");
            // Each Style entry is written as a key:value; pair inside the style attribute.
            foreach (string stylePart in this.Style.Keys)
            {
                writer.Write(stylePart);
                writer.Write(":");
                writer.Write(this.Style[stylePart]);
                writer.Write(";");
            }
            writer.Write("\"><span class=\"");
            writer.Write(this.InnerButtonCssClass);
            writer.Write("\">");
            if (!Globals.IsNullorEmpty(this.ResourceName))
                writer.Write(ResourceManager.GetString(ResourceName, this.ResourceFileName));
            else
                writer.Write(this.Text);
            writer.Write("</span></a>");
            
            // Renders the template children after the anchor, which is how the menu reaches the
            // page; menus hidden in OnLoad produce no output.
            base.Render(writer);
        }
    }
}
