/*
 * Base classes that give grid and tool controls typed access to their hosting panel page, plus a
 * reader admin page base that admits administrators only. Each typed property is null when the
 * control sits on a page of another type.
 */
namespace CommunityServer.ControlPanel.UI
{
	public class BaseForumGridControl : BaseGridControl
	{
		protected BaseForumPage ForumPage
		{
			get { return PanelPage as BaseForumPage; }
		}
	}

	public class BaseGalleryAdminGridControl : BaseGridControl
	{
		protected BaseGalleryAdminPage GalleryAdminPage
		{
			get { return PanelPage as BaseGalleryAdminPage; }
		}
	}

	public class BaseToolsControl : BaseControl
	{
		protected BaseToolsPage ToolsPage
		{
			get { return PanelPage as BaseToolsPage; }
		}
	}
}

namespace CommunityServer.ControlPanel.UI
{
	using CommunityServer.Components;

	/// <summary>Base of the feed reader's admin pages: administrators only.</summary>
	public class BaseReaderAdminPage : PanelPage
	{
		protected override void Authorize()
		{
			base.Authorize();

			User u = CSContext.Current.User;
			if (!u.IsAdministrator)
			{
				// Anonymous users are sent to the login page, and signed-in non-administrators get
				// an AdminOnlyMethod exception.
				if (u.IsAnonymous)
				{
					Response.Redirect(Globals.GetSiteUrls().Login);
					return;
				}
				throw new CSException(CSExceptionType.AdminOnlyMethod);
			}

			SetLocation();
		}
	}

	public class BaseReaderGridControl : BaseGridControl
	{
		protected BaseReaderAdminPage ReaderAdminPage
		{
			get { return PanelPage as BaseReaderAdminPage; }
		}
	}
}
