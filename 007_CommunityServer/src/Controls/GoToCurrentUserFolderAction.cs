/*
 * Redirects to a user folder page. It uses the folder passed as the parameter when that is a
 * UserFolder, otherwise the current folder from the request context, and does nothing when there
 * is no folder.
 */
using System.Web.UI;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Redirects to the user folder.
    /// </summary>
    public class GoToCurrentUserFolderAction : ActionBase
    {
        public override void Execute(Control sender, object parameter)
        {
            UserFolder folder = null;

            if (parameter != null && parameter is UserFolder)
                folder = parameter as UserFolder;

            else
                folder = CSControlUtility.Instance().GetCurrentUserFolder(this);

            if (folder != null)
                CSControlUtility.Instance().LeaveSecureConnection(SiteUrls.Instance().ViewUserFolder(folder.UserID, folder.Path), Context);
        }
    }
}
