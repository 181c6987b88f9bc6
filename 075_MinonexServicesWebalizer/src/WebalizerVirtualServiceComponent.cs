/*
 * Virtual service component for Webalizer. It provides no create, edit or overview forms and no
 * edit page; instead, its overview page and its single shortcut both lead to Reports.aspx. It
 * reuses the shared component ID and icon and declares one quota object.
 */
using System;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.Lib;

namespace Minonex.Services.Webalizer
{
	public class WebalizerVirtualServiceComponent : VirtualServiceComponent
	{
		public WebalizerVirtualServiceComponent() : base()
		{
		}
		
		public override ServiceComponentID PluginID
		{
			get { return CommonDefinitions.ServiceComponentID; }
		}
		
		public WebalizerSvcConfig Config;
		
		public override ServiceComponentForm CreateForm()
		{
			return null;
		}
		
		public override ServiceComponentForm EditForm()
		{
			return null;
		}
		
		public override ServiceComponentForm OverviewForm()
		{
			return null;
		}
		
		public override String EditPage
		{
			get { return null; }
		}
		
		public override String OverviewPage
        {
			get { return "Reports.aspx"; }
		}
		
		public override String Icon
		{
			get { return "webalizer.gif"; }
		}

        public override ShortcutLink[] Shortcuts
        {
            get
            {
                // One shortcut with a localized label and an icon under the global icon path,
                // pointing at the same Reports.aspx that OverviewPage returns.
                ShortcutLink[] shortcut = new ShortcutLink[1];
                shortcut[0] = new ShortcutLink(_("MSGID_WVH_1658A61F"), Globals.IconPath + "WebLReports.gif", "Reports.aspx", null);
                return shortcut;
            }
        }

        public override QuotaObject[] QuotaObjects
        {
            get
            {
                // A single quota entry built from two fixed identifiers and a value of 1000.
                QuotaObject[] quota = new QuotaObject[1];
                quota[0] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE",
                "9B9FE79D-C055-48ac-94BA-BC22E3B328CA", 1000);
                return quota;
            }
        }
	}
}
