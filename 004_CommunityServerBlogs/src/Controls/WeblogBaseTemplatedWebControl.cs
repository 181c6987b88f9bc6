using System;
using System.Web.UI;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// A skinned control of the blogs: gives its inheritors the current blog, user and Weblog
	/// settings (through WeblogControlUtility) and small helpers for their skin parts.
	/// </summary>
	public abstract class WeblogBaseTemplatedWebControl : TemplatedWebControl
	{
		private Weblog _currentWeblog;

		/// <summary>The blog the control shows: from the enclosing data or the request.</summary>
		protected Weblog CurrentWeblog
		{
			get
			{
				if (_currentWeblog == null)
					_currentWeblog = WeblogControlUtility.Instance().GetCurrentWeblog(this) ?? WeblogControlUtility.Instance().GetCurrentWeblog();
				return _currentWeblog;
			}
		}

		protected User CurrentUser
		{
			get { return WeblogControlUtility.Instance().GetCurrentCSContext(Page).User; }
		}

		protected WeblogConfiguration WeblogConfig
		{
			get { return WeblogConfiguration.Instance(); }
		}

		/// <summary>Whether the control shows its title (set in the markup; default on).</summary>
		public bool EnableTitle
		{
			get { object o = ViewState["EnableTitle"]; return o == null || (bool)o; }
			set { ViewState["EnableTitle"] = value; }
		}

		/// <summary>Shows or hides the skin part with the id, when the skin has one.</summary>
		protected void SetVisibilityIfExists(string id, bool visible)
		{
			Control part = FindControl(id);
			if (part != null)
				part.Visible = visible;
		}
	}

	/// <summary>
	/// A blog control that first checks access to the current blog: Authorize(Weblog) (viewing by
	/// default; admin controls add their own checks).
	/// </summary>
	public abstract class WeblogTemplatedWebControl : WeblogBaseTemplatedWebControl
	{
		protected override void Authorize()
		{
			Weblog w = CurrentWeblog;
			if (w != null)
				Authorize(w);
		}

		protected virtual void Authorize(Weblog w)
		{
			Permissions.AccessCheck(w, Permission.View, CurrentUser);
		}
	}

	/// <summary>
	/// A blog control whose skin comes from the current blog's theme
	/// (WeblogConfiguration.ThemeLocation + the blog's theme), not the site's theme.
	/// </summary>
	public abstract class WeblogThemedControl : WeblogBaseTemplatedWebControl
	{
		private ThemeConfig _themeConfig;

		/// <summary>The settings of the blog's theme (its skin.config: date format, css ...).</summary>
		protected ThemeConfig ThemeConfig
		{
			get
			{
				if (_themeConfig == null)
					_themeConfig = ThemeConfig.Create(CurrentWeblog.Theme);
				return _themeConfig;
			}
		}

		protected override string SkinPath
		{
			get
			{
				Weblog blog = CurrentWeblog;
				if (blog == null)
					return base.SkinPath;
				return WeblogConfig.ThemeLocation.TrimEnd('/') + "/" + blog.Theme;
			}
		}
	}
}
