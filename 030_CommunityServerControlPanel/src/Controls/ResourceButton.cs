/*
 * Control panel variant of ResourceButton whose resource file defaults to
 * ControlPanelResources.xml until a value is set. The value lives in view state, so it survives
 * postbacks.
 */
using System.ComponentModel;
using CommunityServer.Controls;

namespace CommunityServer.ControlPanel.Controls
{
	public class ResourceButton : CommunityServer.Controls.ResourceButton
	{
		[Category("Appearance"), 
		Bindable(true), 
		DefaultValue("ControlPanelResources.xml"), 
		Description("Gets or sets the name of the resource file.")] 
		public override string ResourceFile
		{
			get
			{
				object s = ViewState["ResourceFile"];

				if (s != null)
					return ((string)s);
				else
					return "ControlPanelResources.xml";
			}
			set
			{
				ViewState["ResourceFile"] = value;
			}
		}
	}
}
