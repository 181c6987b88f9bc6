// Stand-ins for ComponentArt.Web.UI's TabStrip, Splitter and ContextMenu (commercial control suite, not
// served by any registry): the control panel only declares them in its markup, so each renders the
// markup's content inside a plain <div>.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
	[ParseChildren(false), PersistChildren(true)]
	public class TabStrip : WebControl
	{
		public TabStrip() : base(HtmlTextWriterTag.Div) { }
	}

	[ParseChildren(false), PersistChildren(true)]
	public class Splitter : WebControl
	{
		public Splitter() : base(HtmlTextWriterTag.Div) { }
	}

	[ParseChildren(false), PersistChildren(true)]
	public class ContextMenu : WebControl
	{
		public ContextMenu() : base(HtmlTextWriterTag.Div) { }
	}
}
