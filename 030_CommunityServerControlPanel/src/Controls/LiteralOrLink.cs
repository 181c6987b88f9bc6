/*
 * Hyperlink that falls back to plain text: when TextOnly is set or NavigateUrl is empty it writes
 * only Text, with no anchor tag around it.
 */
using System.Web.UI.WebControls;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;


namespace CommunityServer.ControlPanel.Controls
{
	public class LiteralOrLink : HyperLink, IText
	{
		public LiteralOrLink() {}

		public Control Control
		{
			get
			{
				return this;
			}
		}

		private bool _textOnly;
		public bool TextOnly
		{
			get { return _textOnly; }
			set { _textOnly = value;}
		}

		override protected void Render(HtmlTextWriter writer)
		{
			if (TextOnly || Globals.IsNullorEmpty(NavigateUrl))
			{
				// Text goes to the writer as-is, without HTML encoding.
				writer.Write(base.Text);
				return;
			}
			base.Render(writer);
		}
	}
}
