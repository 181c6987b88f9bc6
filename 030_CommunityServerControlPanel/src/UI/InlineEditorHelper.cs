using System.Web.UI;

namespace CommunityServer.ControlPanel.UI
{
	/// <summary>
	/// Wraps a control's output for editing in place: the wrapper carries the client ID, and a
	/// double click calls the page's script function with it.
	/// </summary>
	public static class InlineEditorHelper
	{
		public static void RenderStartInLine(HtmlTextWriterTag tag, HtmlTextWriter writer, string clientID, string ajaxFunction)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Id, clientID);
			writer.AddAttribute("ondblclick", string.Format("{0}('{1}');", ajaxFunction, clientID));
			writer.RenderBeginTag(tag);
		}

		public static void RenderEndInLine(HtmlTextWriterTag tag, HtmlTextWriter writer)
		{
			writer.RenderEndTag();
		}
	}
}
