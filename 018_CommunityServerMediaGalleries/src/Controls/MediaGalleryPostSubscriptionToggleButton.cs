/*
 * A toggle button that shows and changes whether the current user tracks the thread of a media
 * gallery file post. IsOn reads the tracking state from ThreadTracking once and caches it. Its
 * setter reverses tracking only when the requested state differs. Visible hides the button for
 * anonymous users, for users with thread tracking disabled, and when no thread ID can be found.
 * DataSource lazily loads the current post, and GetDataSourceThreadID maps it to a thread ID.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryPostSubscriptionToggleButton : PreTemplatedToggleButtonBase
	{
        private MediaGalleryPost _post;

        protected override void BindDefaultOffContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl(CommunityServer.Components.ResourceManager.GetString("No")));
        }

        public override void BindDefaultOnContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl(CommunityServer.Components.ResourceManager.GetString("Yes")));
        }

        public override void BindDefaultProcessingContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl("..."));
        }

		private bool _isOn;
        private bool _isOnLoaded;

		protected override bool IsOn
		{
            get
            {
                int dataSourceThreadID = GetDataSourceThreadID();
                // The result is cached via _isOnLoaded. When there is no thread ID, nothing is
                // marked loaded and _isOn stays false.
                if (!_isOnLoaded && dataSourceThreadID > 0)
                {
                    CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);
                    _isOn = ThreadTracking.IsTracked(dataSourceThreadID, context.User.UserID);
                    _isOnLoaded = true;
                }
                return _isOn;
            }
            set
            {
                int dataSourceThreadID = GetDataSourceThreadID();
                if (dataSourceThreadID > 0)
                {
                    CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);

                    // Reading IsOn first makes sure the cached state is loaded. Because
                    // ReverseThreadTrackingOptions flips the state, it is called only on a real
                    // change. For example, when the thread is tracked and value is false, one
                    // reversal runs and _isOn becomes false.
                    if (IsOn != value)
                    {
                        ThreadTracking.ReverseThreadTrackingOptions(dataSourceThreadID, context.User.UserID);
                        _isOn = !_isOn;
                    }
                }
            }
		}

		protected override void OnInit(EventArgs e)
		{
			// Set before base.OnInit so the base class sees it while it initializes.
			EnableChangeStateCallback = true;
			base.OnInit(e);
		}

        public override bool Visible
        {
            get
            {
                int dataSourceThreadID = GetDataSourceThreadID();

                // A thread ID of -1 comes from GetDataSourceThreadID when DataSource is null or of
                // an unrecognized type.
                if (dataSourceThreadID < 0 || MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous || !MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page).User.EnableThreadTracking)
                    return false;
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }



        private int GetDataSourceThreadID()
        {
            if (DataSource != null)
            {
                // Checks run in order: a plain int is used as the thread ID itself, then a Post,
                // then an IThread. Anything else gives -1.
                if (DataSource is int)
                    return (int)DataSource;
                if (DataSource is Post)
                    return ((Post)DataSource).ThreadID;
                if (DataSource is IThread)
                    return ((IThread)DataSource).ThreadID;
            }

            return -1;
        }

        public override Object DataSource
        {
            get
            {
                // Lazily falls back to the current post from context and caches it in _post.
                if (_post == null)
                {
                    _post = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPost(this);
                }
                return _post;
            }
            set
            {
                if (value is MediaGalleryPost)
                {
                    MediaGalleryPost post = value as MediaGalleryPost;
                    // Only file posts are accepted, because tracking here applies to a file post's
                    // thread.
                    if (post.MediaGalleryPostType != MediaGalleryPostType.File)
                        throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type File");

                    _post = post;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
                }
            }
        }
	}
}
