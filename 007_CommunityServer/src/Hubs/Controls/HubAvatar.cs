using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
	/// <summary>
	/// Summary description for HubAvatar.
	/// </summary>
	public class HubAvatar : WrappedContentBase
	{
        private Hub _hub = null;

        /// <summary>
        /// Binds the default content to the control
        /// </summary>
        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            // The returned context is discarded; the call is kept only for whatever it sets up for
            // the current request.
            HubControlUtility.Instance().GetCurrentCSContext(Page);
            Hub hub = DataSource as Hub;

            // Nothing is rendered when there is no hub or avatars are turned off site-wide.
            if (hub != null && HubConfiguration.Instance().EnableAvatars)
            {
                // Both flags start true for the case of no avatar URL, where only the default
                // avatar can be shown and it is sized in HTML.
                bool clipOnClient = true; //Indicates whether the avatar will not be scaled on the server
                bool useImageResize = true; //Indicates whether the avatar should be resized on the client
                string avatarUrl = string.Empty;

                if (!string.IsNullOrEmpty(hub.AvatarUrl))
                {
                    avatarUrl = this.Page.Response.ApplyAppPathModifier(Globals.HtmlDecode(hub.AvatarUrl));

                    // Files in central storage can be resized on the server to the requested size,
                    // so no HTML resizing or client clipping is needed.
                    if (CentralizedFileStorageProvider.IsCentralizedFileUrl(avatarUrl))
                    {
                        // If the centralized file cannot be found, the URL is kept as is and the
                        // image is sized on the client.
                        ICentralizedFile avatarFile = CentralizedFileStorageProvider.GetCentralizedFileByUrl(avatarUrl);

                        if (avatarFile != null)
                        {
                            avatarUrl = SiteUrls.Instance().ResizedImage(avatarFile, this.Width, this.Height);
                            useImageResize = false;
                            clipOnClient = false;
                        }
                    }
                    else
                    {
                        // An external URL is used as is, but still sized in the HTML because
                        // useImageResize stays true.
                        clipOnClient = false;
                    }
                }

                // A hub with no usable avatar renders the default image only when
                // ShowDefaultAvatar is on; otherwise the control hides itself.
                if (this.ShowDefaultAvatar || !clipOnClient)
                {
                    CommunityServer.Controls.Image image = new CommunityServer.Controls.Image();

                    if (!clipOnClient)
                    {
                        image.ImageUrl = avatarUrl;
                    }
                    else
                    {
                        image.ImageUrl = this.DefaultAvatarUrl;
                    }

                    if (useImageResize)
                    {
                        Globals.ResizeImageHtml(image, this.Height, this.Width);
                    }

                    image.BorderWidth = this.BorderWidth;

                    control.Controls.Add(image);
                }
                else
                {
                    AutomatedVisible = false;
                }
            }
            else
            {
                AutomatedVisible = false;
            }
        }

		/// <summary>
		/// Gets or sets the data source
		/// </summary>
		public override object DataSource
		{
			get
			{
                // Falls back to the hub of the current context when none was assigned; a null
                // result hides the control during binding.
                if (_hub == null)
                {
                    _hub = HubControlUtility.Instance().GetCurrentHub(this);
                }

                return _hub;
			}
			set
			{
                if(value is Hub)
				{
                    _hub = value as Hub;
					return;
				}

				throw new InvalidCastException("DataSource must be a valid Hub object");
			}
		}

        #region Properties

        /// <summary>
        /// Indicates whether to display the default avatar
        /// </summary>
        [DefaultValue(true)]
        public virtual bool ShowDefaultAvatar
        {
            get { return (bool)(ViewState["ShowDefaultAvatar"] ?? true); }
            set { ViewState["ShowDefaultAvatar"] = value; }
        }

        /// <summary>
        /// Gets or sets the default avatar url to display
        /// </summary>
        public virtual string DefaultAvatarUrl
        {
            // With no explicit value the site-wide hub defaults apply for the URL, height and
            // width alike.
            get { return (string)ViewState["DefaultAvatarUrl"] ?? HubConfiguration.Instance().DefaultAvatarUrl; }
            set { ViewState["DefaultAvatarUrl"] = value; }
        }

        /// <summary>
        /// Gets or sets the border width to utilized on the embedded image
        /// </summary>
        [DefaultValue(0)]
        public virtual int BorderWidth
        {
            get { return (int)(ViewState["BorderWidth"] ?? 0); }
            set { ViewState["BorderWidth"] = value; }
        }

        /// <summary>
        /// Gets or sets the height to utilized on the embedded image
        /// </summary>
        public virtual int Height
        {
            get { return (int)(ViewState["Height"] ?? HubConfiguration.Instance().AvatarHeight); }
            set { ViewState["Height"] = value; }
        }

        /// <summary>
        /// Gets or sets the Width to utilized on the embedded image
        /// </summary>
        public virtual int Width
        {
            get { return (int)(ViewState["Width"] ?? HubConfiguration.Instance().AvatarWidth); }
            set { ViewState["Width"] = value; }
        }

        #endregion
	}
}
