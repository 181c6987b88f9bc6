/*
 * Declares the WebHosting frontend plugin's identity and entry points. CommonDefinitions holds the
 * component name, version and localized long name, plus the ServiceComponentID built from name and
 * version. WebHostingFrontend reports that ID as its PluginID and offers one usage-report
 * shortcut.
 */
namespace Minonex.Services.WebHosting.Frontend.Service
{
	using System;
	using Minonex.WVH;
	using Minonex.WVH.ServiceFrontendPlugin;
	using Minonex.CP.Lib;

	public class CommonDefinitions 
	{
		/// <summary>
		/// Looks up the localized text for a message ID through GlobalStrings.
		/// </summary>
		public static string _(string str)
		{
			return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
		}

		/// <value>Component Name</value>

		public static string ComponentName 
		{
			get
			{
				return "WebHosting";
			}
		}

		/// <value>Component Version</value>

		public static string ComponentVersion 
		{
			get
			{
				return "2.0.0";
			}
		}

		/// <value>Long Name of the Service</value>

		public static string LongName 
		{
			get
			{
				return _("MSGID_WVH_8F5D8F5");
			}
		}

		/// <value>Service Component ID of the Service</value>

		public static ServiceComponentID ServiceComponentID 
		{
			get
			{
				// A new ServiceComponentID is created on every read.
				return new ServiceComponentID(ComponentName, ComponentVersion);
			}
		}
	}

	public class WebHostingFrontend : Minonex.WVH.ServiceFrontendPlugin.Service
	{
		public override ServiceComponentID    PluginID		{ get { return CommonDefinitions.ServiceComponentID; 		} }

		public override ShortcutLink[] Shortcuts
		{
			get
			{
				ShortcutLink [] links = new ShortcutLink [1];
				// The single shortcut opens ResBWUsage.aspx, using the usage report icon under
				// Globals.IconPath.
				links[0] = new ShortcutLink(_("MSGID_WVH_3B1DFDE9"), Globals.IconPath + "service-report-usage.gif", "ResBWUsage.aspx", (string) null);
				return links;
			}
		}

		/// <summary>
		/// No icon, overview page or edit page is provided; each of these returns null.
		/// </summary>
		public override string Icon             { get { return null; 		         	} }
		public override string OverviewPage     { get { return null;     				} }
		public override string EditPage         { get { return null; 					} }
	}
}
