/*
 * Base for confirmation dialogs on settings control-panel pages: subclasses supply the message and
 * the action, and can override the title, the button captions and how the modal closes. The
 * hosting SettingsCommandPage is passed to each member.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;   
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer;
using CommunityServer.Configuration;
using CommunityServer.Components; 



namespace CommunityServer.ControlPanel.Settings
{
	public abstract class SettingsCommand
	{
		public virtual string OK
		{
			get { return ResourceManager.GetString("OK"); }
		}

		public virtual string Cancel
		{
			get { return ResourceManager.GetString("Cancel"); }
		}

		public virtual string Title
		{
			get { return "Settings Command"; }
		}

		public abstract string Message(SettingsCommandPage page);

		public virtual void CloseScript(SettingsCommandPage page)
		{
			Modal.ClosePage(page);
		}

		public abstract void Action(SettingsCommandPage page);
	}
	
}
