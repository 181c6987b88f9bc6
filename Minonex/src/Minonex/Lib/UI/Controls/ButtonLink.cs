using System;
using System.Web.UI;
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

	/// <summary>A button that only shows Message in the browser (without posting the form).</summary>
	public class AlertButton : Button
	{
		public string Message;

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			OnClientClick = "alert('" + (Message == null ? "" : Message.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "").Replace("\n", "\\n")) + "'); return false;";
		}
	}

	/// <summary>Space between two panels of a page, one above the other.</summary>
	public class SpacerVertical : WebControl
	{
		public SpacerVertical() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "spacer-vertical";
			Height = Unit.Pixel(10);
		}
	}
}
