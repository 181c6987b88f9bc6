/*
 * Resource-backed literal that also implements IText. When ResourceName is set it shows the
 * resource-file lookup; otherwise it falls back to its own Text, which is kept in view state.
 */
using System.ComponentModel;
using System.Web;
using System.Web.Mail;
using System.Web.UI;
using System.Web.UI.WebControls;


using CommunityServer.Components;
using CommunityServer.Controls;
namespace CommunityServer.ControlPanel.Controls
{
	public class TaggedLiteral : ResourceControl, IText
	{
        protected string GetText
        {
            get
            {
                if (!string.IsNullOrEmpty(ResourceName)) return base.GetText;
                else return Text;
            }
        }

        /// <summary>
        /// Returns the instance itself, so code that holds only the IText interface can still reach
        /// the underlying control.
        /// </summary>
        public Control Control { get { return this; } }

        [Category("Appearance")]
        [Bindable(true)]
        [Description("Gets or sets the name of the resource to display.")]
        [DefaultValue("")]
        public virtual string Text
        {
            get { return ViewState["Text"] as string; }
            set { ViewState["Text"] = value; }
        }
    }
	
}
