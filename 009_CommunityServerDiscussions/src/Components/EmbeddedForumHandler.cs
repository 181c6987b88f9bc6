/*
 * Serves an embeddable discussion widget. A request with no mode returns a script that builds a
 * widget bound to one forum. Requests with a mode (login, register, addpost, reportpost, data,
 * logout) return JavaScript that calls parentName._callbackResponse(context, success, payload).
 * ASP.NET creates a new handler for each request, and it resolves and caches the forum from
 * SectionID, the host page URL and title, and the host page's thread on first use, so the cached
 * values hold for one request only. Any exception during dispatch becomes an error response: an
 * alert for the widget script, or a failure callback for the modes.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Reflection;
using System.IO;
using System.Text.RegularExpressions;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Controls;

namespace CommunityServer.Discussions.Components {
	public class EmbeddedForumHandler : IHttpHandler {
		private CSContext _csContext;
		private Forum _forum;
		private Thread _thread;
		private string _hostUrl;
		private string _hostTitle;
		/// <summary>
		/// Matches a trailing default.* or index.* file name with no slash after the dot, ignoring
		/// case, so a folder and its default page reduce to the same host URL.
		/// </summary>
		private static Regex DefaultFilePattern = new Regex("(?:default|index)\\.[^\\/]*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		/// <summary>
		/// Accepts only dotted script identifiers such as a.b_c or $x; ParentName applies it
		/// because that name is written into the response without encoding.
		/// </summary>
		private static Regex ScriptIdentifierPattern = new Regex("^[A-Za-z_$][A-Za-z0-9_$]*(?:\\.[A-Za-z_$][A-Za-z0-9_$]*)*$", RegexOptions.Compiled);

		public CSContext CSContext {
			get {
				if (_csContext == null)
					_csContext = CSContext.Current;
				return _csContext;
			}
		}

		public Forum Forum {
			get {
				if (_forum == null) {
					// SectionID must be present and numeric; otherwise int.Parse throws and
					// ProcessRequest turns the message into an error response. The checks below
					// run only on this first load.
					_forum = Forums.GetForum(int.Parse(CSContext.QueryString["SectionID"]), true, true, true);

					if (_forum == null)
						throw new CSException(CSExceptionType.ForumNotFound);

					if (!_forum.EnableEmbedding)
						throw new InvalidOperationException(ResourceManager.GetString("EmbeddedForum_EmbeddingDisabled"));

					if (!_forum.IsActive)
						throw new InvalidOperationException(ResourceManager.GetString("EmbeddedForum_ForumDisabled"));

					// The allowed-host check runs only when a host URL was found; with no hosturl,
					// Referer or rawhosturl it is skipped.
					if (!string.IsNullOrEmpty(HostUrl) && !_forum.IsAllowedEmbeddingUrl(HostUrl))
						throw new InvalidOperationException(ResourceManager.GetString("EmbeddedForum_DomainNotAllowed"));
				}
				return _forum;
			}
		}

		public Thread Thread {
			get {
				if (_thread == null) {
					// The thread is looked up by host URL and title. HostTitle falls back to
					// HostUrl, so an empty host URL is what normally triggers this exception.
					if (string.IsNullOrEmpty(this.HostUrl) || string.IsNullOrEmpty(this.HostTitle))
						throw new CSException(CSExceptionType.EmbeddedForumMissingParameters);

					// Embedded threads are attributed to the forum's configured user, or to the
					// anonymous user when that ID resolves to no user.
					User user = Users.GetUser(this.Forum.EmbeddedThreadUserID, false);
					if (user == null)
						user = Users.GetAnonymousUser();

					// The thread is cached, so SendUser, GetData and AddPost all use the same
					// thread within one request.
					_thread = Threads.GetEmbeddedThread(this.Forum.SectionID, this.HostUrl, this.HostTitle, user.UserID, user.Username);
				}
				return _thread;
			}
		}

		public string HostUrl {
			get {
				if (_hostUrl == null) {
					// An explicit hosturl value wins and is only trimmed; the query, fragment and
					// default-file trimming below applies only to Referer or rawhosturl.
					if (!string.IsNullOrEmpty(CSContext.QueryString["hosturl"]))
						_hostUrl = CSContext.QueryString["hosturl"].Trim();
					else if (!string.IsNullOrEmpty(CSContext.Context.Request.ServerVariables["HTTP_Referer"]) || !string.IsNullOrEmpty(CSContext.QueryString["rawhosturl"])) {
						// The Referer header is preferred; rawhosturl is used only when that
						// header is null.
						string url = ((string)CSContext.Context.Request.ServerVariables["HTTP_Referer"] ?? CSContext.QueryString["rawhosturl"]).Trim();

						// remove query parameters & target
						int i = url.IndexOf("?");
						if (i >= 0)
							url = url.Substring(0, i);
						i = url.IndexOf("#");
						if (i >= 0)
							url = url.Substring(0, i);

						// filename (matches default|index.[something])
						Match m = DefaultFilePattern.Match(url);
						if (m != null && m.Success)
							url = url.Substring(0, m.Index);

						_hostUrl = url;
					}
					else
						_hostUrl = string.Empty;
				}
				return _hostUrl;
			}
		}

		public string HostTitle {
			get {
				if (_hostTitle == null)
					_hostTitle = CSContext.Context.Request["hosttitle"] ?? this.HostUrl;
				return _hostTitle;
			}
		}

		public string ParentName {
			get {
				string parentName = CSContext.QueryString["parentname"] ?? "";
				// Anything that is not a dotted identifier, including a missing value, yields an
				// empty name.
				return ScriptIdentifierPattern.IsMatch(parentName) ? parentName : "";
			}
		}

		public string Context {
			// Echoed back, encoded, as the first argument of every callback.
			get { return CSContext.QueryString["context"] ?? ""; }
		}

		public string Mode {
			get { return CSContext.QueryString["mode"] ?? ""; }
		}

		public bool IsReusable {
			// Returning false stops ASP.NET from reusing an instance, so the cached fields always
			// belong to a single request.
			get { return false; }
		}

		public void ProcessRequest(HttpContext context) {
			try {
				// Mode names are case-sensitive. An unknown mode gets a bare 404, and the empty
				// mode loads the widget script.
				switch (this.Mode) {
					case "login": this.Login(); break;
					case "register": this.Register(); break;
					case "addpost": this.AddPost(); break;
					case "reportpost": this.ReportPost(); break;
					case "data": this.GetData(); break;
					case "logout": this.LogOut(); break;
					case "": this.LoadUI(); break;
					default: this.SendInvalidResponse(); break;
				}
			} catch (Exception ex) {
				// Errors thrown lazily by Forum, Thread or int.Parse arrive here; SendError clears
				// any output written before the throw.
				this.SendError(ex.Message);
			}
		}

		private void SendInvalidResponse() {
			// No body is written; caching is turned off so the 404 is not stored.
			CSContext.Context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
			CSContext.Context.Response.Cache.SetNoStore();
			CSContext.Context.Response.Cache.SetExpires(DateTime.MinValue);

			CSContext.Context.Response.StatusCode = 404;
		}

		private void SendError(string error) {
			// Clearing first discards partial output, such as a half-written script from LoadUI.
			CSContext.Context.Response.Clear();
			CSContext.Context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
			CSContext.Context.Response.Cache.SetNoStore();
			CSContext.Context.Response.Cache.SetExpires(DateTime.MinValue);

			// Mode requests expect a callback. The widget loader runs as a plain script, so it
			// gets an alert instead.
			if (!string.IsNullOrEmpty(this.Mode))
				this.SendFailureResponse(error);
			else {
				this.CSContext.Context.Response.ContentType = "text/javascript";
				this.CSContext.Context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
				this.CSContext.Context.Response.Cache.SetNoStore();
				this.CSContext.Context.Response.Cache.SetExpires(DateTime.MinValue);
				this.CSContext.Context.Response.Write("alert('" + JavaScript.Encode(error) + "');");
			}
		}

		private void SendUser(User user) {
			StringBuilder json = new StringBuilder();
			// Builds a script object literal with unquoted keys rather than strict JSON; it is
			// written as-is into the callback call.
			json.Append("{isLoggedIn:");
			json.Append(user.IsAnonymous ? "false" : "true");
			json.Append(",userName:'");
			json.Append(JavaScript.Encode(user.DisplayName));
			json.Append("',canPost:");
			// Posting needs the submit permission on this forum for the host thread and an
			// unlocked thread. Reading Thread here means a missing host URL makes the whole
			// response fail.
			json.Append(Permissions.ValidatePermissions(this.Forum, Permission.Forum_Post_Submit, user, this.Thread) && !this.Thread.IsLocked ? "true" : "false");
			json.Append(", userAvatarUrl:'");
			json.Append(JavaScript.Encode(GetAvatarUrl(user)));
			json.Append("'}");
			this.SendSuccessResponse(json.ToString());
		}

		private void SendSuccessResponse(string json) {
			this.CSContext.Context.Response.ContentType = "text/javascript";
			this.CSContext.Context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
			this.CSContext.Context.Response.Cache.SetNoStore();
			this.CSContext.Context.Response.Cache.SetExpires(DateTime.MinValue);

			// Writes parent._callbackResponse('context',true,{...}); the payload goes out raw, so
			// its strings must already be encoded.
			this.CSContext.Context.Response.Write(this.ParentName);
			this.CSContext.Context.Response.Write("._callbackResponse('");
			this.CSContext.Context.Response.Write(JavaScript.Encode(this.Context));
			this.CSContext.Context.Response.Write("',true,");
			this.CSContext.Context.Response.Write(json);
			this.CSContext.Context.Response.Write(");");
		}

		private void SendFailureResponse(string error) {
			this.CSContext.Context.Response.ContentType = "text/javascript";
			this.CSContext.Context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
			this.CSContext.Context.Response.Cache.SetNoStore();
			this.CSContext.Context.Response.Cache.SetExpires(DateTime.MinValue);

			this.CSContext.Context.Response.Write(this.ParentName);
			this.CSContext.Context.Response.Write("._callbackResponse('");
			this.CSContext.Context.Response.Write(JavaScript.Encode(this.Context));
			// Same shape as the success call, but passes false and the encoded message as a quoted
			// string.
			this.CSContext.Context.Response.Write("',false,'");
			this.CSContext.Context.Response.Write(JavaScript.Encode(error));
			this.CSContext.Context.Response.Write("');");
		}

		private void LoadUI() {
			this.CSContext.Context.Response.ContentType = "text/javascript";
			this.CSContext.Context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
			this.CSContext.Context.Response.Cache.SetNoStore();
			this.CSContext.Context.Response.Cache.SetExpires(DateTime.MinValue);

			// For section 12 at millisecond 345 the name is ef_12_345. The millisecond part only
			// varies the name and can repeat across requests.
			string widgetName = "ef_" + this.Forum.SectionID + "_" + DateTime.Now.Millisecond;

			// The widget script is an embedded resource of this assembly. Its name must match the
			// resource path exactly, or s is null and the StreamReader constructor throws.
			using (Stream s = this.GetType().Assembly.GetManifestResourceStream("CommunityServer.Discussions.Components.Components.EmbeddedForum.js"))
			using (StreamReader sr = new StreamReader(s))
				this.CSContext.Context.Response.Write(sr.ReadToEnd());
			// The callback URL is the current raw URL with parentname, context and mode
			// placeholders applied, plus hosturl when one is known, so later mode requests resolve
			// the same host thread.
			string url = Globals.FullPath(this.CSContext.RawUrl);
			url = CSControlUtility.Instance().ApplyUrlModification(url, "parentname={parentname}&context={context}&mode={mode}", null);
			if (!string.IsNullOrEmpty(this.HostUrl))
				url = CSControlUtility.Instance().ApplyUrlModification(url, "&hosturl=" + Globals.UrlEncode(this.HostUrl), null);
			// Declares a global variable and constructs the widget with its own name, the callback
			// URL, the plain current URL, and then the resource strings. The strings are passed in
			// a fixed order that must match the script constructor's parameters.
			this.CSContext.Context.Response.Write("\n\nvar ");
			this.CSContext.Context.Response.Write(widgetName);
			this.CSContext.Context.Response.Write(" = new CommunityServer_EmbeddedForum('");
			this.CSContext.Context.Response.Write(widgetName);
			this.CSContext.Context.Response.Write("','");
			this.CSContext.Context.Response.Write(JavaScript.Encode(url));
			this.CSContext.Context.Response.Write("','");
			this.CSContext.Context.Response.Write(JavaScript.Encode(Globals.FullPath(this.CSContext.RawUrl)));
			this.CSContext.Context.Response.Write("',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_Format_Header_LoggedIn")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_Format_Header_LoggedOut")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_Format_Post")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_Format_Post_Alternate")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_Format_Footer_LoggedIn")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_Format_Footer_LoggedOut")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_Format_RegisterForm")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_Format_LoginForm")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_Format_PostForm")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_Format_ReplyForm")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_Format_ReportAbuseForm")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_LoginRequiredToPost")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_PostTooLong")) + "',");
			this.CSContext.Context.Response.Write("'" + JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_CSS")) + "'");
			this.CSContext.Context.Response.Write(");");
		}

		private void GetData() {
			StringBuilder json = new StringBuilder();
			// Carries the same user fields as SendUser, but for the current viewer, plus the
			// thread's posts.
			json.Append("{ isLoggedIn:");
			json.Append(this.CSContext.User.IsAnonymous ? "false" : "true");
			json.Append(", canPost:");
			json.Append(Permissions.ValidatePermissions(this.Forum, Permission.Forum_Post_Submit, this.CSContext.User, this.Thread) && !this.Thread.IsLocked ? "true" : "false");
			json.Append(", userName:'");
			json.Append(JavaScript.Encode(this.CSContext.User.DisplayName));
			json.Append("', userAvatarUrl:'");
			json.Append(JavaScript.Encode(GetAvatarUrl(this.CSContext.User)));
			json.Append("', posts: [");
			bool firstPost = true;
			// Fetches at most 999 posts under the thread's root post, oldest first; any beyond
			// that are not returned.
			foreach (ForumPost post in Posts.GetPosts(this.Thread.PostID, 0, 999, ForumPostSortBy.PostDate, SortOrder.Ascending).Posts) {
				// Only posts whose PostLevel is above 1 are listed.
				if (post.PostLevel > 1) {
					// The flag puts a comma before every listed post except the first, so a thread
					// with no listed posts yields posts: [].
					if (firstPost)
						firstPost = false;
					else
						json.Append(",");
					json.Append("{ id:");
					json.Append(post.PostID);
					json.Append(", body: '");
					// Bodies are rendered for the embedded target and encoded as single-quoted
					// script strings.
					json.Append(JavaScript.Encode(post.RenderedBody(PostTarget.EmbeddedForum)));
					json.Append("', userName: '");
					json.Append(JavaScript.Encode(post.User.DisplayName));
					json.Append("', userUrl: '");
					json.Append(JavaScript.Encode(Globals.FullPath(SiteUrls.Instance().UserProfile(post.User.Username))));
					json.Append("', userAvatarUrl:'");
					json.Append(JavaScript.Encode(GetAvatarUrl(post.User)));
					json.Append("', postDate: '");
					json.Append(JavaScript.Encode(Formatter.FormatDate(post.PostDate, true)));
					json.Append("'}");
				}
			}
			json.Append("] }");
			this.SendSuccessResponse(json.ToString());
		}

		private void Login() {
			string userName = CSContext.Context.Request["userName"] ?? "";
			string password = CSContext.Context.Request["password"] ?? "";

			User user = new User();
			user.Username = userName;
			user.Password = password;
			LoginUserStatus status = Users.ValidUser(user);
			// A banned user counts as a successful login only when the site setting allows banned
			// users to log in.
			if (status == LoginUserStatus.Success || (CSContext.SiteSettings.EnableBannedUsersToLogin && status == LoginUserStatus.BannedUser)) {
				user = Users.GetUser(user.Username, true);

				// When site logins are switched off, only administrators get through.
				if (!CSContext.SiteSettings.AllowLogin && !user.IsAdministrator) {
					this.SendError(CommunityServer.Components.ResourceManager.GetMessage(CSExceptionType.UsersLockedToLogin).Body);
					return;
				}

				// The forms auth cookie is written through the current user's cookie helper, and
				// the client is then sent the new user state.
				UserCookie userCookie = CSContext.User.GetUserCookie();
				userCookie.WriteCookie(FormsAuthentication.GetAuthCookie(user.Username, false), 30, false);

				this.SendUser(user);
			} else if (status == LoginUserStatus.UserNotFound)
				this.SendError(CommunityServer.Components.ResourceManager.GetMessage(CSExceptionType.UserBadPasswordStored).Body);
			else if (status == LoginUserStatus.UserPendingPasswordWasUsed)
				this.SendError(CommunityServer.Components.ResourceManager.GetMessage(CSExceptionType.UserPendingPasswordUsed).Body);
			else if (status == LoginUserStatus.AccountLockedOut)
				this.SendError(CommunityServer.Components.ResourceManager.GetMessage(CSExceptionType.UserLockedOut).Body);
			else if (!CSContext.SiteSettings.EnableBannedUsersToLogin && status == LoginUserStatus.BannedUser)
				this.SendError(CommunityServer.Components.ResourceManager.GetMessage(CSExceptionType.UserBanned).Body);
			else
				this.SendError(CommunityServer.Components.ResourceManager.GetMessage(CSExceptionType.Unknown).Body);
		}

		private void LogOut() {
			// Only authenticated requests clear cookies, the OpenId cookie and roles; in every
			// case the reply is the anonymous user state.
			if (this.CSContext.Context.Request.IsAuthenticated) {
				FormsAuthentication.SignOut();

				HttpCookie cookie = FormsAuthentication.GetAuthCookie(CSContext.User.Username, true);
				UserCookie userCookie = CSContext.User.GetUserCookie();
				userCookie.DeleteCookie(cookie);

				new OpenIdHelper().RemoveOpenIdCookie();
				CommunityServer.Components.Roles.SignOut();
			}

			this.SendUser(Users.GetAnonymousUser());
		}

		private void Register() {
			// Embedded sign-up works only with automatic activation and logins allowed; any other
			// configuration reports an unknown failure.
			if (CSContext.SiteSettings.AccountActivation != AccountActivation.Automatic || !CSContext.SiteSettings.AllowLogin) {
				this.SendError(ResourceManager.GetString("CreateNewAccount_CreateUserStatus_UnknownFailure"));
				return;
			}

			string userName = CSContext.Context.Request["userName"] ?? "";
			string password = CSContext.Context.Request["password"] ?? "";
			string email = CSContext.Context.Request["email"] ?? "";

			User user = new User();
			user.Username = userName;
			user.Password = password;
			user.Email = email;
			// New accounts are created as approved, non-anonymous users.
			user.IsAnonymous = false;
			user.AccountStatus = UserAccountStatus.Approved;

			CreateUserStatus createStatus = this.CreateNewUser(user);
			switch (createStatus) {
				case CreateUserStatus.Success: {
						user = Users.GetUser(user.Username, true);
						// A persistent forms cookie signs the new user in at once.
						FormsAuthentication.SetAuthCookie(user.Username, true);
						this.SendUser(user);
						break;
					}
				case CreateUserStatus.DisallowedUserName: {
						this.SendError(ResourceManager.GetString("CreateNewAccount_CreateUserStatus_DisallowedUsername"));
						break;
					}
				case CreateUserStatus.DuplicateUserName: {
						this.SendError(ResourceManager.GetString("CreateNewAccount_CreateUserStatus_DuplicateUsername"));
						break;
					}
				case CreateUserStatus.DuplicateEmailAddress: {
						this.SendError(ResourceManager.GetString("CreateNewAccount_CreateUserStatus_DuplicateEmailAddress"));
						break;
					}
				case CreateUserStatus.InvalidEmail: {
						this.SendError(ResourceManager.GetString("CreateNewAccount_CreateUserStatus_InvalidEmail"));
						break;
					}
				case CreateUserStatus.InvalidPassword: {
						this.SendError(ResourceManager.GetString("CreateNewAccount_CreateUserStatus_InvalidPassword"));
						break;
					}
				case CreateUserStatus.InvalidQA: {
						this.SendError(ResourceManager.GetString("CreateNewAccount_CreateUserStatus_QA"));
						break;
					}
				case CreateUserStatus.InvalidUserName: {
						this.SendError(ResourceManager.GetString("CreateNewAccount_CreateUserStatus_InvalidUserName"));
						break;
					}
				case CreateUserStatus.SpammerSuspected: {
						this.SendError(ResourceManager.GetString("CreateNewAccount_CreateUserStatus_SpamUser"));
						break;
					}
				default: {
						this.SendError(ResourceManager.GetString("CreateNewAccount_CreateUserStatus_UnknownFailure"));
						break;
					}
			}
		}

		private CreateUserStatus CreateNewUser(User user) {
			// The response is marked as script here, before the status is known. The username
			// Anonymous is refused as a duplicate.
			CSContext.Context.Response.ContentType = "text/javascript";
			if (user == null || user.Username == "Anonymous") {
				return CreateUserStatus.DuplicateUserName;
			}

			try {
				// Errors raised during creation are turned into statuses instead of propagating to
				// ProcessRequest.
				return Users.Create(user, true, false);
			} catch (CSException cse) {
				return cse.CreateUserStatus;
			} catch (Exception ex) {
				return MemberRoleProfileProvider.Instance().Members.GetCreateUserStatus(ex);
			}
		}

		private void AddPost() {
			// Applies the same rule as canPost in SendUser and GetData, checked again on the
			// server before anything is stored.
			if (!Permissions.ValidatePermissions(this.Forum, Permission.Forum_Post_Submit, this.CSContext.User, this.Thread) || this.Thread.IsLocked) {
				this.SendError(ResourceManager.GetString("EmbeddedForum_NoPermissionOrLocked"));
				return;
			}

			string body = CSContext.Context.Request["body"] ?? "";
			// Without replyToPostID, the reply goes under the thread's root post; a non-numeric
			// value throws and becomes an error response.
			string replyToPostID = CSContext.Context.Request["replyToPostID"];
			if (replyToPostID == null)
				replyToPostID = this.Thread.PostID.ToString();
			int postId = int.Parse(replyToPostID);

			// A body made only of whitespace is refused, but only after the ID has been parsed.
			if (body.Trim().Length == 0) {
				this.SendError(ResourceManager.GetString("EmbeddedForum_EmptyPostBody"));
				return;
			}

			ForumPost replyTo = Posts.GetPost(postId, CSContext.User.UserID, false);
			// The reply is built as a Thread object carrying its target's PostID as ParentID and
			// its ThreadID, in this forum's section.
			Thread post = new Thread();
			post.SectionID = this.Forum.SectionID;
			post.ParentID = replyTo.PostID;
			post.ThreadID = replyTo.ThreadID;
			// The target's cached post data is expired before the reply is added.
			Posts.ExpirePostCache(replyTo);
			post.PostDate = DateTime.Now;
			post.Username = CSContext.User.Username;
			post.UserID = CSContext.User.UserID;
			post.IsIgnoredPost = CSContext.User.IsIgnored;

			post.PostMedia = PostMediaType.None;
			// The raw input passes through SafeFeedback and is stored as HTML.
			post.Body = Formatter.SafeFeedback(body, true);
			post.PostType = PostContentType.HTML;
			post.Subject = replyTo.Subject;
			// Users with the trusted-post permission have AutoApprove set on their replies.
			if (Permissions.ValidatePermissions(this.Forum, Permission.Forum_Post_Trusted, this.CSContext.User))
				post.AutoApprove = true;

			ForumPost addedPost = Posts.AddPost(post);

			StringBuilder json = new StringBuilder();
			// isApproved tells whether the post went live; the moderation message is sent either
			// way.
			json.Append("{ isApproved: ");
			json.Append(addedPost.IsApproved ? "true" : "false");
			json.Append(", message: '");
			json.Append(JavaScript.Encode(ResourceManager.GetString("EmbeddedFourm_PostModerated")));
			json.Append("', post: { id:");
			json.Append(addedPost.PostID);
			json.Append(", body: '");
			json.Append(JavaScript.Encode(addedPost.RenderedBody(PostTarget.EmbeddedForum)));
			json.Append("', userName: '");
			json.Append(JavaScript.Encode(this.CSContext.User.DisplayName));
			json.Append("', userUrl: '");
			json.Append(JavaScript.Encode(Globals.FullPath(SiteUrls.Instance().UserProfile(this.CSContext.User.Username))));
			json.Append("', userAvatarUrl: '");
			json.Append(JavaScript.Encode(GetAvatarUrl(this.CSContext.User)));
			json.Append("', postDate: '");
			json.Append(JavaScript.Encode(CommunityServer.Components.Formatter.FormatDate(addedPost.PostDate, true)));
			json.Append("'} }");
			this.SendSuccessResponse(json.ToString());
		}

		private void ReportPost() {
			string body = CSContext.Context.Request["body"] ?? "";
			// reportedPostID is required; a missing or non-numeric value throws and becomes an
			// error response.
			int postId = int.Parse(CSContext.Context.Request["reportedPostID"]);
			ForumPost reportedPost = Posts.GetPost(postId, this.CSContext.User.UserID, false);

			Thread post = new Thread();
			// The report becomes a new auto-approved post in the site's reported-posts forum, not
			// a reply in this forum.
			post.SectionID = Forums.GetReportedForum().SectionID;
			post.PostDate = DateTime.Now;
			post.Username = this.CSContext.User.Username;
			post.UserID = this.CSContext.User.UserID;
			post.IsIgnoredPost = this.CSContext.User.IsIgnored;

			post.PostMedia = PostMediaType.None;
			post.Body = Formatter.SafeFeedback(body, true);
			// The body is assembled as the reporter's text, the section name, the original post
			// date with the site's GMT offset, a permalink to the reported post, a link to its
			// author, a rule, and then the reported post's body.
			post.Body += "<br /><br />";

			post.Body += "<br />" + String.Format(ResourceManager.GetString("Moderate_PostsToModerateDescription"), reportedPost.Section.Name);

			post.Body = post.Body + "<br />" + ResourceManager.GetString("PostFlatView_PostDate") + reportedPost.PostDate.ToString(ResourceManager.GetString("Utility_CurrentTime_dateFormat")) + " " + String.Format(ResourceManager.GetString("Utility_CurrentTime_formatGMT"), CSContext.SiteSettings.TimezoneOffset.ToString());
			post.Body = post.Body + "<br />" + ResourceManager.GetString("PostFlatView_PostSubject") + " <b>[url=\"" + ForumUrls.Instance().PostPermaLink(reportedPost.ThreadID, reportedPost.PostID) + "\"]" + reportedPost.Subject + "[/url]</b>";
			post.Body = post.Body + "<br />" + ResourceManager.GetString("PostFlatView_ReportingAuthor") + "[url=\"" + Globals.GetSiteUrls().UserProfile(reportedPost.User.DisplayName) + "\"]" + reportedPost.User.DisplayName + "[/url]";

			post.Body = post.Body + "<hr>" + reportedPost.Body;
			post.PostType = PostContentType.HTML;
			post.Subject = reportedPost.Subject;
			post.AutoApprove = true;

			Posts.AddPost(post);

			StringBuilder json = new StringBuilder();
			json.Append("{ message: '");
			json.Append(JavaScript.Encode(ResourceManager.GetString("EmbeddedForum_AbuseReported")));
			json.Append("'}");
			this.SendSuccessResponse(json.ToString());
		}

		private string GetAvatarUrl(User user) {
			// All five checks must pass: site avatars on, the current viewer's avatar display on,
			// and the given user having an avatar that is enabled and approved. Otherwise the site
			// default avatar is used.
			if (CSContext.SiteSettings.EnableAvatars && CSContext.User.EnableUserAvatars && user.HasAvatar && user.EnableAvatar && user.IsAvatarApproved)
				return Globals.FullPath(CSContext.Context.Response.ApplyAppPathModifier(user.AvatarUrl));

			// Both results pass through ApplyAppPathModifier and then Globals.FullPath before
			// being sent to the script.
			return Globals.FullPath(CSContext.Context.Response.ApplyAppPathModifier(CSContext.SiteSettings.DefaultUserAvatarUrl));
		}
	}
} // CommunityServer.Discussions.Components
