using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A place holder control can store HTML or templated controls as content to place around a data control
	/// </summary>
	[PersistChildren(false), ParseChildren(true), DefaultProperty(null)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal),
	AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[PartialCaching(0)]
	public class PlaceHolder : PreTemplatedWrappedContentBase
	{
		// Override our default content creation to not create anything
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer) {}

		/// <summary>
		/// Overridden to avoid creating child controls on each data bind
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			// Must be set before base.OnInit so the base sees it; the wrapped content is built
			// once rather than rebuilt on every DataBind.
			RecreateChildControlsOnDataBind = ConfigurationTriState.Never;
			base.OnInit (e);
		}
	}
}
