using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.ControlPanel.Controls
{
	using Forums = CommunityServer.Discussions.Components.Forums;

	/// <summary>
	/// Display the name of the current forum. Forum is taken from the page if it is a control panel forum page,
	/// otherwise from the SectionID query string parameter.
	/// </summary>
	public class CurrentForum : Control
	{
		public CurrentForum()
		{
		}

		protected override void Render(HtmlTextWriter writer)
		{
			Forum forum = null;
			
			// On a control panel forum page the page's forum is used, and the query string is
			// ignored even if that forum is null.
			BaseForumPage page = Page as BaseForumPage;
			if (page != null)
				forum = page.CurrentForum;
			else
			{
				CSContext context = CSContext.Current;
				// Only a SectionID above zero is looked up; otherwise "Unknown" is written.
				if (context.GetIntFromQueryString("SectionID", -1) > 0)
					forum = Forums.GetForum(context.GetIntFromQueryString("SectionID", -1));
			}

			if (forum != null)
				new HyperLink() { NavigateUrl = ForumUrls.Instance().Forum(forum.SectionID), Text = Globals.HtmlEncode(forum.Name) }.RenderControl(writer);
			else
				writer.Write("Unknown");
		}
	}
}
