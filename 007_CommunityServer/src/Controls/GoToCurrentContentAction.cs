using System.Web.UI;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Navigates to the current content url.  If a content item is passed, that item's url will be used instead.
	/// </summary>
	public class GoToCurrentContentAction : ActionBase
	{
		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="parameter">The parameter to pass to the action.</param>
		public override void Execute(Control sender, object parameter)
		{
			// A Content passed in takes precedence over the current page's content. Any other
			// parameter type is ignored.
			Content content = null;
			if (parameter != null && parameter is Content)
				content = parameter as Content;
			else
				content = CSControlUtility.Instance().GetCurrentContent(this);

			// With no content resolvable, nothing happens and there is no redirect.
			if (content != null)
				CSControlUtility.Instance().LeaveSecureConnection(Contents.ArticleUrl(content.Name), Context);
		}
	}
}
