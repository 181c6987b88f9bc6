/*
 * Builds a popup menu that lets a signed-in user add or remove the current forum post and its
 * forum section as favorites, and applies the change through an ASP.NET client callback. The data
 * source (a ForumPost or Forum, looked up from the page when not set) yields a "postID:sectionID"
 * parameter string, which PopulateMenu parses back into at most two menu items. Each item's click
 * script starts an animation and sends "kind:id:flag". RaiseCallbackEvent keeps favorite
 * arguments, and GetCallbackResult, which runs after it, adds or removes the favorite.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using Valbeto.Glow;

namespace CommunityServer.Discussions.Controls
{
	public class FavoritePopupMenu : ServerPopulatedPopupMenuBase
	{
		protected override void OnInit(EventArgs e)
		{
			// Menu items depend on the user's current favorite state and not only on the parameter
			// string, so caching by parameter string is turned off before the base initialisation
			// runs.
			this.CacheMenuByParameterString = false;
			base.OnInit(e);
		}


		protected override void PopulateMenu(string parameterString, string clientObjectID)
		{
			// Format slots: {0} is the client menu object, {1} the kind (favpost or favsection),
			// {2} the id and {3} "1" to add or "0" to remove. For example, adding post 42 sends
			// 'favpost:42:1', and the completion function stops the animation that was started
			// just before.
			string script	= @"var aid = window.{0}.StartAnimation({0}.LastElement);{0}.LastElement = null; " + Page.ClientScript.GetCallbackEventReference(this, "'{1}:{2}:{3}'", "new Function('window.{0}.StopAnimation(' + aid + ')')", "") + ";";

			string[] ids	= parameterString.Split(':');
			// Empty segments come from ParameterString, for example ":7" for a forum alone. They
			// become -1, so the matching menu item is skipped.
			int postID		= (string.IsNullOrEmpty(ids[0]))?-1:int.Parse(ids[0]);
			int forumID		= (string.IsNullOrEmpty(ids[1]))?-1:int.Parse(ids[1]);

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

			string addIcon		= Globals.GetSkinPath() + "/images/common/favorite-on.gif";
			string removeIcon	= Globals.GetSkinPath() + "/images/common/favorite-off.gif";


			if (postID > -1)
			{
				ForumPost post = Posts.GetPost(postID, context.User.UserID, false, false, true);
				if (post != null)
				{
					PopupMenuItem item = new PopupMenuItem();

					// The post is already a favorite, so this item offers removal and sends flag
					// 0; the else branch offers adding with flag 1.
					if (post.IsFavorite(context.User))
					{
						item.IconUrl = addIcon;
						item.Text = ResourceManager.GetString("Favorites_Forum_RemovePost");
						item.OnClickClientFunction = "new Function('" + WebControlUtils.EncodeForJavaScript(string.Format(script, clientObjectID, "favpost", postID, "0")) + "')";
					}
					else
					{
						item.IconUrl = removeIcon;
						item.Text = ResourceManager.GetString("Favorites_Forum_AddPost");
						item.OnClickClientFunction = "new Function('" + WebControlUtils.EncodeForJavaScript(string.Format(script, clientObjectID, "favpost", postID, "1")) + "')";
					}

					Menu.MenuItems.Add(item);
				}
			}

			if (forumID > -1)
			{
				Forum forum = Forums.GetForum(forumID);
				if (forum != null)
				{
					PopupMenuItem item = new PopupMenuItem();

					if (forum.IsFavorite(context.User))
					{
						item.IconUrl = addIcon;
						item.Text = ResourceManager.GetString("Favorites_Forum_RemoveSection");
						item.OnClickClientFunction = "new Function('" + WebControlUtils.EncodeForJavaScript(string.Format(script, clientObjectID, "favsection", forumID, "0")) + "')";
					}
					else
					{
						item.IconUrl = removeIcon;
						item.Text = ResourceManager.GetString("Favorites_Forum_AddSection");
						item.OnClickClientFunction = "new Function('" + WebControlUtils.EncodeForJavaScript(string.Format(script, clientObjectID, "favsection", forumID, "1")) + "')";
					}

					Menu.MenuItems.Add(item);
				}
			}
		}

		private string _callbackArgument;


		public override object DataSource
		{
			get
			{
				// With no explicit source, the current post is tried first and the current forum
				// is the fallback.
				if (base.DataSource == null)
				{
					base.DataSource = ForumControlUtility.Instance().GetCurrentForumPost(this);
					if (base.DataSource == null)
					{
						base.DataSource = ForumControlUtility.Instance().GetCurrentForum(this);
					}
				}
				return base.DataSource;
			}
			set
			{
				if (value is ForumPost || value is Forum)
				{
					base.DataSource = value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ForumPost or Forum object");
				}
			}
		}

		protected override string ParameterString
		{
			get
			{
				ForumPost post = this.DataSource as ForumPost;
				if (post != null)
				{
					return post.PostID + ":" + post.SectionID;
				}

				Forum forum = this.DataSource as Forum;
				if (forum != null)
				{
					return ":" + forum.SectionID;
				}

				// With neither a post nor a forum, both ids parse to -1 and no items are added.
				return ":";
			}
		}

		public override bool Visible
		{
			get
			{
				// The menu is hidden for anonymous users and when no post or forum is found,
				// whatever the base setting is.
				if (this.DataSource == null || CSControlUtility.Instance().GetCurrentCSContext(this.Page).User.IsAnonymous)
				{
					return false;
				}
				else
				{
					return base.Visible;
				}
			}
			set
			{
				base.Visible = value;
			}
		}

		public override string GetCallbackResult()
		{
			if (_callbackArgument != null)
			{
				// Splitting into at most three parts gives the kind, the id and the add/remove
				// flag; any other shape falls through to the base result.
				string[] args = _callbackArgument.Split(new char[] { ':' }, 3);

				if (args.Length == 3)
				{
					CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

					IFavorableContent content = null;

					switch (args[0])
					{
						case "favpost":
							content = Posts.GetPost(Int32.Parse(args[1]), context.User.UserID, false, false, true);
							break;

						case "favsection":
							content = Forums.GetForum(Int32.Parse(args[1]));
							break;
					}

					if (content != null)
					{
						if (args[2] == "1")
						{
							content.AddToFavorites(context.User);
						}
						else
						{
							content.RemoveFromFavorites(context.User);
						}

						// An empty string is returned once the favorite has been changed. An
						// unknown kind, or a post or forum that can't be found, falls through to
						// the base result.
						return string.Empty;
					}
				}
			}

			return base.GetCallbackResult();
		}

		public override void RaiseCallbackEvent(string eventArgument)
		{
			string[] eventArguments;

			eventArguments = eventArgument.Split(new char[] { ':' }, 2);

			if (eventArguments.Length > 0)
			{
				// Only favorite arguments are stored for GetCallbackResult; every other callback
				// argument goes to the base menu.
				switch (eventArguments[0])
				{
					case "favpost":
					case "favsection":
						_callbackArgument = eventArgument;
						break;

					default:
						base.RaiseCallbackEvent(eventArgument);
						break;
				}
			}
		}
	}
}
