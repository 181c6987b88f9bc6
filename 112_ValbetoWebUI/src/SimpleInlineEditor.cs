/*
 * Specializes InlineEditor by returning JavaScript expressions that act on a per-instance client
 * object named TCom_InlineEditor_ followed by ClientID, for the base class to use. It sets minimum
 * sizes of 100 by 20. RenderChildren writes a div with two hidden inputs, followed by a hidden
 * textarea, all with ids derived from ClientID.
 */
using System.Web.UI;

namespace Valbeto.Web.UI
{
	public class SimpleInlineEditor : InlineEditor
	{
		protected override string SetInlineEditorPanelAndParameterFunction
		{
			get
			{
				// The literal script text NULL stands for no function here.
				return "NULL";
			}
		}
		
		protected override string GetContentClientFunction
		{
			get
			{
				return string.Format("TCom_InlineEditor_{0}.GetContent()", ClientID);
			}
		}

		protected override string SetContentClientFunction
		{
			get
			{
				// arguments[0] refers to the first argument of whichever JavaScript function body
				// this expression is placed in.
				return string.Format("TCom_InlineEditor_{0}.SetContent(arguments[0])", ClientID);
			}
		}

		protected override string GetStyledContextElementClientFunction
		{
			get
			{
				return string.Format("TCom_InlineEditor_{0}.GetStyledContextElement()", ClientID);
			}
		}

		protected override string SetFocusClientFunction
		{
			get
			{
				return string.Format("TCom_InlineEditor_{0}.SetFocus()", ClientID);
			}
		}
		
		protected override string ResizeClientFunction
		{
			get
			{
				// The doubled braces are string.Format escapes for literal JavaScript braces.
				// Width is resized only when the editor reports expandable width, and that resize
				// is deferred with a zero timeout so it runs after the height resize.
				return string.Format("TCom_InlineEditor_{0}.ResizeIframeHeight();if (TCom_InlineEditor_{0}.IsExpandableWidth()) {{window.setTimeout(\"TCom_InlineEditor_{0}.ResizeIframeWidth();\", 0);}}", ClientID);
			}
		}

		protected override int MinimumWidth
		{
			get
			{
				return 100;
			}
		}

		protected override int MinimumHeight
		{
			get
			{
				return 20;
			}
		}

		public string CssClass
		{
			get
			{
				return WebControlUtils.GetStringFromViewState(ViewState, "CssClass", string.Empty);
			}
			set
			{
				ViewState["CssClass"] = value;
			}
		}
		
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			// Element ids are ClientID, ClientID_body, ClientID_value and ClientID_panel1. The
			// textarea also carries a name, so it is the only one of these elements posted with a
			// form.
			writer.Write("<div id=\"{0}\" class=\"{1}\">", ClientID, CssClass);
			writer.Write("<input type=\"hidden\" id=\"{0}_body\" />", ClientID);
			writer.Write("<input type=\"hidden\" id=\"{0}_value\" />", ClientID);
			writer.Write("</div>");
			writer.Write("<textarea id=\"{0}_panel1\" name=\"{0}_panel1\" style=\"display:none;\"></textarea>", ClientID);
		}
	}
}
