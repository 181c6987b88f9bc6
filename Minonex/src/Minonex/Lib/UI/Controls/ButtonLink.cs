using System;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI.Controls
{
	/// <summary>A button that goes to NavigateUrl in the browser (without posting the form), e.g. a form's cancel.</summary>
	public class ButtonLink : Button
	{
		public string NavigateUrl;

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (NavigateUrl != null)
				OnClientClick = "window.location.href='" + ResolveUrl(NavigateUrl).Replace("\\", "\\\\").Replace("'", "\\'") + "'; return false;";
		}
	}
}
