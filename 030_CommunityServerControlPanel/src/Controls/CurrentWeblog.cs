/*
 * Renders the current weblog's name as a link to the control panel's blogs folder, or the plain
 * text Unknown when no weblog is set. It expects to be placed on a BaseBlogPage.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using Valbeto.Components;

namespace CommunityServer.ControlPanel.Controls
{
	public class CurrentWeblog : Control
	{
		public CurrentWeblog()
		{
		}

		protected override void Render(HtmlTextWriter writer)
		{
			BaseBlogPage pg = Page as BaseBlogPage;
			Weblog w = pg.CurrentWeblog;

			if (w != null)
			{
				HyperLink link = new HyperLink();
				link.Text = w.Name;
				link.NavigateUrl = ResolveUrl("~/controlpanel/blogs/");
				link.RenderControl(writer);
			}
			else
				writer.Write("Unknown");
		}
	}
}
