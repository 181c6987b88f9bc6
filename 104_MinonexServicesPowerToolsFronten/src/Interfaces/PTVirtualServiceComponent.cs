using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.Lib;

namespace Minonex.Services.PowerTools.Frontend.Interfaces
{
	/// <summary>
	/// WebVPS service component plugin for the Power Tools service.
	/// </summary>
	public class PTVirtualServiceComponent : VirtualServiceComponent
	{
        public PTVirtualServiceComponent()
        {
        }
        /// <summary>
        /// Our SVC ID
        /// </summary>
		public override ServiceComponentID PluginID
		{
			get { return PTConstants.ServiceComponentID; }
		}

		public override QuotaObject[] QuotaObjects
		{
			get
			{
				// The service registers exactly one quota object.
				QuotaObject[] objects = new QuotaObject[1];
				// provides a quota of Gross Storage (in pages) 
				//  Gross Storage QuotaObject id
				objects[0] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", 
					// 05 Service component id
					"CCC9B113-92ED-434c-9990-DC740C309022",
					// 5000 pages = +- 40mb
					5000);
				return objects;
			}
		}

		public override ShortcutLink[] Shortcuts
		{
			get
			{
				// One toolbar shortcut that opens the power tool list page.
				ShortcutLink[] applications = new ShortcutLink[1];

				// Top level entry
				applications[0] = new ShortcutLink(
                    // We are localizing the caption of the link with the resource ID
                    _("MSGID_WVH_9E9636B"),
					// This image will be shown on the toolbar
					Globals.IconPath + "ListPowerTools.gif",
					"ListPowerTools.aspx",
					null);
				return applications;
			}
		}

		/// <summary>
		/// Every form factory returns the same component type and differs only in mode and
		/// operation; site-plan creation uses View mode, not Edit.
		/// </summary>
		public override ServiceComponentForm CreateSitePlan()
		{
			return new AdvancedPowerToolsComponent(ServiceComponentForm.Modes.View,
				ContextObject.Operation.CreateSitePlan, this.ServiceComponentID, this.VirtualServiceComponentData);
		}

		public override ServiceComponentForm EditSitePlan()
		{
			return new AdvancedPowerToolsComponent(ServiceComponentForm.Modes.Edit,
				ContextObject.Operation.EditSitePlan, this.ServiceComponentID, this.VirtualServiceComponentData);
		}

		public override ServiceComponentForm OverviewSitePlan()
		{
			return new AdvancedPowerToolsComponent(ServiceComponentForm.Modes.ViewOnly,
				ContextObject.Operation.OverviewSitePlan, this.ServiceComponentID, this.VirtualServiceComponentData);
		}

		public override ServiceComponentForm CreateForm()
		{
			return new AdvancedPowerToolsComponent(ServiceComponentForm.Modes.View,
				ContextObject.Operation.PluginSetup, this.ServiceComponentID, this.VirtualServiceComponentData);
		}

		public override ServiceComponentForm EditForm()
		{
			return new AdvancedPowerToolsComponent(ServiceComponentForm.Modes.Edit,
				ContextObject.Operation.Edit, this.ServiceComponentID, this.VirtualServiceComponentData);
		}

		public override ServiceComponentForm OverviewForm()
		{
			return new AdvancedPowerToolsComponent(ServiceComponentForm.Modes.ViewOnly,
				ContextObject.Operation.Overview, this.ServiceComponentID, this.VirtualServiceComponentData);
		}

		public override string Icon
		{
			get { return "PowerTools.gif"; }
		}
	}
}
