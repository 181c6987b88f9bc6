/*
 * Builds a favorites popup menu with one add-or-remove entry each for a user, a post and a
 * section, and handles the client callbacks those entries raise. Setting DataSource encodes a
 * post, section or user as a colon-separated parameter string of user id, post id, section id and
 * application type. PopulateMenu decodes that string and checks each present id against the
 * signed-in user's favorites to pick the icon, text and action. A click sends a callback argument
 * that RaiseCallbackEvent stores and GetCallbackResult turns into an Add or Remove call, and each
 * of those does nothing unless Visible holds.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;
using Valbeto.Glow;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	
	/// <summary>
	/// This class is the Callback enabled version of a menu control that uses its ParameterString or DataSource property in order to populate.
	/// </summary>
	 
	public class FavoritePopupMenu : ServerPopulatedPopupMenuBase
	{
		protected override void OnInit(EventArgs e)
		{
			// The items depend on the signed-in user's favorites, which the parameter string does
			// not carry, so menus are not cached by that string alone; the flag is set before base
			// initialization runs.
			CacheMenuByParameterString = false;
			base.OnInit(e);
		}
		
		protected override void PopulateMenu(string parameterString, string clientObjectID)
		{
			// Client script template: {0} is this control's client id, and {1} to {4} form the
			// callback argument of kind, item id, application type and 1 for add or 0 for remove.
			// It starts an animation on the last clicked element, clears that element, and passes
			// a completion function that stops the same animation.
			string callbackJS = @"var aid = window.{0}.StartAnimation({0}.LastElement);{0}.LastElement = null; "
				+ Page.ClientScript.GetCallbackEventReference(this, "'{1}:{2}:{3}:{4}'", "new Function('window.{0}.StopAnimation(' + aid + ')')", "")+ ";";
			
			// Expects userID:postID:sectionID:appType, and an empty field becomes -1, which skips
			// that entry; for example ":::ControlPanel" adds no items and "42:::ControlPanel" adds
			// only the entry for user 42. A non-numeric field makes int.Parse throw.
			String[] keys = parameterString.Split(':');
			int userID = keys[0] == "" ? -1 : int.Parse(keys[0]);
			int postID = keys[1] == "" ? -1 : int.Parse(keys[1]);
			int sectionID = keys[2] == "" ? -1 : int.Parse(keys[2]);
			ApplicationType appType = (ApplicationType)Enum.Parse(typeof(ApplicationType), keys[3]);
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			string onIconUrl = Globals.GetSkinPath() + "/images/common/favorite-on.gif";
			string offIconUrl = Globals.GetSkinPath() + "/images/common/favorite-off.gif";
			// The post and section texts below come from this application data, which is cast to
			// ILegacyApplication; the cast throws if the data does not implement it.
			CSApplicationData appData = ApplicationSet.Applications[appType];

			//User
			if (userID > -1)
			{
				User user = Users.GetUser(userID, false);
				// Favorites are read for the signed-in user, not for the user shown in the menu,
				// and a linear scan decides whether the shown user is already among them.
				IList favoriteUsers = Favorites.GetUsers(csContext.User.UserID);
				bool isFavUser = false;
				foreach (User favUser in favoriteUsers)
				{
					if (favUser.UserID == userID)
					{
						isFavUser = true;
						break;
					}
				}

				PopupMenuItem item = new PopupMenuItem();
				if (isFavUser)
				{
					item.IconUrl = onIconUrl;
					item.Text = string.Format(ResourceManager.GetString("FavoritePopupMenu_User_Remove"), user.DisplayName);
					// The formatted script is escaped for a JavaScript string literal and wrapped
					// in new Function, so the item holds a function expression rather than code
					// that runs at once; the trailing 0 requests removal and the else branch
					// passes 1 for add.
					item.OnClickClientFunction = "new Function('" + Valbeto.Glow.WebControlUtils.EncodeForJavaScript(string.Format(callbackJS, this.ClientID, "favuser", userID, appType.ToString(), "0")) + "')";
				}
				else
				{
					item.IconUrl = offIconUrl;
					item.Text = string.Format(ResourceManager.GetString("FavoritePopupMenu_User_Add"), user.DisplayName);
					item.OnClickClientFunction = "new Function('" + Valbeto.Glow.WebControlUtils.EncodeForJavaScript(string.Format(callbackJS, this.ClientID, "favuser", userID, appType.ToString(), "1")) + "')";
				}
				Menu.MenuItems.Add(item);
			}

			//Post
			if (postID > -1)
			{
				IList favoritePosts = Favorites.GetPosts(csContext.User.UserID);
				bool isFavPost = false;
				foreach (Post favPost in favoritePosts)
				{
					if (favPost.PostID == postID)
					{
						isFavPost = true;
						break;
					}
				}

				PopupMenuItem item = new PopupMenuItem();
				if (isFavPost)
				{
					item.IconUrl = onIconUrl;
					item.Text = ((ILegacyApplication)appData).RemoveFavoritePostText;
					item.OnClickClientFunction = "new Function('" + Valbeto.Glow.WebControlUtils.EncodeForJavaScript(string.Format(callbackJS, this.ClientID, "favpost", postID, appType.ToString(), "0")) + "')";
				}
				else
				{
					item.IconUrl = offIconUrl;
					item.Text = ((ILegacyApplication)appData).AddFavoritePostText;
					item.OnClickClientFunction = "new Function('" + Valbeto.Glow.WebControlUtils.EncodeForJavaScript(string.Format(callbackJS, this.ClientID, "favpost", postID, appType.ToString(), "1")) + "')";
				}
				Menu.MenuItems.Add(item);
			}

			//Section
			if (sectionID > -1)
			{
				IList favoriteSections = Favorites.GetSections(csContext.User.UserID);
				bool isFavSect = false;
				foreach (Section favSect in favoriteSections)
				{
					if (favSect.SectionID == sectionID)
					{
						isFavSect = true;
						break;
					}
				}

				PopupMenuItem item = new PopupMenuItem();
				if (isFavSect)
				{
					item.IconUrl = onIconUrl;
					item.Text = ((ILegacyApplication)appData).RemoveFavoriteSectionText;
					item.OnClickClientFunction = "new Function('" + Valbeto.Glow.WebControlUtils.EncodeForJavaScript(string.Format(callbackJS, this.ClientID, "favsection", sectionID, appType.ToString(), "0")) + "')";
				}
				else
				{
					item.IconUrl = offIconUrl;
					item.Text = ((ILegacyApplication)appData).AddFavoriteSectionText;
					item.OnClickClientFunction = "new Function('" + Valbeto.Glow.WebControlUtils.EncodeForJavaScript(string.Format(callbackJS, this.ClientID, "favsection", sectionID, appType.ToString(), "1")) + "')";
				}
				Menu.MenuItems.Add(item);
			}
		}
		/// <summary>
		/// When nothing has been assigned, the page context is searched for a post first, then a
		/// section, then a user. Assigning the result through this property rather than the base
		/// runs the setter, which builds ParameterString.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (base.DataSource == null)
				{
					object current = CSControlUtility.Instance().GetCurrentPost(this);
					if (current == null)
					{
						current = CSControlUtility.Instance().GetCurrentSection(this);
					}
					if (current == null)
					{
						current = CSControlUtility.Instance().GetCurrentUser(this);
					}
					if (current != null)
					{
						DataSource = current;
					}
				}
				return base.DataSource;
			}
			set
			{
				// Only User, Post and Section are accepted; anything else, including null, throws
				// InvalidCastException.
				if (value is User || value is Post || value is Section)
				{
					base.DataSource = value;
					if (base.DataSource is Post)
					{
						Post post = base.DataSource as Post;
						CSApplicationData appData = ApplicationSet.Applications[post.ApplicationType];
						int postUserId = post.User == null ? post.UserID : post.User.UserID;
						// Post form: the author id (empty when the author is the anonymous user),
						// the post id, the section id the application returns for the post, and
						// the type name. For example, author 5, post 120 and section 3 give
						// "5:120:3:" plus the type name.
						ParameterString = ((postUserId == Users.GetAnonymousUser().UserID) ? "" : postUserId.ToString()) + ":" + post.PostID.ToString() + ":" + ((ILegacyApplication)appData).GetSection(post.SectionID).SectionID.ToString() + ":" + post.ApplicationType.ToString();
					}
					else if (base.DataSource is Section)
					{
						Section section = base.DataSource as Section;
						CSApplicationData appData = ApplicationSet.Applications[section.ApplicationType];
						User owner = null;
						if (section.OwnerArray.Length > 0)
						{
							// Only the first listed owner is looked up, by username; with no
							// owners or no match, the user field stays empty.
							owner = Users.FindUserByUsername(section.OwnerArray[0]);
						}
						ParameterString = (owner == null ? "" : owner.UserID.ToString()) + "::" + section.SectionID.ToString() + ":" + section.ApplicationType.ToString();
					}
					else if (base.DataSource is User)
					{
						User user = base.DataSource as User;
						// An anonymous user yields ":::ControlPanel", which has no populated ids,
						// so PopulateMenu adds no items.
						ParameterString = (user.IsAnonymous ? "" : user.UserID.ToString()) + ":::" + ApplicationType.ControlPanel.ToString();
					}
					else
					{
						ParameterString = "";
					}
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Post, Section, or User object");
				}
			}
		}
		 
		
		
		/// <summary>
		/// Reading this can resolve DataSource, and so set ParameterString, as a side effect.
		/// </summary>
		public override bool Visible
		{
			get
			{
				CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
				if (DataSource == null || csContext.User.IsAnonymous)
					return false;
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		private string _callbackArgument = null;
		/// <summary>
		/// A stored argument kind:id:appType:flag runs the add (flag "1") or the remove (any other
		/// flag) and returns an empty string; an unknown kind or a wrong part count defers to the
		/// base.
		/// </summary>
		public override string GetCallbackResult()
		{
			if (_callbackArgument != null)
			{
				string[] keys = _callbackArgument.Split(new char[] { ':' }, 4);
				if (keys.Length == 4)
				{
					switch (keys[0])
					{
						case "favuser":
							int userId = int.Parse(keys[1]);
							ApplicationType appType = (ApplicationType)Enum.Parse(typeof(ApplicationType), keys[2]);
							if (keys[3] == "1")
								AddFavoriteUser(userId, appType);
							else
								RemoveFavoriteUser(userId, appType);
							break;
						case "favpost":
							int postId = int.Parse(keys[1]);
							appType = (ApplicationType)Enum.Parse(typeof(ApplicationType), keys[2]);
							if (keys[3] == "1")
								AddFavoritePost(postId, appType);
							else
								RemoveFavoritePost(postId, appType);
							break;
						case "favsection":
							int sectionId = int.Parse(keys[1]);
							appType = (ApplicationType)Enum.Parse(typeof(ApplicationType), keys[2]);
							if (keys[3] == "1")
								AddFavoriteSection(sectionId, appType);
							else
								RemoveFavoriteSection(sectionId, appType);
							break;
						default:
							return base.GetCallbackResult();
					}
					return string.Empty;

				}
			}
			return base.GetCallbackResult();
		}


		public override void RaiseCallbackEvent(string eventArgument)
		{
			// Only the leading kind is examined here; the full argument is kept for
			// GetCallbackResult, which does the work.
			string[] keys = eventArgument.Split(new char[]{':'}, 2);
			if (keys.Length > 0)
			{
				switch (keys[0])
				{
					case "favuser":
					case "favpost":
					case "favsection":
						_callbackArgument = eventArgument;
						break;
					default:
						base.RaiseCallbackEvent(eventArgument);
						break;
				}
			}
			else
			{
				base.RaiseCallbackEvent(eventArgument);
			}

		}
		
		
		public virtual void AddFavoriteUser(int userID, ApplicationType appType)
		{
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			// This check keeps anonymous viewers and controls without a data source from changing
			// favorites through a callback.
			if (!Visible)
				return;
			
			Favorite newFavorite = new Favorite();
			newFavorite.ApplicationType = appType;
			newFavorite.FavoriteType = FavoriteType.User;
			newFavorite.ItemID = userID;
			newFavorite.SettingsID = csContext.SiteSettings.SettingsID;
			newFavorite.UserID = csContext.User.UserID;
			Favorites.AddFavorite(newFavorite);
		}
		public virtual void AddFavoritePost(int postID, ApplicationType appType)
		{
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			if (!Visible)
				return;
			
			Favorite newFavorite = new Favorite();
			newFavorite.ApplicationType = appType;
			newFavorite.FavoriteType = FavoriteType.Post;
			newFavorite.ItemID = postID;
			newFavorite.SettingsID = csContext.SiteSettings.SettingsID;
			newFavorite.UserID = csContext.User.UserID;
			Favorites.AddFavorite(newFavorite);
		}
		public virtual void AddFavoriteSection(int sectionID, ApplicationType appType)
		{
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			if (!Visible)
				return;
			
			Favorite newFavorite = new Favorite();
			newFavorite.ApplicationType = appType;
			newFavorite.FavoriteType = FavoriteType.Section;
			newFavorite.ItemID = sectionID;
			newFavorite.SettingsID = csContext.SiteSettings.SettingsID;
			newFavorite.UserID = csContext.User.UserID;
			Favorites.AddFavorite(newFavorite);
		}
		
		public virtual void RemoveFavoriteUser(int userID, ApplicationType appType)
		{
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			if (!Visible)
				return;
			// Deletes by favorite type, signed-in user and item id; appType plays no part in
			// removal.
			Favorites.DeleteFavorite(FavoriteType.User, csContext.User.UserID, userID);
		}
		public virtual void RemoveFavoritePost(int postID, ApplicationType appType)
		{
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			if (!Visible)
				return;
			Favorites.DeleteFavorite(FavoriteType.Post, csContext.User.UserID, postID);
		}
		public virtual void RemoveFavoriteSection(int sectionID, ApplicationType appType)
		{
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			if (!Visible)
				return;
			Favorites.DeleteFavorite(FavoriteType.Section, csContext.User.UserID, sectionID);
		}

    }

}
