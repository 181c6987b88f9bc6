/*
 * Action that redirects to the Uri of a viewable content item. The item comes from the Execute
 * parameter when it is one, and otherwise from the control's current context.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class GoToCurrentViewableContentAction : ActionBase
	{
		#region Overrides Public

		public override void Execute(System.Web.UI.Control sender, Object parameter)
		{
			IViewableContent content = null;
			if (parameter != null && parameter is IViewableContent)
			{
				//get from parameter									
				content = parameter as IViewableContent;
			}
			else
			{
				//get from context
				content = CSControlUtility.Instance().GetCurrentViewableContent(this);
			}

			// With no content, or content whose Uri is null, Execute returns without redirecting;
			// otherwise the Uri's string form goes to LeaveSecureConnection.
			if (content != null)
			{
				System.Uri redirectUri = content.Uri;
				if (redirectUri != null)
				{
					CSControlUtility.Instance().LeaveSecureConnection(redirectUri.ToString(), Context);
				}
			}
		}

		#endregion
	}
}
