using System;
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Serves a collapsable area that is based around a Group object
	/// </summary>
    public class GroupCollapsableArea : CollapsableAreaBase
	{
		private Conditions _enableCollapseExpandConditions = null;
		private Group _dataSource = null;

		/// <summary>
		/// Gets or sets the enable collapse expand conditions.
		/// </summary>
		[Description("Defines required conditions that must be met to display this control"), DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
		public virtual Conditions EnableCollapseExpandConditions
		{
			get { return _enableCollapseExpandConditions; }
			set
			{
				// The old conditions control is removed before the new one is added, so Controls
				// never holds two.
				if (_enableCollapseExpandConditions != null)
				{
					Controls.Remove(_enableCollapseExpandConditions);
				}

				_enableCollapseExpandConditions = value;
				// Assigning null still calls Controls.Add with a null value.
				Controls.Add(_enableCollapseExpandConditions);
			}
		}

		/// <summary>
		/// Adds the property controls.
		/// </summary>
		protected override void AddPropertyControls()
		{
			// The conditions are added back when the property controls are rebuilt, so they are
			// evaluated with the rest.
			if (_enableCollapseExpandConditions != null)
			{
				Controls.Add(_enableCollapseExpandConditions);
			}
			base.AddPropertyControls();
		}

		/// <summary>
		///  Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// These are set after base.OnInit so the base initialisation cannot overwrite them.
			EnableCollapseCallback = true;
			EnableExpandCallback = true;
		}

		/// <summary>
		/// Gets or sets the parameter.
		/// </summary>
		protected override string Parameter
		{
			get
			{
				// This area needs no callback parameter. The group comes from DataSource.
				return "";
			}
			set
			{ }
		}

		/// <summary>
		/// Gets or sets the data source.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					_dataSource = ForumControlUtility.Instance().GetCurrentGroup(this);
				}
				return _dataSource;
			}
			set
			{
				if (value is Group)
				{
					_dataSource = value as Group;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Group object");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether [enable collapse expand].
		/// </summary>
		/// <value><c>true</c> if [enable collapse expand]; otherwise, <c>false</c>.</value>
		protected override bool EnableCollapseExpand
		{
			get
			{

				CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(Page);

				// Anonymous users can never collapse or expand, because they have no stored state
				// to update.
				if (csContext.User.IsAnonymous)
				{
					return false;
				}

				return (EnableCollapseExpandConditions == null || EnableCollapseExpandConditions.Result);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="GroupCollapsableArea"/> is expanded.
		/// </summary>
		/// <value><c>true</c> if expanded; otherwise, <c>false</c>.</value>
		protected override bool IsExpanded
		{
			get
			{
				if (EnableCollapseExpand && DataSource != null)
				{
					Group group = DataSource as Group;
					CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(Page);
					User user = context.User;

					// A group counts as expanded unless its ID appears in the user's
					// MinimizedGroups list.
					bool isExpanded = true;
					foreach (int id in user.MinimizedGroups)
					{
						if (id == group.GroupID)
						{
							isExpanded = false;
							break;
						}
					}                    
					return isExpanded;
				}

				// When collapsing is disabled or no group exists, the area always shows as
				// expanded.
				return true;
			}
			set
			{
				if (EnableCollapseExpand && DataSource != null)
				{
					Group group = DataSource as Group;
					CSContext context = ForumControlUtility.Instance().GetCurrentCSContext(Page);

					User user = context.User;
					// The change goes to both the request's user and a freshly loaded copy. Only
					// the copy is saved, while the request's user keeps the page consistent right
					// away.
					User gUser = Users.GetUser(ForumControlUtility.Instance().GetCurrentCSContext(Page).User.UserID, false, false);

					if (value)
					{
						user.RemoveMinimizedGroup(group.GroupID);
						gUser.RemoveMinimizedGroup(group.GroupID);
					}
					else
					{
						user.AddMinimizedGroup(group.GroupID);
						gUser.AddMinimizedGroup(group.GroupID);
					}

					// The update is saved on every set, even when the group is already in the
					// requested state.
					Users.UpdateUser(gUser);
				}
			}
		}
	}
}
