using System.Web;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI.Controls
{
	/// <summary>A label whose text is shown as given (HTML-encoded), e.g. names users chose.</summary>
	public class EncLabel : Label
	{
		public EncLabel(string text)
		{
			Text = HttpUtility.HtmlEncode(text);
		}

		public EncLabel(string text, string cssClass) : this(text)
		{
			CssClass = cssClass;
		}
	}
}
