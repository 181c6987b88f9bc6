using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Controls
{
    namespace Base
    {
        public class HelpIcon : System.Web.UI.LiteralControl
        {
            public HelpIcon()
            {
            }

            /// <summary>
            /// Gets or sets the CSS class for this help icon
            /// </summary>
            /// <value>The CSS class.</value>
            [DefaultValue("helpicon")]
            public virtual string cssclass
            {
                get
                {
                    object o;

                    o = this.ViewState["cssclass"];

                    if (o != null)
                    {
                        return (string) o;
                    }
                    return "helpicon";
                }

                set { this.ViewState["cssclass"] = value; }
            }

            protected string _text;

            public override string Text
            {
                get { return _text; }
                set { _text = value; }
            }

            protected string _resourceName;
            protected string _resourceFile;


            /// <summary>
            /// Gets or sets the key for resource string resource
            /// </summary>
            /// <value>The key for resource string resource</value>
            public string ResourceName
            {
                get { return _resourceName; }
                set { _resourceName = value; }
            }

            /// <summary>
            /// Gets or sets the resource file for resource string resource
            /// </summary>
            /// <value>The resource file for resource string resource</value>
            public string ResourceFile
            {
                get { return _resourceFile; }
                set { _resourceFile = value; }
            }

            /// <summary>
            /// Gets or sets the key for the resource string
            /// </summary>
            /// <value>The key for the HtmlEncoded string</value>
            [Obsolete("TipResourceName is obsolete, use the ResourceName property")]
            public string TipResourceName
            {
                get { return _resourceName; }
                set { _resourceName = value; }
            }

            /// <summary>
            /// Renders the control
            /// </summary>
            /// <param name="writer">The output stream</param>
            protected override void Render(HtmlTextWriter writer)
            {
                if (!Globals.SafeBool(CSContext.Current.User.GetExtendedAttribute("CPShowHelpIcons"), true))
                    return;

                EnsureID();

                string content = Globals.IsNullorEmpty(Text) ? GetResourceString() : Text;

                if (!string.IsNullOrEmpty(content))
                {
                    writer.Write("<a href=\"\"");

                    writer.Write(" id=\"{0}\"", ClientID);
                    writer.Write(" class=\"{0}\" " + " onfocus=\"if(this.blur)this.blur();\" " + " TabIndex=\"-1\" " + " onClick=\"{1}\" ", this.cssclass, "event.cancelBubble=true;return(false);");
                    if (content != null)
                    {
                        writer.Write(" onMouseOver=\"return escape('{0}')\"", HttpUtility.HtmlAttributeEncode(content.Replace("'", "\\'")));
                    }
                    writer.Write("><img src=\"{0}/images/spacer.gif\" class=\"{1}\" border=\"0\" ></a>", Globals.GetSkinPath(), this.cssclass);
                }
            }

            /// <summary>
            /// On preload event handler
            /// </summary>
            /// <param name="e">The event arguments</param>
            protected override void OnPreRender(EventArgs e)
            {
                if (!(Page.ClientScript.IsClientScriptBlockRegistered(typeof(HelpIcon), "hoverhelper")))
                {
                    string source = "<script type=\"text/javascript\" src=\"" + Context.Response.ApplyAppPathModifier("~/ControlPanel/utility/wz_tooltip.js") + "\"></script>";

                    CSControlUtility.Instance().RegisterStartupScript(this, typeof(HelpIcon), "hoverhelper", source, false);
                }
            }

            /// <summary>
            /// Gets the resource string
            /// </summary>
            /// <returns>The resource string</returns>
            protected virtual string GetResourceString()
            {
                if (Globals.IsNullorEmpty(_resourceName))
                {
                    return string.Empty;
                }
                if (Globals.IsNullorEmpty(_resourceFile))
                {
                    return ResourceManager.GetString(_resourceName);
                }
                return ResourceManager.GetString(_resourceName, _resourceFile);
            }
        }
    }
}
