using System.Web;

namespace CommunityServer.Components
{
	/// <summary>
	/// Base for feeds of one user's content (e.g. the user's messages): the user is the one the
	/// url names (query UserID or UserName); a url naming no user gets 404.
	/// </summary>
	public abstract class BaseUserSyndicationHandler : BaseSyndicationHandler
	{
		private User _currentUser;

		protected User CurrentUser
		{
			get
			{
				if (_currentUser == null)
					_currentUser = new CoreContext(CSContext.Current).CurrentUser;
				return _currentUser;
			}
		}

		public override IViewableContent ContentForSyndication { get { return null; } }

		public override void ProcessRequest(HttpContext context)
		{
			if (CurrentUser == null)
			{
				Globals.Return404(context);
				return;
			}

			base.ProcessRequest(context);
		}
	}
}
