/*
 * A toggle button that shows and changes whether the current user tracks a thread. The thread ID
 * comes from DataSource, an int that defaults to the page's current thread. GetDataSourceThreadID
 * also accepts Post and IThread values. IsOn asks ThreadTracking once and caches the answer, and
 * the setter calls ReverseThreadTrackingOptions only when the wanted state differs. The button
 * hides for anonymous users and negative thread IDs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Controls
{
	public class ThreadSubscriptionToggleButton : PreTemplatedToggleButtonBase
	{
		/// <summary>
		/// -2 marks a thread ID not yet looked up; it differs from the -1 that
		/// GetDataSourceThreadID returns when there is no thread.
		/// </summary>
		private int _dataSource = -2;
		private bool _isOn;
		private bool _isOnLoaded;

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

		protected override bool IsOn
		{
			get
			{
				int threadID = GetDataSourceThreadID();

				// Only IDs above zero are queried; for 0 or below, _isOn stays false and nothing
				// is cached.
				if (!_isOnLoaded && threadID > 0)
				{
					CSContext cs = CSControlUtility.Instance().GetCurrentCSContext(Page);
					_isOn = ThreadTracking.IsTracked(threadID, cs.User.UserID);
					_isOnLoaded = true;
				}

				return _isOn;
			}
			set
			{
				int threadID = GetDataSourceThreadID();

				if (threadID > 0)
				{
					CSContext cs = CSControlUtility.Instance().GetCurrentCSContext(Page);
					// Reading IsOn first loads the cached state. For example, on a tracked thread,
					// setting false reverses tracking once and flips _isOn to false; setting false
					// again does nothing.
					if (IsOn != value)
					{
						ThreadTracking.ReverseThreadTrackingOptions(threadID, cs.User.UserID);
						_isOn = !_isOn;
					}
				}
			}
		}

		protected override void OnInit(EventArgs e)
		{
			EnableChangeStateCallback = true;
			base.OnInit(e);
		}


		public override bool Visible
		{
			get
			{
				int threadID = GetDataSourceThreadID();

				// This test rejects only negative IDs while IsOn needs an ID above zero, so a
				// thread ID of 0 shows the button but never queries or changes tracking.
				if (threadID < 0 || CSControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous)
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
				if (DataSource is int)
				{
					return (int)DataSource;
				}
				else if (DataSource is Post)
				{
					return ((Post)DataSource).ThreadID;
				}
				else if (DataSource is IThread)
				{
					return ((IThread)DataSource).ThreadID;
				}
			}

			return -1;
		}

		/// <summary>
		/// The datasource for this control
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_dataSource == -2)
				{
					// The looked-up ID is cached and replaces the -2 marker unless the lookup
					// itself returns -2.
					_dataSource = CSControlUtility.Instance().GetCurrentThreadID(this);
				}

				return _dataSource;
			}
			set
			{
				// Only an int thread ID is accepted here; passing a Post or thread object throws.
				if (value is int)
				{
					_dataSource = (int)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ThreadID");
				}
			}
		}
	}
}
