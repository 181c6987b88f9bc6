/*
 * Control-panel variant of the shared resource control that keeps ResourceName and ResourceFile in
 * view state, with the file defaulting to ControlPanelResources.xml. GetText looks the name up in
 * that file.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	public class ResourceControl : CommunityServer.Controls.ResourceControl {

		[Category("Appearance")]
		[Bindable(true)]
		[DefaultValue("")]
		[Description("Gets or sets the name of the resource to display.")]
		public override string ResourceName {
			get {
				// Keeping the value in view state lets a name set in code survive postbacks; an
				// unset name reads as an empty string, not null.
				object o = ViewState["ResourceName"];
				if (o != null)
					return (string) o;
				return "";
			}
			set {
				ViewState["ResourceName"] = value;
			}
		}

		[Category("Appearance")]
		[Bindable(true)]
		[DefaultValue("ControlPanelResources.xml")]
		[Description("Gets or sets the name of the resource file.")]
		public override string ResourceFile {
			get {
				object o = ViewState["ResourceFile"];
				if (o != null)
					return (String) o;
				return "ControlPanelResources.xml";
			}
			set {
				ViewState["ResourceFile"] = value;
			}
		}

        protected string GetText
        {
            get
            {
                // Returns null rather than an empty string when no name is set, so callers can
                // tell an unconfigured control from an empty resource.
                if (!Globals.IsNullorEmpty(ResourceName)) return ResourceManager.GetString(ResourceName, ResourceFile);
                else return null;
            }
        }
	}
}
