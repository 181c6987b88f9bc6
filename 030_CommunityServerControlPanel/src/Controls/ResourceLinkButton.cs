/*
 * Control panel variant of ResourceLinkButton whose resource file defaults to
 * ControlPanelResources.xml; a value set on the control is kept in ViewState, so it survives
 * postbacks.
 */
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Controls
{
	public class ResourceLinkButton : CommunityServer.Controls.ResourceLinkButton
	{
		[
		Bindable(true),
		Category("Appearance"),
		Description("Gets or sets the name of the resource file."),
		DefaultValue("ControlPanelResources.xml")
		]
		public override string ResourceFile
		{
			get
			{ 
				object o = ViewState["ResourceFile"];
				return ((o == null) ? "ControlPanelResources.xml" : (string) o);
			}            
			set
			{
				ViewState["ResourceFile"] = value;
			}
		}
	}
}
