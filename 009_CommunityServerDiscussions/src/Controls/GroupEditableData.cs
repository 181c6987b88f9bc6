using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
	/// Serves as a wrapper to group objects to make them editable
	/// </summary>
	public class GroupEditableData : InlineEditableContentBase
	{
		private Group _dataSource;

		protected override void OnInit(EventArgs e)
		{
			// The handler is attached before base.OnInit, so it is in place for any change raised
			// during base initialisation.
			ContentChanged += GroupEditableData_ContentChanged;
			base.OnInit(e);
		}

		/// <summary>
		/// Gets or sets a value indicating whether [read only].
		/// </summary>
		/// <value><c>true</c> if [read only]; otherwise, <c>false</c>.</value>
		public override bool ReadOnly
		{
			get
			{
				CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(Page);
				// Anyone other than a forum administrator always sees the data as read-only,
				// whatever ReadOnly was set to.
				if (!csContext.User.IsForumAdministrator)
				{
					return true;
				}

				return base.ReadOnly;
			}
			set
			{
				base.ReadOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="GroupEditableData"/> is visible.
		/// 
		/// Values of Visible = false
		/// <para>   1. The data source does not exist</para>
		/// <para>   2. There isn't a configured Property to show</para>
		/// 
		/// </summary>
		/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
		public override bool Visible
		{
			get
			{
				// The control is hidden when there is no group or no property is chosen. This
				// prevents an empty editor from rendering.
				if (DataSource == null || Property == GroupEditableProperty.None)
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

		/// <summary>
		/// Gets or sets the editable post content.
		/// </summary>
		protected override string EditableContent
		{
			get
			{
				if (DataSource != null)
				{
					Group group = DataSource as Group;

					switch (Property)
					{
						case GroupEditableProperty.Description:
							return group.Description;
						case GroupEditableProperty.Name:
							return group.Name;
						default:
							break;
					}
				}
				// If the group is missing or Property is None, an empty string comes back instead
				// of null.
				return string.Empty;

			}
			set
			{
				if (DataSource != null)
				{
					Group group = DataSource as Group;

					switch (Property)
					{
						case GroupEditableProperty.Description:
							group.Description = value;
							break;
						case GroupEditableProperty.Name:
							group.Name = value;
							break;
						default:
							break;
					}
				}
			}
		}
		#region Event Handlers
		private void GroupEditableData_ContentChanged(object sender, EventArgs e)
		{
			if (DataSource != null)
			{
				// Any change to a single property saves the whole group.
				Groups.UpdateGroup(DataSource as Group);
			}
		}
		#endregion Event Handlers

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
					Group group = value as Group;
					// Only forum groups are accepted. Any other application type throws.
					if (group.ApplicationType == ApplicationType.Forum)
					{
						_dataSource = group;
					}
					else
					{
						throw new InvalidCastException("DataSource must be a valid Group object with an ApplicationType of Forum");
					}
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Group object");
				}
			}
		}

		/// <summary>
		/// Gets or sets the property.
		/// </summary>
		/// <value>The property.</value>
		public GroupEditableProperty Property
		{
			get
			{
				GroupEditableProperty retVal = GroupEditableProperty.None;
				// Until a property is set, ViewState holds nothing and the value reads as None.
				if (ViewState["Property"] != null)
				{
					retVal = (GroupEditableProperty)ViewState["Property"];
				}
				return retVal;
			}
			set
			{
				ViewState["Property"] = value;
			}
		}
	}
}
