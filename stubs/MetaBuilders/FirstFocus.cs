// Stands in for the MetaBuilders.WebControls library (free ASP.NET controls, not served by NuGet).
// The control panel's feed list imports its namespace and calls none of its members; this one control
// keeps the namespace: it sets the keyboard focus on a control of the page when the page loads.
using System;
using System.Web.UI;

namespace MetaBuilders.WebControls
{
	public class FirstFocus : Control
	{
		/// <summary>ID of the control that gets the focus.</summary>
		public string ControlToFocus
		{
			get { return (string) ViewState["ControlToFocus"] ?? string.Empty; }
			set { ViewState["ControlToFocus"] = value; }
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			Control target = NamingContainer.FindControl(ControlToFocus);
			if (target != null)
				Page.SetFocus(target);
		}
	}
}
