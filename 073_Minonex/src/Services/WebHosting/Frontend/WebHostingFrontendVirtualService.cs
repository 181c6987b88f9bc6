/*
 * Plugs the WebHosting component into the frontend as a virtual service. It reports the shared
 * plugin ID, hands out WebHostingForm instances for creating, editing and viewing sites and site
 * plans, lists four shortcut links and declares three quota objects. Only the site Edit and
 * Overview forms receive the Config field, which those forms read.
 */
using System;
using Minonex.Lib.Logging;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.Lib.UI.I18N;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.Lib;

namespace Minonex.Services.WebHosting.Frontend
{
	/// <summary>
	/// Webhosting Frontend component
	/// </summary>
	[Immovable]
	public class WebHostingFrontendVirtualService : VirtualService
	{
		/// <summary>
		/// Passed to the site Edit and Overview forms, which read it on appliances, so it needs a
		/// value before those calls.
		/// </summary>
		public WebHostingConfig Config;

		#region IPlugin specific methods

		public override ServiceComponentID PluginID
		{
			get { return CommonDefinitions.PluginID; }
		}

		#endregion

		#region Forms specific methods

		public override ServiceComponentForm CreateForm()
		{
			// No Config is passed, because the Add form never reads it.
			return new WebHostingForm(ServiceComponentForm.Modes.Add, ContextObject.Operation.CREATE);
		}

		public override ServiceComponentForm EditForm()
		{
			return new WebHostingForm(ServiceComponentForm.Modes.Edit, ContextObject.Operation.EDIT, Config);
		}

		public override ServiceComponentForm OverviewForm()
		{
			return new WebHostingForm(ServiceComponentForm.Modes.Overview, ContextObject.Operation.VIEW, Config);
		}

		public override ShortcutLink[] Shortcuts
		{
			get 
			{ 
				int i = 0;
				// The array is sized for exactly four links, so adding one means growing the
				// array.
				ShortcutLink[] shortcuts = new ShortcutLink[4];
				shortcuts[i++] = new ShortcutLink(_("MSGID_WVH_D4E4FF3"), Globals.IconPath + "Services-List-Services.gif","../list.aspx", null);
				shortcuts[i++] = new ShortcutLink(_("MSGID_WVH_1AF1D734"), Globals.IconPath + "ServiceDetails.gif","ServiceDetails.aspx", null);
				shortcuts[i++] = new ShortcutLink( _( "MSGID_WVH_86C7A38" ), Globals.IconPath + "BWUsage.gif", "BWUsage.aspx", null );
				shortcuts[i++] = new ShortcutLink( _( "MSGID_WVH_21438C47" ), Globals.IconPath + "DiskUsage.gif", "DiskUsage.aspx", null );
				return shortcuts;
			}
		}

		public override String Icon
		{
			get { return "webhosting.gif"; }
		}

		public override String OverviewPage
		{
			get { return null; }
		}

		public override String EditPage
		{
			get { return null; }
		}

		public override ServiceComponentForm CreateSitePlan()
		{			
			// Plan forms get no Config, since every Config read in WebHostingForm sits behind a
			// non-plan check.
			return new WebHostingForm(ServiceComponentForm.Modes.Add, ContextObject.Operation.CREATE_PLAN);
		}

		public override ServiceComponentForm EditSitePlan()
		{
			return new WebHostingForm(ServiceComponentForm.Modes.Edit, ContextObject.Operation.EDIT_PLAN);

		}

		public override ServiceComponentForm OverviewSitePlan()
		{
			return new WebHostingForm(ServiceComponentForm.Modes.Overview, ContextObject.Operation.VIEW_PLAN);

		}

		#endregion

		public override QuotaObject[] QuotaObjects
		{
			get 
			{
				// All three entries share the same first identifier. The amounts 25, 1024.0 and 5
				// match the form defaults for DiskQuota (GB), BandwidthQuota (MB) and MaxUsers.
				QuotaObject[] arr = new QuotaObject[3];

				//Disk
				arr[0] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "F0758450-3059-459e-8549-999EFD94A8E9", 25);
				
				//Bandwidth
				arr[1] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "E365F62C-76A1-4167-B08A-75443F8D488C", 1024.0 );

				//Users
				arr[2] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "B4317C72-E9F9-4954-8D26-BEBBC5F5D6F4", 5 );

				return arr; 
			}
		}
	}
}
