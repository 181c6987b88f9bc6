/*
 * Control that renders a user's avatar, or a site default anonymous image, at Width by Height.
 * DataSource is the user set by the page or, on first read, either the accessing user when
 * UseAccessingUser is set or the user from the control's context. BindDefaultContent chooses
 * between the user's own avatar URL, a resized URL for a centralized-file avatar, and the
 * anonymous image, and clears AutomatedVisible when avatars are off or there is nothing to show.
 * Height, Width and AnonymousAvatarUrl fall back to site settings when not set in view state.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class UserAvatar : WrappedContentBase
	{
		#region Private Properties

		private User _user;

		#endregion

		#region Overrides Protected

		protected override void BindDefaultContent(System.Web.UI.Control control, System.Web.UI.IDataItemContainer dataItemContainer)
		{
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			// This local hides the field of the same name; the field is filled only through the
			// DataSource accessors.
			User _user = DataSource as User;

			// The viewer's setting decides here: EnableUserAvatars is read from csContext.User,
			// the accessing user, not from the user being shown.
			if ( !csContext.SiteSettings.EnableAvatars || _user == null || !csContext.User.EnableUserAvatars)
			{
				AutomatedVisible = false;
				return;
			}

			// showdefaultimage stays true unless the user has an avatar that is enabled and
			// approved. showraw stays true unless a centralized file was found and a resized image
			// URL built; only when it is true does Globals.ResizeImageHtml set the size on the
			// image.
			bool showdefaultimage = true;
			bool showraw = true;
			string imageurl = string.Empty;

			if (_user.HasAvatar && _user.EnableAvatar && _user.IsAvatarApproved)
			{
				imageurl = Page.Response.ApplyAppPathModifier(Globals.HtmlDecode(_user.AvatarUrl));

				// A centralized-file URL whose file can't be found leaves showdefaultimage true,
				// so the anonymous image is used, or nothing is shown if that is turned off.
				if (CentralizedFileStorageProvider.IsCentralizedFileUrl(imageurl))
				{
					ICentralizedFile file = CentralizedFileStorageProvider.GetCentralizedFileByUrl(imageurl);
					if (file != null)
					{
						imageurl = SiteUrls.Instance().ResizedImage(file, Width, Height);
						showdefaultimage = false;
						showraw = false;
					}
				}
				else
				{
					showdefaultimage = false;
				}
			}

			// Example: with ShowAnonymousAvatar false and no approved avatar, no image is added
			// and AutomatedVisible is cleared.
			if (ShowAnonymousAvatar || !showdefaultimage)
			{

				Image avatar = new Image();
				if (showdefaultimage)
				{
					avatar.ImageUrl = Page.Response.ApplyAppPathModifier(AnonymousAvatarUrl);
				}
				else
				{
					avatar.ImageUrl = imageurl;
				}
				if (showraw)
				{
					Globals.ResizeImageHtml(avatar, Height, Width);
				}
				avatar.BorderWidth = BorderWidth;
				control.Controls.Add(avatar);
			}
			else
			{
				AutomatedVisible = false;
			}
		}

		#endregion

		#region Overrides Public

		/// <summary>
		/// Gets or sets the object that serves as the default data source for data. The default is null.
		/// </summary>
		public override object DataSource
		{
			get
			{
				//don't do this every time as it's very expensive
				if (_user == null)
				{
					if (UseAccessingUser)
					{
						_user = CSControlUtility.Instance().GetCurrentCSContext(Page).User;
					}
					else
					{
						_user = CSControlUtility.Instance().GetCurrentUser(this);
					}
				}
				return _user;
			}
			set
			{
				if (value is User)
				{
					_user = value as User;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid User object");
				}
			}
		}

		#endregion

		#region Additional Properties

		public bool UseAccessingUser
		{
			get
			{
				return (ViewState["UseAccessingUser"] == null) ? false : (bool)ViewState["UseAccessingUser"];
			}
			set
			{
				ViewState["UseAccessingUser"] = value;
			}
		}
		
		[DefaultValue(true)]
		public virtual bool ShowAnonymousAvatar
		{
			get
			{
				return (ViewState["ShowAnonymousAvatar"] == null) ? true : (bool)ViewState["ShowAnonymousAvatar"];
			}
			set
			{
				ViewState["ShowAnonymousAvatar"] = value;
			}
		}

		public virtual string AnonymousAvatarUrl
		{
			get
			{
				return (ViewState["AnonymousAvatarUrl"] == null) ? CSControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.DefaultUserAvatarUrl : (string)ViewState["AnonymousAvatarUrl"];
			}
			set
			{
				ViewState["AnonymousAvatarUrl"] = value;
			}
		}

		[DefaultValue(0)]
		public virtual int BorderWidth
		{
			get
			{
				return (ViewState["BorderWidth"] == null) ? 0 : (int)ViewState["BorderWidth"];
			}
			set
			{
				ViewState["BorderWidth"] = value;
			}
		}

		public virtual int Height
		{
			get
			{
				return (ViewState["Height"] == null) ? CSControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.AvatarHeight : (int)ViewState["Height"];
			}
			set
			{
				ViewState["Height"] = value;
			}
		}

		public virtual int Width
		{
			get
			{
				return (ViewState["Width"] == null) ? CSControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.AvatarWidth : (int)ViewState["Width"];
			}
			set
			{
				ViewState["Width"] = value;
			}
		}

		#endregion

		#region Constructors

		public UserAvatar()
			: base()
		{ }

		#endregion
	}
}
