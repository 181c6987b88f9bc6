using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.WVH;

namespace Minonex.CP.Lib.Pages
{
	/// <summary>
	/// Base of the panel's pages: the page builds its form, an error line and a content area, and the
	/// page class fills the content in RenderForm (SetHtml); HelpId names the help topic of the page.
	/// </summary>
	public class NavBaseForm : Page
	{
		private HtmlForm form;
		private Label errorLabel;
		private PlaceHolder content;
		private PlaceHolder toolbarArea;
		private Label pageName;

		public string HelpId;

		private LoginInfo login;

		/// <summary>The session's login (set by the application before the page runs; else asked of the engine connection).</summary>
		public LoginInfo Login
		{
			get
			{
				if (login == null)
					login = Minonex.CP.ConnectionManager.CurrentProvEngine().Login;
				return login;
			}
			set { login = value; }
		}

		/// <summary>
		/// Sends a login without the rights the page class asks for (SecRoleAccess) back to its home
		/// page with the page's message kept for it.
		/// </summary>
		public virtual void CheckAccess()
		{
			object[] attributes = GetType().GetCustomAttributes(typeof(Minonex.CP.Lib.SecRoleAccessAttribute), true);
			foreach (Minonex.CP.Lib.SecRoleAccessAttribute access in attributes)
			{
				if (Login == null || !Login.HasRole(access.Roles))
				{
					Session[SessionErrorKey] = _("MSGID_ACCESS_DENIED");
					Response.Redirect(Globals.ApplicationPath + "/default.aspx", true);
				}
			}
		}

		/// <summary>The login holds one of the rights (a page shows its parts for those rights only).</summary>
		public bool RequireRole(SecondaryLoginRole roles)
		{
			return Login != null && Login.HasRole(roles);
		}

		/// <summary>Site administration rights (the user and plan pages of a site).</summary>
		protected const SecondaryLoginRole WebAdminRole = SecondaryLoginRole.Admin;

		/// <summary>The frame the page is drawn in (built with the page's controls).</summary>
		protected TwoColumnPageFrame Frame;

		/// <summary>Where the page's links open (a frame's pages open them in the whole window).</summary>
		protected virtual string DefaultTarget
		{
			get { return null; }
		}

		/// <summary>Lets the page hide or fill areas of its frame once its content is built.</summary>
		protected virtual void PrepareFrame(IBasePageFrame frame, Html html) { }

		/// <summary>Fills the banner area (the login level's banner).</summary>
		protected virtual void PrepareBannerCanvas(Panel parent) { }

		/// <summary>Fills the top navigation area.</summary>
		protected virtual void PrepareTopNavigation(Panel parent) { }

		/// <summary>Puts the page's content into the content area.</summary>
		protected virtual void PrepareSecondLevelNav(Control parent, Html content)
		{
			parent.Controls.Add(content);
		}

		/// <summary>Shows who is logged in, at which level.</summary>
		protected void PrepareLoginInfo(Control parent)
		{
			if (Login == null)
				return;
			parent.Controls.Add(new LiteralControl(HtmlUtil.Encode(Login.user)));
		}

		/// <summary>The task boxes of the left column: the page's help topic when it names one.</summary>
		protected void PrepareTaskboxes(Control parent)
		{
			if (HelpId != null)
				parent.Controls.Add(new ContextHelp(HelpId).CreateControl());
		}

		/// <summary>The page's commands (buttons of its forms and lists) come here; a page without commands ignores them.</summary>
		public virtual void Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e) { }

		/// <summary>The login levels a page's file lists are kept for (one folder each).</summary>
		public virtual string[] GetUserList()
		{
			return new string[0];
		}

		/// <summary>An object the page keeps between its requests (AddToCache); null once it has expired.</summary>
		public object GetFromCache(string key)
		{
			string cachedKey = ViewState["cache:" + key] as string;
			return cachedKey == null ? null : Cache.Get(cachedKey);
		}

		/// <summary>Keeps an object for the page's next requests: in the application cache for 30 minutes, its key in the page.</summary>
		public void AddToCache(string key, object obj)
		{
			string cachedKey = ViewState["cache:" + key] as string;
			if (cachedKey == null)
			{
				cachedKey = Guid.NewGuid().ToString();
				ViewState["cache:" + key] = cachedKey;
			}
			Cache.Insert(cachedKey, obj, null, DateTime.Now.AddMinutes(30), TimeSpan.Zero);
		}

		/// <summary>The address the page's history trail names for the page (a page whose address carries its state sets it).</summary>
		public string HistoryTrailUrl;

		/// <summary>The page's form posts files (enctype multipart/form-data).</summary>
		public bool IsMultipart;

		/// <summary>Session key of a message kept for the next page shown (SetSessionErrorMessage).</summary>
		private const string SessionErrorKey = "errorMessage";

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		/// <summary>Builds the page's content (SetHtml); a page without own content shows none.</summary>
		public virtual void RenderForm() { }

		/// <summary>
		/// Pages that take arguments in their address read them here (into LoginLevelData or fields),
		/// before the page is built; the base page takes none.
		/// </summary>
		protected virtual void ReadQueryString()
		{
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			SetSkinIcons();
			ReadQueryString();
		}

