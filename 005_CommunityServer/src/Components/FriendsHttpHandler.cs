/*
 * Handles replies to friendship requests sent through the query string. Anonymous users are
 * redirected to the login page. Accept=1 or Reject=1 acts on a pending request between the current
 * user and the user held in the request context, then redirects to the current user's own profile.
 */
using System;
using System.Web;

namespace CommunityServer.Components
{
	/// <summary>
	/// Http handler for accepting and rejecting friendship requests
	/// </summary>
	public class FriendsHttpHandler : IHttpHandler
	{
		#region IHttpHandler Members

		public bool IsReusable
		{
			get {return false;}
		}
		
		public void ProcessRequest(HttpContext context)
		{
			if(CSContext.Current.User.IsAnonymous)
			{
				context.Response.RedirectLocation = SiteUrls.Instance().Login;
				context.Response.StatusCode = 302;
				context.Response.End();
			}
			
			// Response.End stops the request after its redirect, so when both flags are 1 only the
			// accept step runs.
			if(context.Request.QueryString["Accept"] != null && context.Request.QueryString["Accept"].Equals("1"))
			{
				AcceptFriendship();
			}

			if(context.Request.QueryString["Reject"] != null && context.Request.QueryString["Reject"].Equals("1"))
			{
				RejectFriendship();
			}

		}
		
		private void AcceptFriendship()
		{
			CSContext context = CSContext.Current;

			// figure out who the friend rquest is for
			//
			User pagedUser = context.GetCurrent<User>();
			if(pagedUser == null)
				throw new CSException(CSExceptionType.UserNotFound);

			Friendship friendship = Friendships.GetFriendship(context.User.UserID, pagedUser.UserID);
			if(friendship != null)
			{
				// Only a pending request that the current user did not send can be approved, so a
				// requester cannot accept their own request.
				if(friendship.FriendshipState == FriendshipState.Pending && friendship.RequestorID != context.User.UserID)
				{
					Friendships.ApproveFriendship(pagedUser.UserID, context.User.UserID);
				}
			}

			// This redirect runs whether or not the friendship was changed.
			context.Context.Response.RedirectLocation = Globals.FullPath(SiteUrls.Instance().UserProfile(context.User.Username));
			context.Context.Response.StatusCode = 301;
			context.Context.Response.End();
		}
		
		private void RejectFriendship()
		{
			CSContext context = CSContext.Current;

			// figure out who the friend rquest is for
			//
			User pagedUser = context.GetCurrent<User>();
			if(pagedUser == null)
				throw new CSException(CSExceptionType.UserNotFound);

			Friendship friendship = Friendships.GetFriendship(context.User.UserID, pagedUser.UserID);
			if(friendship != null)
			{
				// Rejecting follows the same rule as accepting: only the receiving side may reject
				// a pending request.
				if(friendship.FriendshipState == FriendshipState.Pending && friendship.RequestorID != context.User.UserID)
				{
					Friendships.RejectFriendship(friendship);
				}
			}

			context.Context.Response.RedirectLocation = Globals.FullPath(SiteUrls.Instance().UserProfile(context.User.Username));
			context.Context.Response.StatusCode = 301;
			context.Context.Response.End();
		}
	
		#endregion
	}
}
