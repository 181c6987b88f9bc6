using CommunityServer.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.ControlPanel.Photos
{
	/// <summary>
	/// Get the Photo Album Post Approve Command for the CreateEditPhoto.ascx control
	/// </summary>
	public class ApproveGalleryPostCommand : GalleryCommand
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ApproveGalleryPostCommand()
		{

		}

		/// <summary>
		/// Message to display before approving the Album Post
		/// </summary>
		public override string Message(GalleryCommandPage page)
		{
			return "Are you sure you want to approve the post?";
		}

		/// <summary>
		/// Action to perform when approving the Album Post
		/// </summary>
		public override void Action(GalleryCommandPage page)
		{
			CSContext context = CSContext.Current;
			int postid = context.GetIntFromQueryString("PostID", 0);
			// A missing or non-positive PostID in the query string falls back to 0 and throws
			// rather than approving anything. The current user is recorded as approver.
			if (postid > 0)
				GalleryDataProvider.Instance().ApprovePost(postid, context.UserID);
			else
				throw new System.Exception("The Gallery Post could not be found");
		}

		/// <summary>
		/// Title of the command
		/// </summary>
		public override string Title
		{
			get
			{
				return "Approve Post";
			}
		}
	}
}
