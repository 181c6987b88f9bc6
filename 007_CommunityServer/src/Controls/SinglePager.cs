/*
 * Configures the base Pager to show only previous and next links, each preceded by a localized
 * message and separated by a localized separator. Page numbers and first/last links are turned
 * off.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
namespace CommunityServer.Controls
{
	/// <summary>
	/// Summary description for SinglePager.
	/// </summary>
	public class SinglePager : Pager
	{
		protected override void OnInit(EventArgs e)
		{
			// Turning off individual pages and the first/last links leaves previous and next as
			// the only navigation.
			ShowIndividualPages = false;
			ShowFirst = false;
			ShowLast = false;

			LeaderTemplate = new SinglePagerLeaderTemplate();
			PreviousLinkTemplate = new SinglePagerPreviousTemplate();
			NextLinkTemplate = new SinglePagerNextTemplate();
			SeparatorTemplate = new SinglePagerSeparatorTemplate();

			base.OnInit(e);
		}

		private class SinglePagerLeaderTemplate : ITemplate
		{
			public void InstantiateIn(Control container)
			{
				// The localized lead message is followed by a space before the links.
				container.Controls.Add(new LiteralControl(ResourceManager.GetString("single_pager_message")));
				container.Controls.Add(new LiteralControl(" "));
			}
		}

		private class SinglePagerPreviousTemplate : ITemplate
		{
			public void InstantiateIn(Control container)
			{
				// The link text comes from the named resource string.
				CSLinkData json = new CSLinkData();
				json.ResourceName = "single_pager_previouspage";
				json.LinkTo = CSLinkLinkTo.Link;
				container.Controls.Add(json);
			}
		}

		private class SinglePagerNextTemplate : ITemplate
		{
			public void InstantiateIn(Control container)
			{
				CSLinkData json = new CSLinkData();
				json.ResourceName = "single_pager_nextpage";
				json.LinkTo = CSLinkLinkTo.Link;
				container.Controls.Add(json);
			}
		}

		private class SinglePagerSeparatorTemplate : ITemplate
		{
			public void InstantiateIn(Control container)
			{
				// The text placed between the previous and next links comes from resources.
				container.Controls.Add(new LiteralControl(ResourceManager.GetString("single_pager_seperator")));
			}
		}
	}
}