		/// <summary>
		/// The icons of the login's skin (LoginLevelData "IconPath", which the lists read): set once per login
		/// (an automatic login sets its own) from the level's "Settings" (CurrentSkin, else DefaultSkin), and
		/// anew while a skin is previewed in the session. Skins 0 and 1 are the system's default skin.
		/// </summary>
		private void SetSkinIcons()
		{
			System.Web.SessionState.HttpSessionState session = Context == null ? null : Context.Session;
			if (session == null)
				return;
			object skin = session[Constants.SKIN_CONFIG_PREVIEW];
			if (skin == null && Globals.LoginLevelData["IconPath"] != null || Minonex.CP.ConnectionManager.IsStackEmpty || Login == null)
				return;
			if (skin == null)
			{
				try
				{
					System.Collections.IDictionary settings = Minonex.CP.ConnectionManager.CurrentProvEngine().GetOUConfig("Settings", "None");
					skin = settings == null ? null : settings[Constants.SKIN_CONFIG_CURRENT] != null ? settings[Constants.SKIN_CONFIG_CURRENT] : settings[Constants.SKIN_CONFIG_DEFAULT];
				}
				catch (Exception)
				{
					skin = null;
				}
			}
			string name = skin == null || skin.ToString() == "0" || skin.ToString() == "1" ? Constants.SYSTEMS_DEFAULT_SKIN : skin.ToString();
			Globals.LoginLevelData["IconPath"] = Globals.CssPath + "/styles/" + name + "/images/icons/";
		}

		protected override void CreateChildControls()
		{
			form = new HtmlForm();
			form.ID = "mainform";
			errorLabel = new Label();
			errorLabel.CssClass = "error";
			errorLabel.Visible = false;
			content = new PlaceHolder();
			toolbarArea = new PlaceHolder();
			pageName = new Label();
			pageName.CssClass = "pageName";
			Frame = new TwoColumnPageFrame();
			PrepareBannerCanvas(Frame.Banner);
			PrepareTopNavigation(Frame.TopNavigation);
			Frame.Content.Controls.Add(pageName);
			Frame.Content.Controls.Add(toolbarArea);
			Frame.Content.Controls.Add(errorLabel);
			form.Controls.Add(Frame);
			Controls.Add(form);
			// A message a previous page kept for this one (SetSessionErrorMessage, failed list sources).
			System.Web.SessionState.HttpSessionState session = Context == null ? null : Context.Session;
			if (session != null && session[SessionErrorKey] != null)
			{
				SetErrorMessage((string)session[SessionErrorKey]);
				session.Remove(SessionErrorKey);
			}
			RenderForm();
			Html page = new Html();
			page.Add(content);
			PrepareSecondLevelNav(Frame.Content, page);
			PrepareFrame(Frame, page);
			if (DefaultTarget != null)
				Header_Base(DefaultTarget);
		}

		/// <summary>Makes the page's links open in the target (a base element in the page).</summary>
		private void Header_Base(string target)
		{
			Controls.AddAt(0, new LiteralControl("<base target=\"" + HtmlUtil.Encode(target) + "\" />"));
		}

		protected override void OnLoad(EventArgs e)
		{
			EnsureChildControls();
			base.OnLoad(e);
		}

		protected override void OnPreRender(EventArgs e)
		{
			EnsureChildControls();
			pageName.Text = HtmlUtil.Encode(Globals.PageNameValue);
			if (IsMultipart)
				form.Enctype = "multipart/form-data";
			base.OnPreRender(e);
		}

		/// <summary>Shows the toolbar of the object the page is about above the content.</summary>
		public void SetDiveInToolbar(WebControl toolbar)
		{
			EnsureChildControls();
			toolbarArea.Controls.Clear();
			toolbarArea.Controls.Add(toolbar);
		}

		/// <summary>The toolbar shown above the content (SetDiveInToolbar); setting null takes it away.</summary>
		public WebControl TopToolBar
		{
			get
			{
				EnsureChildControls();
				return toolbarArea.Controls.Count > 0 ? toolbarArea.Controls[0] as WebControl : null;
			}
			set
			{
				if (value != null)
					SetDiveInToolbar(value);
				else
				{
					EnsureChildControls();
					toolbarArea.Controls.Clear();
				}
			}
		}

		/// <summary>Whether the page shows its toolbar area.</summary>
		public bool HasTopToolBar
		{
			get
			{
				EnsureChildControls();
				return toolbarArea.Visible;
			}
			set
			{
				EnsureChildControls();
				toolbarArea.Visible = value;
			}
		}

		/// <summary>Shows the given content as the page's content.</summary>
		public void SetHtml(Html html)
		{
			content.Controls.Clear();
			content.Controls.Add(html);
		}

		/// <summary>The provisioning engine of the session.</summary>
		protected Minonex.WVH.IProvEngineConn ProvEngine
		{
			get { return Minonex.CP.ConnectionManager.CurrentProvEngine(); }
		}

		/// <summary>Shows the page's message and what went wrong.</summary>
		public void SetErrorMessage(string message, Exception exception)
		{
			SetErrorMessage(new ErrorHandler(Severity.Error, message, exception).getMessage());
		}

		/// <summary>Keeps the message (and what went wrong) for the next page shown, e.g. after a redirect.</summary>
		public void SetSessionErrorMessage(string message, Exception exception)
		{
			Session[SessionErrorKey] = new ErrorHandler(Severity.Error, message, exception).getMessage();
		}

		/// <summary>Shows what went wrong.</summary>
		public void SetErrorMessage(Exception exception)
		{
			SetErrorMessage(new ErrorHandler(Severity.Error, "", exception).getMessage().Trim());
		}

		/// <summary>Shows a message on the error line of the page.</summary>
		public void SetErrorMessage(string message)
		{
			EnsureChildControls();
			errorLabel.Text = message;
			errorLabel.Visible = true;
		}
	}
}
