using System;
using System.Web.UI;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Stores the value the NavigationControl uses for its Selected property in the current request.
	/// </summary>
	public class SelectedNavigation: Control
	{
		private string _selected;

		protected override void OnLoad(EventArgs e)
		{
			// Stored per request during Load, so a navigation control that reads this key must do
			// so after this control has loaded.
			Context.Items["SelectedNavigation"] = this.Selected;

			base.OnLoad(e);
		}

		/// <summary>
		/// The value to use for the Navigation control's "Selected" property
		/// </summary>
		public string Selected
		{
			get { return _selected; }
			set { _selected = value; }
		}
	}
}
