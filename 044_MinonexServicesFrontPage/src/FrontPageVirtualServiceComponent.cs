/*
 * Connects FrontPage to the virtual service component framework. It reports the component ID from
 * CommonDefinitions and hands out AdvancedFrontPageComponent forms for site-plan and per-site
 * create, edit and overview. It also names the ASPX pages, icon, shortcut links and quota entry
 * that the host shows. Each form factory pairs a form mode with the matching context operation.
 */
using System.IO;

using Minonex;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;

using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.FrontPage
{
	/// <summary>
	/// Summary description for FrontPageVirtualServiceComponent.
	/// </summary>
	public class FrontPageVirtualServiceComponent : VirtualServiceComponent
	{	
		public FrontPageVSCConfig Config;
		
		public FrontPageVirtualServiceComponent()
		{
		}

		public override Minonex.WVH.ServiceComponentID PluginID
		{
			get
			{
				return CommonDefinitions.ServiceComponentID;
			}
		}

		/// <summary>
		/// The three SitePlan factories pass SpCreate, SpUpdate and SpRetrieve, and the three plain
		/// factories below pass Create, Update and Retrieve. All six build the same form type and
		/// differ only in mode and operation.
		/// </summary>
		public override ServiceComponentForm CreateSitePlan()
		{
			return new AdvancedFrontPageComponent(ServiceComponentForm.Modes.Create, ContextObject.Operation.SpCreate);
		}

		public override ServiceComponentForm EditSitePlan()
		{
			return new AdvancedFrontPageComponent(ServiceComponentForm.Modes.Edit, ContextObject.Operation.SpUpdate);
		}

		public override ServiceComponentForm OverviewSitePlan()
		{
			return new AdvancedFrontPageComponent(ServiceComponentForm.Modes.Overview, ContextObject.Operation.SpRetrieve);
		}

		public override ServiceComponentForm CreateForm()
		{
			return new AdvancedFrontPageComponent(ServiceComponentForm.Modes.Create, ContextObject.Operation.Create);
		}

		public override ServiceComponentForm EditForm()
		{
			return new AdvancedFrontPageComponent(ServiceComponentForm.Modes.Edit, ContextObject.Operation.Update);
		}

		public override ServiceComponentForm OverviewForm()
		{
			return new AdvancedFrontPageComponent(ServiceComponentForm.Modes.Overview, ContextObject.Operation.Retrieve);
		}

		/// <summary>
		/// This property returns the name of the ASPX page that will be associated with
		/// Advanced FrontPage Component class. This will be used to render the form. 
		/// </summary>
		public override string EditPage
		{
			// This is the same page that the configure shortcut below and the toolbar item both
			// point to.
			get
			{
				return "configureFPSE.aspx";
			}
		}
		
		public override string OverviewPage
		{
			get
			{
				return "overviewFPSE.aspx";
			}
		}

		public override string Icon
		{
			get
			{
				return "FrontPage.gif";
			}
		}

		public override ShortcutLink[] Shortcuts
		{
			get
			{

				// The array length must match the number of links assigned below. Each assignment
				// advances n by one, so overview comes first and configure second.
				ShortcutLink[] links = new ShortcutLink[2];

				int n = 0;

				links[n++] = new ShortcutLink(_("MSGID_WVH_13E478CA"), Globals.IconPath + "FrontPageOverview.gif", "overviewFPSE.aspx", null);
				links[n++] = new ShortcutLink(_("MSGID_WVH_2E30124"), Globals.IconPath + "configure.gif", "configureFPSE.aspx", null);

				return links;
			}
		}

		public override QuotaObject[] QuotaObjects
		{
			get
			{
				QuotaObject[] qLinks = new QuotaObject[1];
				// There is a single quota entry, built from two fixed identifier strings and
				// 1000.0 as the third constructor argument.
				qLinks[0] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "BCC9DC65-4228-4109-97B8-4DA9DE2157C5", 1000.0);
				return qLinks;
			}
		}
	}
}
