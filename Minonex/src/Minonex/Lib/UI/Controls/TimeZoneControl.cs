using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Minonex.Lib.UI.Controls
{
	/// <summary>
	/// A hidden field the browser fills with its clock's offset from UTC in minutes (JavaScript
	/// getTimezoneOffset) when the page is shown; Value is what came back with the form.
	/// </summary>
	public class TimeZoneControl : HtmlInputHidden
	{
		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(writer);
			writer.Write("<script type=\"text/javascript\">document.getElementById('" + ClientID + "').value = new Date().getTimezoneOffset();</script>");
		}
	}
}
