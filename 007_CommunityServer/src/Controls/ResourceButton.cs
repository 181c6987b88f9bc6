using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.ComponentModel;
using CommunityServer.Components;


namespace CommunityServer.Controls
{
	/// <summary>
	/// Button whose Text comes from a named resource entry; both names persist in ViewState across
	/// postbacks.
	/// </summary>
	public class ResourceButton : CSButton
	{
		/// <summary>
		/// Gets or sets the name of the resource to use
		/// </summary>
		[ DefaultValue( "" ), Bindable(true), Category("Appearance"), Description("Gets or sets the name of the resource to display.") ]
		public virtual string ResourceName
		{
			get
			{
				object o = ViewState["ResourceName"];
				return( (o != null) ? (string)o : "" );
			}
			set { ViewState["ResourceName"] = value; }

		}

		/// <summary>
		/// Gets or sets a value indicating the name of the ASP.NET resource file (.resx) associated with the span text.
		/// </summary>
		[ Bindable(true), DefaultValue((string)null), Category("Appearance"), Description("Gets or sets the name of the resource file.")]
		public virtual string ResourceFile
		{
			get
			{
				object o = ViewState["ResourceFile"];
				return( (o != null) ? (string)o : "" );
			}
			set { ViewState["ResourceFile"] = value; }
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The lookup runs at PreRender, not at set time, so a ResourceName or ResourceFile
			// changed late in the lifecycle still wins; an empty name leaves any Text set directly
			// untouched.
			if(!(Globals.IsNullorEmpty(ResourceName)))
			{
				this.Text = ResourceManager.GetString(ResourceName, ResourceFile);
			}
		}
	}
}
