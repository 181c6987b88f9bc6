using System.Text;
using System.Web.UI;

namespace CommunityServer.Components
{
	/// <summary>
	/// Helpers for text written into client script.
	/// </summary>
	public sealed class JavaScript
	{
		private JavaScript()
		{
		}

		/// <summary>
		/// Registers the client function refreshCallback on the page: modal dialogs opened from the
		/// page call it when they close, and it reloads the page so it shows their changes.
		/// </summary>
		public static void RegisterRefresh(Control control)
		{
			Page page = control as Page ?? control.Page;
			page.ClientScript.RegisterClientScriptBlock(typeof(JavaScript), "refreshCallback",
				"function refreshCallback(result) { window.location.reload(false); }", true);
		}

		/// <summary>
		/// The text made safe inside a quoted script string: quotes, backslashes, line breaks and
		/// "&lt;/" (which would end a script block) are escaped.
		/// </summary>
		public static string Encode(string text)
		{
			if (text == null)
				return string.Empty;

			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\'': sb.Append("\\'"); break;
					case '"': sb.Append("\\\""); break;
					case '\r': sb.Append("\\r"); break;
					case '\n': sb.Append("\\n"); break;
					case '\t': sb.Append("\\t"); break;
					case '<': sb.Append("\\x3C"); break;
					case '>': sb.Append("\\x3E"); break;
					default:
						if (c < ' ' || c == '\u2028' || c == '\u2029')
							sb.AppendFormat("\\u{0:X4}", (int)c);
						else
							sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}
	}
}
