using System.Collections;
using System.IO;

using Minonex;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.FrontPage
{
	/// <summary>
	/// Summary description for FrontPageVirtualServiceComponentUser.
	/// </summary>
	public class FrontPageVirtualServiceComponentUser : VirtualServiceComponentUser
	{
		/// <summary>
		/// Both ID parts come from CommonDefinitions, so the user component and the virtual
		/// component share one plugin identity.
		/// </summary>
		public static string ComponentName {
			get { return CommonDefinitions.ComponentName; }
		}

		public static string ComponentVersion {
			get { return CommonDefinitions.ComponentVersion; }
		}		
	
		public string		LongName {
			get { return CommonDefinitions.LongName; }
		}

		public override Minonex.WVH.ServiceComponentID PluginID 
		{
			get 
			{
				return new Minonex.WVH.ServiceComponentID(ComponentName, ComponentVersion);
			}
		}

		public override ServiceComponentForm CreateForm ()
		{
			return new UserOptions(ServiceComponentForm.Modes.Create);
		}

		public override ServiceComponentForm EditForm()
		{
			return new UserOptions(ServiceComponentForm.Modes.Edit);
	
		}

		public override ServiceComponentForm OverviewForm()
		{
			return new UserOptions(ServiceComponentForm.Modes.Overview);
		}

		// for building the list of actions up in the main parent ASPX page
		public override ShortcutLink[] ParentActions
		{
			get
			{
				// Returns null, so this component adds no actions to the parent page.
				ShortcutLink[] links = null;
				return links;
			}
		}
		public override ShortcutLink[] Shortcuts
		{
			get
			{
				ArrayList links = new ArrayList();
				links.Add(new ShortcutLink(_("MSGID_WVH_13E478CA"), "Overview.aspx"));
				// The ArrayList holds plain objects, so ToArray needs the element type to produce
				// a ShortcutLink array.
				return (ShortcutLink[])links.ToArray(typeof(Minonex.WVH.ServiceFrontendPlugin.ShortcutLink));
			}
		}

		public override string Icon
		{
			get
			{
				return "frontpage.gif";
			}
		}
		/// <summary>
		/// This property returns the name of the ASPX page that will be associated with
		/// Advanced FrontPageComponent class. This will be used to render the form. Only required if we are not using the default. 
		/// </summary>
		public override string OverviewPage
		{
			get
			{
				// Null means the default page is used, as with EditPage below.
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
