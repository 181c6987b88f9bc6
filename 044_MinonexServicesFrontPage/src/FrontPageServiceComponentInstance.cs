/*
 * Describes the FrontPage service component instance to the host: its plugin ID from
 * CommonDefinitions, an icon file, and the overview and edit pages. Shortcuts builds a new
 * two-item array on each read, pairing the same localized labels and pages that
 * FrontPageISPSingularToolbar uses.
 */
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.FrontPage
{
	/// <summary>
	/// FrontPageServiceComponentInstance is an extension of ServiceComponentInstance class.
	/// </summary>
	public class FrontPageServiceComponentInstance : ServiceComponentInstance 
	{
		public FrontPageServiceComponentInstance()
		{
		}
		
		public override ServiceComponentID PluginID
		{
			get
			{
				return CommonDefinitions.ServiceComponentID;
			}
		}
		
		public override Minonex.WVH.ServiceFrontendPlugin.ShortcutLink[] Shortcuts
		{
			get
			{
				System.Collections.ArrayList shortcutList = new System.Collections.ArrayList();
				shortcutList.Add(new Minonex.WVH.ServiceFrontendPlugin.ShortcutLink(
							     _("MSGID_WVH_13E478CA"), 
								 "overviewFPSE.aspx"));
				shortcutList.Add(new Minonex.WVH.ServiceFrontendPlugin.ShortcutLink(
							     _("MSGID_WVH_2E30124"), 
								 "configureFPSE.aspx"));
				// ToArray with the element type produces a typed ShortcutLink array, so the cast
				// from Array succeeds.
				return (Minonex.WVH.ServiceFrontendPlugin.ShortcutLink[])shortcutList.ToArray(typeof(Minonex.WVH.ServiceFrontendPlugin.ShortcutLink));
			}
		}
		
		public override string Icon
		{
			get
			{
				return "FrontPage.gif";
			}
		}
		
		public override string OverviewPage
		{
			get
			{
				return "overviewFPSE.aspx";
			}
		}
		
		public override string EditPage
		{
			get
			{
				return "configureFPSE.aspx";
			}
		}
	}
}
