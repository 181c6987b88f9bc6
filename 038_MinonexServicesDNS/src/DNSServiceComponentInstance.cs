/*
 * Registers DNS with the plugin framework through two classes that share the identity from
 * CommonDefinitions. DNSServiceComponentInstance supplies the icon, pages and shortcuts for
 * listing and creating zones. DNSVirtualServiceComponent builds one AdvancedDNSServiceComponent
 * form per mode and declares two quota entries.
 */
using System.Collections;
using System.Windows.Forms;
using Minonex.PluginFactory;
using Minonex.BackendLib;
using System.EnterpriseServices;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.DNS
{
	/// <summary>
	/// Summary description for DNSServiceComponentInstance.
	/// </summary>
	public class DNSServiceComponentInstance : ServiceComponentInstance   
	{
		public override ServiceComponentID PluginID {
			get {
				return CommonDefinitions.ServiceComponentID;
			}
		}

		public DNSServiceComponentInstance()
		{
		}
		public override ShortcutLink[] Shortcuts 
		{
			get
			{
				// Each read builds a fresh array, so callers may change it without affecting later
				// reads.
				ArrayList array=new ArrayList();
				array.Add(new ShortcutLink(_("MSGID_DNS_28A26851"),"ListZones.aspx"));
				array.Add(new ShortcutLink(_("MSGID_DNS_3AC2B8E"),"AddZone.aspx"));
				return (ShortcutLink[])array.ToArray(typeof(ShortcutLink));
			}
		}
	

		public override string Icon { 
			get { 
				return "DNS.gif"; 
			}
		}	

		public override string OverviewPage { 
			get { 
				return "ListZones.aspx"; 
			}
		}

		public override string EditPage { 
			get { 
				return "AddZone.aspx"; 
			}
		}
	}//class
	/// <summary>
	/// Each form factory pairs a form mode with its matching ContextObject operation. Site plan
	/// modes use the customer service plan operations and the others use the customer service
	/// operations; create, edit and overview map to Set, Update and Get.
	/// </summary>
	public class DNSVirtualServiceComponent : VirtualServiceComponent
	{
		/// <summary>
		/// Not assigned in this class; it stays null until a caller sets it.
		/// </summary>
		public DNSVSCConfig Config;
		public override ServiceComponentID PluginID {
			get {
				return CommonDefinitions.ServiceComponentID;
			}
		}

		public override ServiceComponentForm CreateSitePlan()
		{

			return new AdvancedDNSServiceComponent(ServiceComponentForm.Modes.SitePlanCreateMode,ContextObject.Operation.SetCustomerServicePlan);
			
		}	

		public override ServiceComponentForm EditSitePlan()
		{

			return new AdvancedDNSServiceComponent(ServiceComponentForm.Modes.SitePlanEditMode,ContextObject.Operation.UpdateCustomerServicePlan);
		}

	
		public override ServiceComponentForm OverviewSitePlan()
		{
			return new AdvancedDNSServiceComponent(ServiceComponentForm.Modes.SitePlanOverviewMode,ContextObject.Operation.GetCustomerServicePlan);
		}

		public override ServiceComponentForm CreateForm()
		{

			return new AdvancedDNSServiceComponent(ServiceComponentForm.Modes.CreateMode,ContextObject.Operation.SetCustomerService);
			
		}

		public override ServiceComponentForm EditForm()
		{
			return new AdvancedDNSServiceComponent(ServiceComponentForm.Modes.EditMode,ContextObject.Operation.UpdateCustomerService);
		}

		public override ServiceComponentForm OverviewForm()
		{
			return new AdvancedDNSServiceComponent(ServiceComponentForm.Modes.OverviewMode,ContextObject.Operation.GetCustomerService);
		}

		public override string Icon { 
			get { 
				return "dns.gif"; 
			}
		}	

		public override string EditPage { 
			get { 
				return "list_zones.aspx"; 
			}
		}

		public override string OverviewPage { 
			get { 
				// Returns null rather than a page name, unlike the instance class, which uses
				// ListZones.aspx.
				return null;
			}
		}

		public override ShortcutLink[] Shortcuts 
		{
			get
			{
				// The array length must match the number of i++ assignments below; adding a third
				// shortcut without enlarging the array throws IndexOutOfRangeException.
				ShortcutLink[] ShortcutLinks = new ShortcutLink[2];
				int i = 0;
				ShortcutLinks[i++] = new ShortcutLink(
					_("MSGID_DNS_7B41357"),
					Minonex.CP.Lib.Globals.IconPath +"add_zone.gif",
					"AddZone.aspx",
					null);
				ShortcutLinks[i++] = new ShortcutLink(
					_("MSGID_DNS_3E92BF8"),
					Minonex.CP.Lib.Globals.IconPath + "list_zones.gif",
					"list_zones.aspx",
					null);
				return ShortcutLinks;
    		}//get
		}// Shortcuts

		/// <summary>
		/// Both quota entries share their first identifier and differ in the second, with limits of
		/// 5000 and 1000.
		/// </summary>
		public override QuotaObject[] QuotaObjects
		{

			get{
				QuotaObject[] qos = new QuotaObject[2];
				qos[0] = new QuotaObject(
					"A053B184-325C-4f0b-9F45-0A3E095667CE",
					"A82EFDB9-B9B2-4cd0-80CC-5B53C098B4C3",
					5000.0);
				qos[1] = new QuotaObject(
					"A053B184-325C-4f0b-9F45-0A3E095667CE",
					"9A9F0D77-7ADC-405e-B673-69442084855B",
					1000.0);
				return qos;
			}
		}// QuotaObjects
	}

}//namespace
