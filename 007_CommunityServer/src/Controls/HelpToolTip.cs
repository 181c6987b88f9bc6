/*
 * Hover popup used as a help tooltip. Its activator is a single non-breaking space, and its popup
 * is a div whose text comes from the resource manager. The div has a CSS class only when
 * ToolTipCssClass is set.
 */
#region Using Directives

using System.Text;
using CommunityServer.Components;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;

#endregion

namespace CommunityServer.Controls
{
	public class HelpToolTip : PreTemplatedHoverPopupBase
	{
		#region HoverPopup Implementation

		protected override void BindDefaultPopupActivator(Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl("&nbsp;"));
		}

		/// <summary>
		/// When ToolTipResourceName is set it is looked up in ToolTipResourceFile. Otherwise
		/// ToolTipText is used as the resource key, not as literal text.
		/// </summary>
		protected override void BindDefaultPopupContent(Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl("<div"));

			if (!string.IsNullOrEmpty(ToolTipCssClass))
				control.Controls.Add(new LiteralControl(" class=\"" + ToolTipCssClass + "\""));

			control.Controls.Add(new LiteralControl(">"));

			if (!string.IsNullOrEmpty(ToolTipResourceName))
				control.Controls.Add(new LiteralControl(ResourceManager.GetString(ToolTipResourceName, ToolTipResourceFile)));
			else
				control.Controls.Add(new LiteralControl(ResourceManager.GetString(ToolTipText)));

			control.Controls.Add(new LiteralControl("</div>"));
		}

		#endregion

		#region Tool Tip Options

		/// <summary>
		/// Each option is kept in ViewState and reads as an empty string when unset.
		/// </summary>
		public virtual string ToolTipText
		{
			get { return ViewState["ToolTipText"] as string ?? string.Empty; }
			set { ViewState["ToolTipText"] = value; }
		}

		public virtual string ToolTipResourceName
		{
			get { return ViewState["ToolTipResourceName"] as string ?? string.Empty; }
			set { ViewState["ToolTipResourceName"] = value; }
		}

		public virtual string ToolTipResourceFile
		{
			get { return ViewState["ToolTipResourceFile"] as string ?? string.Empty; }
			set { ViewState["ToolTipResourceFile"] = value; }
		}

		public virtual string ToolTipCssClass
		{
			get { return ViewState["ToolTipCssClass"] as string ?? string.Empty; }
			set { ViewState["ToolTipCssClass"] = value; }
		}

		#endregion


	}
}
