/*
 * Action that sends the browser to a content container's address. It uses the parameter when that
 * is an IContentContainer, otherwise the current container for this control. Nothing happens when
 * no container or no URI is found, and a found URI is passed to LeaveSecureConnection.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class GoToCurrentContentContainerAction : ActionBase
    {
        public override void Execute(Control sender, Object parameter)
        {
            IContentContainer container = null;

            if(parameter != null && parameter is IContentContainer)
                container = parameter as IContentContainer;
            else
                container = CSControlUtility.Instance().GetCurrentContentContainer(this);

            if(container != null)
            {
                Uri uri = container.Uri;
                
                if(uri != null)
                    CSControlUtility.Instance().LeaveSecureConnection(uri.ToString(), Context);
            }
        }
    }
}
