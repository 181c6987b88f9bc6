using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Action that redirects to the current user file
	/// </summary>
	public class GoToCurrentUserFileAction : ActionBase
	{
		/// <summary>
		/// Redirects the user to the current user file
		/// </summary>
		public override void Execute(System.Web.UI.Control sender, object parameter)
		{
			UserFile currentUserFile = null;

			// An explicit UserFile parameter wins over the file found in the current context; with
			// neither, nothing happens.
			if(parameter != null && parameter is UserFile)
				currentUserFile = parameter as UserFile;
			else
				currentUserFile = CSControlUtility.Instance().GetCurrentUserFile(this);
			if(currentUserFile != null)
				CSControlUtility.Instance().LeaveSecureConnection(CommunityServer.Components.SiteUrls.Instance().ViewUserFile(currentUserFile.UserID, currentUserFile.Path, currentUserFile.Name), Context);
		}
	}
}
