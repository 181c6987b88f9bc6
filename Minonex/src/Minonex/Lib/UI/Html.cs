using System;
using System.Web.UI;

namespace Minonex.Lib.UI
{
	/// <summary>
	/// The content a panel page builds in RenderForm: controls (and text) added in order with Add or +=,
	/// then handed to the page with SetHtml.
	/// </summary>
	public class Html : Control
	{
		public Html() { }

		public Html(string text)
		{
			Add(new LiteralControl(text));
		}

		public void Add(Control control)
		{
			Controls.Add(control);
		}

		/// <summary>The controls the content is made of (to place them in another container).</summary>
		public System.Collections.ICollection RenderToControls()
		{
			Control[] controls = new Control[Controls.Count];
			Controls.CopyTo(controls, 0);
			return controls;
		}

		public static Html operator +(Html html, Control control)
		{
			html.Add(control);
			return html;
		}

		public static Html operator +(Html html, string text)
		{
			html.Add(new LiteralControl(text));
			return html;
		}
	}
}
