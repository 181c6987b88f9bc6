/*
 * Link button whose text is looked up by resource name and file during PreRender. When
 * ResourceName is set, the looked-up text replaces any Text assigned earlier. Both names live in
 * view state and read as empty strings when unset.
 */
using System;
using System.ComponentModel;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class ResourceLinkButton : CSLinkButton
	{
		[Bindable(true), Category("Appearance"), DefaultValue(""), Description("Gets or sets the name of the resource to display.")]
		public virtual string ResourceName
		{
			get
			{
				object state = ViewState["ResourceName"];
				if (state != null)
					return (string)state;
				return "";
			}
			set { ViewState["ResourceName"] = value; }
		}

		[Bindable(true), Category("Appearance"), DefaultValue(null), Description("Gets or sets the name of the resource file.")]
		public virtual string ResourceFile
		{
			get
			{
				object state = ViewState["ResourceFile"];
				if (state != null)
					return (string)state;
				return "";
			}
			set { ViewState["ResourceFile"] = value; }
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Looking the text up at PreRender picks up a ResourceName assigned during earlier
			// page events.
			if (!Globals.IsNullorEmpty(ResourceName))
				Text = ResourceManager.GetString(ResourceName, ResourceFile);
		}
	}
}
