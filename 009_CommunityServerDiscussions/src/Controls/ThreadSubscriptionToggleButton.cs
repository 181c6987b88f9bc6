/*
 * A toggle button that shows, and changes, whether the current user tracks a thread. The thread ID
 * comes from DataSource, which defaults to the page's current thread, and the tracked state is
 * fetched once and then cached. Setting IsOn flips tracking only when the new value differs from
 * the stored state. The button is hidden for anonymous users, for users with tracking off, and
 * when no thread ID is found.
 */
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using System;
using System.Web.UI;

namespace CommunityServer.Discussions.Controls
{
	public class ThreadSubscriptionToggleButton : PreTemplatedToggleButtonBase
	{
		private bool _isOn;
		private bool _isOnLoaded;
		private CommunityServer.Discussions.Components.Thread _thread ;

		protected override void BindDefaultOffContent(Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl(ResourceManager.GetString("No")));
		}

		public override void BindDefaultOnContent(Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl(ResourceManager.GetString("Yes")));
		}

		public override void BindDefaultProcessingContent(Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl("..."));
		}

		protected override bool IsOn
		{
			get
			{
				int threadID = GetDataSourceThreadID();
				// Only a positive ID is looked up; otherwise the cached value, false at first, is
				// returned.
				if (!_isOnLoaded && threadID > 0)
				{
					CSContext cs = ForumControlUtility.Instance().GetCurrentCSContext(Page);
					_isOn = ThreadTracking.IsTracked(threadID, cs.User.UserID);
					_isOnLoaded = true;
				}

				return _isOn ;
			}
			set
			{
				int threadID = GetDataSourceThreadID();
				if (threadID > 0)
				{
					CSContext cs = ForumControlUtility.Instance().GetCurrentCSContext(Page);

					// Reading IsOn here loads the stored state first, so the reverse call runs
					// only on a real change and the local flag follows it.
					if (IsOn != value)
					{
						ThreadTracking.ReverseThreadTrackingOptions(threadID, cs.User.UserID);
						_isOn = !_isOn;
					}
				}
			}
		}

		protected override void OnInit(System.EventArgs e)
		{
			EnableChangeStateCallback = true;
			base.OnInit(e);
		}

		public override bool Visible
		{
			get
			{
				int threadID = GetDataSourceThreadID();
				// A thread ID of -1 from GetDataSourceThreadID means there is no thread, so the
				// button is hidden.
				if (threadID < 0 
					|| ForumControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous
					|| !ForumControlUtility.Instance().GetCurrentCSContext(Page).User.EnableThreadTracking)
				{
					return false;
				}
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
				// Accepts a raw ID, a post's thread ID or any IThread; any other object, or null,
				// gives -1.
				if(DataSource is int)
					return (int)DataSource;
				else if (DataSource is Post)
					return ((Post)DataSource).ThreadID;
				else if (DataSource is IThread)
					return ((IThread)DataSource).ThreadID;
			}
			return -1;
		}

		public override object DataSource
		{
			get
			{
				if (_thread == null)
				{
					_thread = ForumControlUtility.Instance().GetCurrentThread(this);
				}

				return _thread;
			}
			set
			{
				if (value is CommunityServer.Discussions.Components.Thread)
				{
					_thread = value as CommunityServer.Discussions.Components.Thread;
				}
				else
					throw new InvalidCastException("DataSource must be a valid Thread object");
			}
		}
	}
}
