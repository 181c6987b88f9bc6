/*
 * Registers the msftpsvc plugin through four classes, each reporting the same ServiceComponentID
 * built from "msftpsvc" and "2.0.0", along with icons, pages and shortcut links. The site-level
 * class hands out AdvancedIISFtpServiceComponent forms, pairing a form mode with a ContextObject
 * operation for each request. It bases its shortcuts on its public Config. The user-level class
 * hands out UserOptions forms and passes along its VSCConfig. The last class reports the same ID
 * but no pages or shortcuts.
 */
using System.Collections;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.WVH;
using Minonex.Lib.utils;
using Minonex.WVH.Logger;

namespace Minonex.Services.msftpsvc
{
	// class for serice component instance(Siteplan)
	public class MSFTPServiceComponentInstance : ServiceComponentInstance 
	{
		/// <summary>
		/// Creates a new ID on each read; m_ID below yields an equal name and version pair.
		/// </summary>
		public override ServiceComponentID PluginID
		{
			get
			{
				return new Minonex.WVH.ServiceComponentID(ComponentName, ComponentVersion);
			}
		}
		
		public static string ComponentName 
		{
			get
			{
				return "msftpsvc";
			}
		}

		public static string ComponentVersion 
		{
			get
			{
				return "2.0.0";
			}
		}
			
		public string LongName 
		{
			get 
			{	
				return _("MSGID_WVH_16B4625A");
			}
		}

		public static ServiceComponentID m_ID
		{
			get
			{
				return new Minonex.WVH.ServiceComponentID(ComponentName, ComponentVersion);
			}
		}

		//Fill in shortcuts if you wish
		public override ShortcutLink[] Shortcuts
		{
			get
			{
				// In appliance mode this returns null rather than an empty array; otherwise the
				// two links point at the same pages as OverviewPage and EditPage.
				if (Constants.APPLIANCE_MODE)
					return null;
				ArrayList list = new ArrayList();	
				list.Add(new ShortcutLink(_("MSGID_WVH_C5C2B1F"), "overviewMSFTPSVC.aspx"));
				list.Add(new ShortcutLink(_("MSGID_WVH_1771E888"), "configureMSFTPSVC.aspx"));
				return (ShortcutLink[])list.ToArray(typeof(ShortcutLink));

			}
		}

		public override string Icon
		{
			get
			{
				return "files.gif";
			}
		}

		public override string OverviewPage
		{
			get
			{
				return "overviewMSFTPSVC.aspx";
			}
		}

		public override string EditPage
		{
			get
			{
				return "configureMSFTPSVC.aspx";
			}
		}
	}

	// class for MSFTP Virtual Service Component
	public class MSFTPVirtualServiceComponent : VirtualServiceComponent
	{
		/// <summary>
		/// Shortcuts reads this without a null check, so it must be assigned before shortcuts are
		/// requested.
		/// </summary>
		public MSFTPVSCConfig Config;

		public static string ComponentName 
		{
			get
			{
				return "msftpsvc";
			}
		}

		public static string ComponentVersion 
		{
			get
			{
				return "2.0.0";
			}
		}
			
		public string LongName 
		{
			get 
			{	
				return _("MSGID_WVH_16B4625A");
			}
		}
		
		public static ServiceComponentID m_ID
		{
			get
			{
				return new Minonex.WVH.ServiceComponentID(ComponentName, ComponentVersion);
			}
		}

		public override ServiceComponentID PluginID
		{
			get
			{
				return m_ID;
			}
		}

		/// <summary>
		/// The three SitePlan factories pass SitePlan operations, which isPlan treats as plans, so
		/// the FTP port row is left out of OverviewSitePlan. The other three pass Create, Modify
		/// and Display, for an actual site.
		/// </summary>
		public override ServiceComponentForm CreateSitePlan()
		{
			return new AdvancedIISFtpServiceComponent(
            ServiceComponentForm.Modes.Add, ContextObject.Operation.SitePlanCreate);
		}

		public override ServiceComponentForm EditSitePlan()
		{
			return new AdvancedIISFtpServiceComponent(
            ServiceComponentForm.Modes.Edit, ContextObject.Operation.SitePlanEdit);
		}

		public override ServiceComponentForm OverviewSitePlan()
		{
			return new AdvancedIISFtpServiceComponent(
			ServiceComponentForm.Modes.Overview, ContextObject.Operation.SitePlanOverview);
		}

		public override ServiceComponentForm CreateForm()
		{
			return new AdvancedIISFtpServiceComponent(
            ServiceComponentForm.Modes.Add, ContextObject.Operation.Create);
		}

		public override ServiceComponentForm EditForm()
		{
			return new AdvancedIISFtpServiceComponent(
            ServiceComponentForm.Modes.Edit, ContextObject.Operation.Modify);
		}

