/*
 * Provides a Yes/No toggle showing whether the current user ignores a group. The group comes from
 * DataSource, resolved lazily from the page context. "On" means the group's ID is in the signed-in
 * user's GroupIgnoreFilter. Changing the state updates both the request's context user and a
 * freshly loaded user record, and only the second is saved. The change runs through a callback,
 * and the button is hidden for anonymous users or when there is no group.
 */
using CommunityServer.Components;
using System;
using System.Web.UI;

namespace CommunityServer.Controls
{
	/// <summary>
	/// The group visibility toggle button
	/// </summary>
	public class GroupVisibilityToggleButton : PreTemplatedToggleButtonBase
	{
		#region PreTemplatedToggleButtonBase Implementation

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
			// Shown while a state change is in progress.
			control.Controls.Add(new LiteralControl(@"..."));
		}

		protected override bool IsOn
		{
			get
			{
				if (DataSource != null)
				{
					Group group = this.DataSource as Group;
					int[] ignored = CSControlUtility.Instance().GetCurrentCSContext(this.Page).User.GroupIgnoreFilter;
					// Linear search of the ignore list. For example, with filter {3, 7} and
					// GroupID 7 the toggle reads on.
					foreach (int groupID in ignored)
					{
						if (groupID == group.GroupID)
							return true;
					}
				}
				return false;
			}
			set
			{
				if (DataSource != null)
				{
					Group group = this.DataSource as Group;
					CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
					User user = csContext.User;
					// The user is reloaded here because the context user is not saved. Both
					// objects get the same change so the current request and the stored profile
					// agree.
					User writable = Users.GetUser(CSControlUtility.Instance().GetCurrentCSContext(this.Page).User.UserID, false, false);

					if (value)
					{
						user.AddGroupFilter(group.GroupID);
						writable.AddGroupFilter(group.GroupID);
					}
					else
					{
						user.RemoveGroupFilter(group.GroupID);
						writable.RemoveGroupFilter(group.GroupID);
					}

					// Only the reloaded copy is persisted.
					Users.UpdateUser(writable);
				}
			}
		}

		protected override void OnInit(EventArgs e)
		{
			// Set before base.OnInit so the base class sees it during its own initialization.
			EnableChangeStateCallback = true;
			base.OnInit(e);
		}

		public override bool Visible
		{
			get
			{
				if (this.DataSource == null || CSControlUtility.Instance().GetCurrentCSContext(this.Page).User.IsAnonymous)
					return false;
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}
		#endregion


		#region Properties
		private Group _dataSource = null;

		/// <summary>
		/// The data source for this control
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
					_dataSource = CSControlUtility.Instance().GetCurrentGroup(this);
				return _dataSource;
			}
			set
			{
				// Only a Group is accepted. Null throws, so the lazy lookup cannot be restarted by
				// assigning null.
				if (value is Group)
					_dataSource = value as Group;
				else
					throw new InvalidCastException("DataSource must be a valid Group object");
			}
		}
		#endregion



	}
}
