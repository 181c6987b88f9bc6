using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI.Controls
{
	/// <summary>
	/// A twisty: clicking it shows or hides ControlToHandle in the browser, and it takes ShowClass while
	/// the control shows, HideClass while it is hidden.
	/// </summary>
	public class ShowHideButton : WebControl
	{
		public string ShowClass;
		public string HideClass;
		public Control ControlToHandle;

		public ShowHideButton() : base(HtmlTextWriterTag.Span) { }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, ShowClass);
			if (ControlToHandle != null)
			{
				string target = ControlToHandle.ClientID;
				writer.AddAttribute(HtmlTextWriterAttribute.Onclick,
					"var c=document.getElementById('" + target + "');if(c){var h=c.style.display!='none';c.style.display=h?'none':'';"
					+ "this.className=h?'" + HideClass + "':'" + ShowClass + "';}");
			}
		}
	}
}
