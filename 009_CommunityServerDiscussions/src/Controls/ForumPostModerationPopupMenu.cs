/*
 * Builds the moderation popup menu for one forum post and carries out the menu actions that post
 * back to it. DataSource resolves the post lazily, and BindDefaultContent checks moderator rights
 * and then fills a ten-slot Parameters array from that post. ClientMenuItemFormats defines every
 * possible item; the JavaScript display tests and the {n} URL and command placeholders use the
 * same positions as those Parameters slots. Items that don't navigate post back a
 * "Command:argument" string. RaisePostBackEvent splits that string and calls the matching handler,
 * which then runs SuccessActions if any are set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Moderation popup menu for an individual forum post.
	/// </summary>
	public class ForumPostModerationPopupMenu : ClientPopulatedPopupMenuBase, IPostBackEventHandler
	{
		#region Private Fields

		/// <summary>
		/// Kept in a field so the setter can take the previous Actions out of Controls before
		/// adding the new one.
		/// </summary>
		private Actions _successActions;
		/// <summary>
		/// Null until the DataSource getter looks up the current post or the setter assigns one.
		/// </summary>
		private ForumPost _forumPost = null;

		#endregion

		#region WrappedContentBase overrides

		/// <summary>
		/// Adds all the property controls. 
		/// Must be overridden to add controls if using properly viewstate-enabled controls.
		/// </summary>
		protected override void AddPropertyControls()
		{
			// SuccessActions is null when no inner Actions element was given, and this check
			// avoids adding null to Controls.
			if(SuccessActions != null)
			{
				Controls.Add(SuccessActions);
			}

			base.AddPropertyControls ();
		}

		#endregion

		#region ClientPopolatedPopupMenuBase Overrides

		/// <summary>
		/// Gets the client menu item formats.
		/// </summary>
		/// <value>The client menu item formats.</value>
		protected override List<ClientMenuItemFormat> ClientMenuItemFormats
		{
			get
			{
				
				object dataSource = DataSource;

				List<ClientMenuItemFormat> formats = new List<ClientMenuItemFormat>();
				ClientMenuItemFormat format;

				// Used only to check the site's EnableUserModerationCounters setting at the end.
				CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

				//Approve Post
				format = new ClientMenuItemFormat();
				// Each display test is JavaScript source that creates a function over parms, the
				// parameter values as strings. JavaScript == coerces, so "1" == 1 is true. Approve
				// is offered only while slot 2, the approval flag, is not 1.
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[2] != 1;')";
				format.Text = ResourceManager.GetString("ModerationMenu_Approve");
				// Gives script that posts back to this control; once {0} is filled with the post
				// ID, RaisePostBackEvent receives, for example, "Approve:42".
				format.ClientSideCommand = Page.ClientScript.GetPostBackEventReference(this, "Approve:{0}");
				formats.Add(format);

				//Approve and View Post
				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[2] != 1;')";
				format.Text = ResourceManager.GetString("ModerationMenu_ApproveView");
				format.ClientSideCommand = Page.ClientScript.GetPostBackEventReference(this, "ApproveView:{0}");
				formats.Add(format);

				//Edit Post
				format = new ClientMenuItemFormat();
				// This edit item and the next split on slot 9: an empty application key is falsy
				// in JavaScript, so exactly one of the two shows for an approved post.
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[2] == 1 && !parms[9];')";
				format.Text = ResourceManager.GetString("ModeratePost_EditPost");
				// The URL is built for the sentinel ID 99999, and then every 99999 becomes {0}.
				// Replace hits every occurrence, so the ID inside the encoded return URL is also
				// turned into the placeholder.
				format.NavigateUrl = 
					Globals.GetSiteUrls().ModeratePostEdit(99999, Globals.UrlEncode(Globals.GetSiteUrls().Post(99999)))
							.Replace("99999", "{0}");

				formats.Add(format);

				//Edit Post
				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[2] == 1 && parms[9];')";
				format.Text = ResourceManager.GetString("ModeratePost_EditPost");
				// The hub form uses the sentinels 999999 and ##appkey##, which become {0} for the
				// post ID and {9} for the hub application key.
				format.NavigateUrl = 
					ForumUrls.Instance().HubPostEdit("##appkey##", 999999)
							.Replace("999999", "{0}").Replace("##appkey##", "{9}");

				formats.Add(format);

				//Delete the Thread
				format = new ClientMenuItemFormat();
				// A post at level 1 gets the delete-thread items, and every other level gets the
				// delete-post items. Slot 9 again picks the site form or the hub form.
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[3] == 1 && !parms[9]')";
				format.Text = ResourceManager.GetString("ModerationMenu_DeleteThread");

				format.NavigateUrl = 
					Globals.GetSiteUrls().ModeratePostDelete(99999, "{8}")
							.Replace("99999", "{0}");

				formats.Add(format);

				//Delete the Thread
				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[3] == 1 && parms[9]')";
				format.Text = ResourceManager.GetString("ModerationMenu_DeleteThread");

				format.NavigateUrl = 
					ForumUrls.Instance().HubPostDelete("##appkey##", 999999, "")
							.Replace("999999", "{0}").Replace("##appkey##", "{9}");

				formats.Add(format);

				//Delete the Post
				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[3] != 1 && !parms[9]')";
				format.Text = ResourceManager.GetString("ModerationMenu_DeletePost");

				format.NavigateUrl = 
					Globals.GetSiteUrls().ModeratePostDelete(99999, "{8}")
							.Replace("99999", "{0}");

				formats.Add(format);

				//Delete the Post
				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[3] != 1 && parms[9]')";
				format.Text = ResourceManager.GetString("ModerationMenu_DeletePost");

				format.NavigateUrl = 
					ForumUrls.Instance().HubPostDelete("##appkey##", 999999, "")
							.Replace("999999", "{0}").Replace("##appkey##", "{9}");

				formats.Add(format);

				//Split thread
				format = new ClientMenuItemFormat();
				// parseInt turns the level string into a number, so split appears for levels above
				// 1 and join for level 1 or lower. Neither appears for hub posts.
				format.ClientSideDisplayFunction = "new Function('parms', 'return parseInt(parms[3]) > 1 && !parms[9]')";
				format.Text = ResourceManager.GetString("ModerateThread_Split");
				format.NavigateUrl = 
					Globals.GetSiteUrls().ModerateThreadSplit(99999, "{8}")
						.Replace("99999", "{0}");
				formats.Add(format);

				//Join thread
				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = "new Function('parms', 'return parseInt(parms[3]) <= 1 && !parms[9]')";
				format.Text = ResourceManager.GetString("ModerateThread_Join");
				format.NavigateUrl = 
					Globals.GetSiteUrls().ModerateThreadJoin(99999, "{8}")
						.Replace("99999", "{0}");
				formats.Add(format);	

				//Move Post
				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[3] == 1 && !parms[9]')";
				format.Text = ResourceManager.GetString("ModeratePost_Move");
				format.NavigateUrl = 
					Globals.GetSiteUrls().ModeratePostMove(99999, "{8}")
							.Replace("99999", "{0}");

				formats.Add(format);	

				//Unlock thread
				format = new ClientMenuItemFormat();
				// Both lock items are limited to approved level-1 posts, and slot 4, the lock
				// flag, decides which label shows. Both send the same LockUnlock command, because
				// the server toggles the lock.
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[2] == 1 && parms[3] == 1 && parms[4] == 1')";
				format.Text = ResourceManager.GetString("ModerateThread_UnLock_Thread");
				format.ClientSideCommand = Page.ClientScript.GetPostBackEventReference(this, "LockUnlock:{0}");
				formats.Add(format);

				//Lock thread
				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = "new Function('parms', 'return parms[2] == 1 && parms[3] == 1 && parms[4] != 1')";
				format.Text = ResourceManager.GetString("ModerateThread_Lock_Thread");
				format.ClientSideCommand = Page.ClientScript.GetPostBackEventReference(this, "LockUnlock:{0}");
				formats.Add(format);

				//Moderate User
				format = new ClientMenuItemFormat();
				// Slot 5 is always "1" on the server, so this test turns on slot 7, the string
				// form of the author's moderation level. The postback argument {6} is the author's
				// user ID, not the post ID.
				format.ClientSideDisplayFunction = @"new Function('parms', 'return parms[5] == 1 && parms[7] == \'Unmoderated\'')";
				format.Text = ResourceManager.GetString("ModerateThread_Moderate_User");
				format.ClientSideCommand = Page.ClientScript.GetPostBackEventReference(this, "ModerateUnModerateUser:{6}");
				formats.Add(format);	

				//Unmoderate User
				format = new ClientMenuItemFormat();
				format.ClientSideDisplayFunction = @"new Function('parms', 'return parms[5] == 1 && parms[7] == \'Moderated\'')";
				format.Text = ResourceManager.GetString("ModerateThread_UnModerate_User");
				format.ClientSideCommand = Page.ClientScript.GetPostBackEventReference(this, "ModerateUnModerateUser:{6}");

				formats.Add(format);	
		
				//Edit User
				format = new ClientMenuItemFormat();
				// Shown for every post, with {6} giving the author's user ID.
				format.ClientSideDisplayFunction = "new Function('parms', 'return true;')";
				format.Text = ResourceManager.GetString("ModeratePost_EditUser");
				format.NavigateUrl = Globals.GetSiteUrls().ControlPanelUserEdit(99999).Replace("99999", "{6}");
				formats.Add(format);

				// Checked each time the property is read, so the history item appears only while
				// counters are enabled.
				if(csContext.SiteSettings.EnableUserModerationCounters)
				{
					//Moderation History
					format = new ClientMenuItemFormat();
					format.ClientSideDisplayFunction = "new Function('parms', 'return !parms[9];')";
					format.Text = ResourceManager.GetString("ModeratePost_ModerationHistory");
					format.NavigateUrl = 
						Globals.GetSiteUrls().ModerationHistory(99999, "{8}")
								.Replace("99999", "{0}");
					formats.Add(format);
				}

				return formats;
			}
		}

		/// <summary>
		/// Handles server-side pupulating of the menu item parameter values based on the datasource.
		/// </summary>
		/// <param name="control"></param>
		/// <param name="dataItemContainer"></param>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			// If the data source is not a ForumPost, nothing is bound and Parameters stays as it
			// was.
			ForumPost post = DataSource as ForumPost;
			if(post == null) return;

			CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

			// Without Manage rights on the post's forum, the menu is hidden and base binding is
			// skipped.
			if (! Permissions.ValidatePermissions(post.Forum, Permission.Moderator_Post_Manage, csContext.User)) 
			{
				AutomatedVisible = false;
				return;
			}

			// Ten slots, 0 through 9, matching every index used by the display tests and
			// placeholders.
			Parameters = new string[10];
			Parameters[0] = post.PostID.ToString();
			Parameters[1] = post.Forum.SectionID.ToString();
			Parameters[2] = post.IsApproved ? "1" : "0";
			Parameters[3] = post.PostLevel.ToString();
			Parameters[4] = post.IsLocked ? "1" : "0";
			// Fixed to "1"; the user moderation items depend on it.
			Parameters[5] = "1";
			Parameters[6] = post.User.UserID.ToString();
			Parameters[7] = post.User.ModerationLevel.ToString();
			Parameters[8] = Globals.UrlEncode(ForumUrls.Instance().Forum(post.Forum.SectionID));
			// An empty string for forums without a hub, which makes !parms[9] true on the client.
			Parameters[9] = post.Forum.Hub == null ? "" : post.Forum.Hub.ApplicationKey;

			base.BindDefaultContent(control, dataItemContainer);
		}

		#endregion

		#region Publuc Properties

		/// <summary>
		/// Defines the action to take after the form is processed successfully
		/// </summary>
		[
			Browsable(false),
			DefaultValue(null),
			PersistenceMode(PersistenceMode.InnerProperty),
			Description("Defines the action to take after the form is processed successfully")
		]
		public virtual Actions SuccessActions 
		{
			get { return _successActions; }
			set {
				// The previous Actions leaves Controls first, so only the current one stays a
				// child control.
				if(_successActions != null)
				{
					Controls.Remove(_successActions);
				}

				_successActions = value;

				if(_successActions != null)
				{
					Controls.Add(_successActions);
				}
			}
		}

		/// <summary>
		/// Gets or sets the object that is the databound data source for this control.
		/// This control manages and encloses the DataSource object's lifetime.
		/// In the process, it may dispose of the DataSource. You should never explicitly call .Dispose() on it.
		/// </summary>
		public override object DataSource 
		{ 
			get 
			{
				// When the lookup returns null, nothing is cached and the lookup runs again on the
				// next read.
				if(_forumPost == null)
				{
					_forumPost = ForumControlUtility.Instance().GetCurrentForumPost(this);
				}
                
				return _forumPost;
			}
			set 
			{
				// Null is not a ForumPost, so assigning null throws instead of clearing the post.
				if(value is ForumPost)
				{
					_forumPost = value as ForumPost;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ForumPost object");
				}
			}
		}

		#endregion	

		#region IPostBackEventHandler Members

		private void Approve_Click(string commandArgument)
		{
			// int.Parse throws FormatException if the argument is not an integer.
			int postId = int.Parse(commandArgument);

			CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

			ForumPost post = Posts.GetPost(postId, context.User.UserID);

			Permissions.AccessCheck(post.Section, Permission.Moderator_Post_Manage, context.User, post);
			// Approval happens only when ValidatePermissions passes, but SuccessActions run either
			// way.
			if (Permissions.ValidatePermissions(post.Section, Permission.Moderator_Post_Manage, context.User, post)) 
				Moderate.ApprovePost(post, context.User.UserID);

			if(SuccessActions != null)
			{
				SuccessActions.Execute(this, null);
			}
		}

		private void ModerateUnModerateUser_Click(string commandArgument)
		{
			int userId = int.Parse(commandArgument);

			User user = Users.GetUser(userId, false, false);

			CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

			// A toggle, so the one command moderates an unmoderated user and unmoderates a
			// moderated one.
			Moderate.ToggleUserSettings(ModerateUserSetting.Moderated, user, context.User.UserID);

			if(SuccessActions != null)
			{
				SuccessActions.Execute(this, null);
			}
		}

		private void LockUnlock_Click(string commandArgument)
		{
			int postId = int.Parse(commandArgument);

			CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

			ForumPost post = Posts.GetPost(postId, context.User.UserID);

			Permissions.AccessCheck(post.Section, Permission.Moderator_Post_Manage, context.User, post);
			if (Permissions.ValidatePermissions(post.Section, Permission.Moderator_Post_Manage, context.User, post)) 
				Moderate.TogglePostSettings(ModeratePostSetting.Locked, post, context.User.UserID);

			if(SuccessActions != null)
			{
				SuccessActions.Execute(this, null);
			}
		}


		private void ApproveView_Click(string commandArgument)
		{
			int postId = int.Parse(commandArgument);

			CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);

			ForumPost post = Posts.GetPost(postId, context.User.UserID);

			Permissions.AccessCheck(post.Section, Permission.Moderator_Post_Manage, context.User, post);
			// The steps match Approve_Click exactly; what follows the approval depends only on the
			// configured SuccessActions.
			if (Permissions.ValidatePermissions(post.Section, Permission.Moderator_Post_Manage, context.User, post)) 
				Moderate.ApprovePost(post, context.User.UserID);

			if(SuccessActions != null)
			{
				SuccessActions.Execute(this, null);
			}
		}

		public void RaisePostBackEvent(string eventArgument)
		{
			// Splits at the first colon only, so "LockUnlock:42" gives ["LockUnlock", "42"]. An
			// argument with no colon yields one element, and reading index 1 then throws.
			string[] postBackArgs = eventArgument.Split(new char[]{':'}, 2);
			// Names not listed here are ignored without any error.
			switch(postBackArgs[0])
			{
				case "Approve":
					Approve_Click(postBackArgs[1]);
					break;
				case "ApproveView":
					ApproveView_Click(postBackArgs[1]);
					break;
				case "LockUnlock":
					LockUnlock_Click(postBackArgs[1]);
					break;
				case "ModerateUnModerateUser":
					ModerateUnModerateUser_Click(postBackArgs[1]);
					break;
			}
		}
		#endregion
	}
}
