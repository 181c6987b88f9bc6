using System;
using System.Text;
using System.Web;
using System.Web.UI;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Summary description for Title.
	/// </summary>
	public class Title : PreTemplatedWrappedContentBase
	{
        /// <summary>
        /// Sets the title of the page handling the request (with the site name), as a Title control
        /// placed on the page would (050 guest book header).
        /// </summary>
        public static void Set(string title, System.Web.HttpContext context)
        {
            System.Web.UI.Page page = context == null ? null : context.Handler as System.Web.UI.Page;
            if (page != null)
                CSControlUtility.Instance().SetTitle(title, false, true, page);
        }

        /// <summary>
        /// Defines if the title content is also rendered in place after it has been applied to the page title.
		/// </summary>
        public bool EnableRendering
        {
            // By default the title only goes to the page head and is not rendered in place.
            get { return (bool)(ViewState["EnableRendering"] ?? false); }
            set { ViewState["EnableRendering"] = value; }
        }

        /// <summary>
        /// Include the title of the current SiteSettings.Settings in the title
        /// </summary>
        public bool IncludeSiteName
        {
            get { return (bool)(ViewState["IncludeSiteName"] ?? false); }
            set { ViewState["IncludeSiteName"] = value; }
        }

        /// <summary>
        /// Include the title of the current section, if any, in the title
        /// </summary>
        public bool IncludeSectionOrHubName
        {
            get { return (bool)(ViewState["IncludeSectionOrHubName"] ?? false); }
            set { ViewState["IncludeSectionOrHubName"] = value; }
        }

        /// <summary>
        /// Page Title
        /// </summary>
        public virtual string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty;}
            set { ViewState["Text"] = value; }
        }

        /// <summary>
        /// The language resource to get the title using <see cref="ResourceManager"/>
        /// </summary>
        /// <remarks>
        /// If provided, this value takes presidence over the <see cref="Text"/> property and uses that value as a fallback
        /// </remarks>
        public virtual string ResourceName
        {
            // ResourceName takes precedence over Text when both are set.
            get { return (string)ViewState["ResourceName"] ?? string.Empty; }
            set { ViewState["ResourceName"] = value; }
        }

        /// <summary>
        /// If <see cref="ResourceName"/> is not set, then the language resource file to get the title using <see cref="ResourceManager"/>
        /// </summary>
        public virtual string ResourceFile
        {
            get { return (string)ViewState["ResourceFile"] ?? string.Empty; }
            set { ViewState["ResourceFile"] = value; }
        }

        /// <summary>
        /// With no resource, no text and no site or section name to add, the control hides itself.
        /// </summary>
        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            // first precedence goes to the ResourceManager
            if (!string.IsNullOrEmpty(this.ResourceName))
                control.Controls.Add(new LiteralControl(ResourceManager.GetString(this.ResourceName, this.ResourceFile)));
            // second is the text field
            else if(this.Text != string.Empty)
                control.Controls.Add(new LiteralControl(this.Text));
            // if the display is stil on and no content is being rendered, set it to false, empty out the target
            else if(!IncludeSiteName && !IncludeSectionOrHubName)
                AutomatedVisible = false;
        }

        public override void DataBind()
        {
            base.DataBind();

            if (Visible)
            {
                // If non-conditional or bind databind condition
                //
                if (DisplayConditions == null || DisplayConditions.ProcessDuring == ConditionProcessEvent.DataBind)
                {
                    ProcessTitle();
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Visible)
            {
                if (DisplayConditions != null && DisplayConditions.ProcessDuring == ConditionProcessEvent.PreRender)
                {
                    ProcessTitle();
                }
            }
        }

        private void ProcessTitle()
        {
            // The control renders itself to a string so template content becomes part of the
            // title, with HTML removed.
            System.IO.StringWriter writer = new System.IO.StringWriter();
            HtmlTextWriter html = new HtmlTextWriter(writer);
            RenderControl(html);
            html.Flush();
            CSControlUtility.Instance().SetTitle(Formatter.RemoveHtml(writer.ToString().Trim()), IncludeSectionOrHubName, IncludeSiteName, Page);
            // The in-place output stays visible only when EnableRendering is on and rendering
            // produced something.
            AutomatedVisible = EnableRendering && !string.IsNullOrEmpty(writer.ToString());
        }
	}
}
