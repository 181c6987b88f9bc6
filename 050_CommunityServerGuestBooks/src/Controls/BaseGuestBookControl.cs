using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.GuestBooks.Components;

namespace CommunityServer.GuestBooks.Controls 
{
	/// <summary>
	/// Base control that all guestbook controls derive from. It provides the
	/// current user and the current guestbook to the guestbook controls.
	/// </summary>
	public abstract class BaseGuestBookControl : TemplatedWebControl 
	{
		private User _user = null;
		private Book _book = null;

		public BaseGuestBookControl() {}

		#region Properties

		protected override string ExternalSkinFileName {get{return CreateExternalSkinFileName("guestbook");}}
		
		/// <summary>
		/// Gets the current user through CSContext
		/// </summary>
		protected User CurrentUser 
		{
			get 
			{
				if (_user == null) 
				{
					_user = CSContext.Current.User;
				}
				return _user;
			}
		}

		/// <summary>
		/// Gets the guest book
		/// </summary>
		protected Book CurrentBook 
		{
			get 
			{
				if (_book == null) 
				{
					string appKey = CSContext.Current.ApplicationKey;
					if (String.Compare(appKey, "view", true) == 0) 
					{
						User user = CSContext.Current.User;
						if (user.IsAnonymous) 
						{
							Context.Response.Redirect(Globals.GetSiteUrls().Home);
							Context.Response.End();
						}
						Globals.ValidateApplicationKey(user.Username, out appKey);
					}
					_book = Books.GetBook(appKey);
				}
				return _book;
			}
		}

		#endregion
	}
}