		public override ServiceComponentForm OverviewForm()
		{
			return new AdvancedIISFtpServiceComponent(
			ServiceComponentForm.Modes.Overview, ContextObject.Operation.Display);
		}

		public override string Icon
		{
			get
			{
				return "files.gif";
			}
		}

		public override string EditPage
		{
			get
			{
				return "edit.aspx";
			}
		}

		public override string OverviewPage
		{
			get
			{
				return "overview.aspx";
			}
		}

		public override ShortcutLink[] Shortcuts
		{
			get
			{
				ArrayList list = new ArrayList();

				list.Add(new ShortcutLink(_("MSGID_WVH_13E478CA"), Globals.IconPath + "msftpoverview.gif", "overview.aspx", null));
				list.Add(new ShortcutLink(_("MSGID_WVH_20DF6E47"), Globals.IconPath + "virtual_dir.gif", "ListVirtualDir.aspx", null));

				// Log viewing and log scheduling links appear only while site logging is on, which
				// the form's default data sets to true.
				if ( Config.SiteLogs == true)
				{	
					list.Add(new ShortcutLink(_("MSGID_WVH_345B983"), Globals.IconPath + "view_logs.gif", "viewlogs.aspx", null));
					list.Add(new ShortcutLink(_("MSGID_WVH_A1F67B2"), Globals.IconPath + "log_schedule.gif", "managelogs.aspx", null));
				}

				return (ShortcutLink[])list.ToArray(typeof(ShortcutLink));
			}
		}

		public override QuotaObject[] QuotaObjects
		{
			get
			{
				QuotaObject[] qObjArray = new QuotaObject[2];
				qObjArray[1] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "54706BC6-B37C-477e-87E6-614896716CBC", 1000);
				return qObjArray;
			}

		}
	}

	// class for MSFTP Virtual Service Component User
	public class MSFTPVirtualServiceComponentUser : VirtualServiceComponentUser
	{
		/// <summary>
		/// Passed to every UserOptions form this class creates; the class itself never assigns it.
		/// </summary>
		public MSFTPVSCConfig VSCConfig;
		public static string ComponentName
		{
			get
			{
				return CommonDefinitions.ComponentName;
			}
		}

		public static string ComponentVersion
		{
			get
			{
				return CommonDefinitions.ComponentVersion;
			}
		}
			
		public string LongName 
		{
			get 
			{	
				return CommonDefinitions.LongName;
			}
		}
		
		/// <summary>
		/// Name and version come from CommonDefinitions, so this ID equals the one the site-level
		/// classes report.
		/// </summary>
		public override ServiceComponentID PluginID
		{
			get	
			{
				return new Minonex.WVH.ServiceComponentID(ComponentName, ComponentVersion); 
			}
		}

		public override ServiceComponentForm CreateForm()
		{
			return new UserOptions((ServiceComponentForm.Modes.Add), VSCConfig);
		}

		public override ServiceComponentForm EditForm()
		{
			return new UserOptions((ServiceComponentForm.Modes.Edit), VSCConfig);
		}

		public override ServiceComponentForm OverviewForm()
		{
			return new UserOptions((ServiceComponentForm.Modes.Overview), VSCConfig);
		}

		public override ShortcutLink[] Shortcuts
		{
			get
			{
				// A single overview link, labelled with the same message id as the site-level
				// overview shortcut.
				ShortcutLink[] newList = new ShortcutLink[1];
				newList[0] = new Minonex.WVH.ServiceFrontendPlugin.ShortcutLink(_("MSGID_WVH_13E478CA"), @"overview.aspx");
				return newList;
			}
		}

		public override string Icon
		{
			get
			{
				return "files.gif";
			}
		}

		public override string OverviewPage
		{
			get
			{
				return "overview.aspx";				
			}
		}

		public override string EditPage
		{
			get
			{
				return "Edit.aspx";
			}
		}
	}

	// class for Web Server(W3C Service) Service Component
	public class W3svcServiceComponent : ServiceComponent 
	{
		public override ServiceComponentID PluginID
		{
			get
			{
				// Returns the msftpsvc ID from CommonDefinitions, the same one every other class
				// here reports.
				return CommonDefinitions.ServiceComponentID;
			}
		}

		//Fill in shortcuts if you wish
		public override ShortcutLink[] Shortcuts
		{
			get
			{
				// Null shortcuts and null overview and edit pages below leave this component with
				// only its ID and icon.
				return null;
			}
		}

		//Icon relative to the images\icons directory
		public override string Icon
		{
			get
			{
				return "webhosting.gif";
			}
		}

		public override string OverviewPage
		{
			get
			{
				return null;
			}
		}

		public override string EditPage
		{
			get
			{
				return null;
			}
		}
	}	
}
