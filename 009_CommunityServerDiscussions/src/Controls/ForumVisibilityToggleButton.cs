/*
 * A Yes/No toggle for whether the current signed-in user filters out a forum. It reads as on when
 * the forum's SectionID is in the user's SectionIgnoreFilter, and switching it adds or removes
 * that ID and saves the user's profile. The button is hidden for anonymous users and when no forum
 * is available.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	public class ForumVisibilityToggleButton : PreTemplatedToggleButtonBase
	{
		private Forum _dataSource;

		protected override void BindDefaultOffContent(System.Web.UI.Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl(CommunityServer.Components.ResourceManager.GetString("No")));
		}

		public override void BindDefaultOnContent(System.Web.UI.Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl(CommunityServer.Components.ResourceManager.GetString("Yes")));
		}

		public override void BindDefaultProcessingContent(System.Web.UI.Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl("..."));
		}


		protected override bool IsOn
		{
			get { 
				if (DataSource != null)
				{
					Forum forum = DataSource as Discussions.Components.Forum;
					int[] filters = ForumControlUtility.Instance().GetCurrentCSContext(this.Page).User.SectionIgnoreFilter;
					// The loop scans the ignore filter, and any match means on.
					foreach (int filter in filters)
						if (filter == forum.SectionID)
							return true;
				}
				return false;
			}
			set { 
				if (DataSource != null )
				{
					Forum forum = DataSource as Discussions.Components.Forum;
					User user = ForumControlUtility.Instance().GetCurrentCSContext(this.Page).User;
					// The context user is changed so this request reflects the new state at once.
					// A separately loaded copy of the same user gets the same change and is passed
					// to Users.UpdateUser to persist it.
					User profileUser = Users.GetUser(ForumControlUtility.Instance().GetCurrentCSContext(this.Page).User.UserID, false, false);

					if (value)
					{
						user.AddSectionFilter(forum.SectionID);
						profileUser.AddSectionFilter(forum.SectionID);
					}
					else
					{
						user.RemoveSectionFilter(forum.SectionID);
						profileUser.RemoveSectionFilter(forum.SectionID);
					}
					Users.UpdateUser(profileUser);
				}
			}
		}

		protected override void OnInit(EventArgs e)
		{
			// Enables the change-state callback for every instance before base.OnInit runs.
			this.EnableChangeStateCallback = true;

			base.OnInit (e);
		}


		/// <summary>
		/// Should we render anything
		/// </summary>
		public override bool Visible
		{
			get
			{
				if (DataSource == null || ForumControlUtility.Instance().GetCurrentCSContext(this.Page).User.IsAnonymous)
					return false;

				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}	

		public override object DataSource
		{
			// Falls back to the current forum from the control's context. If that lookup returns
			// null, the field stays null and the lookup repeats on each access.
			get { if(_dataSource == null) { _dataSource = ForumControlUtility.Instance().GetCurrentForum(this); } return _dataSource; }
			set 
			{
				if(value is Forum) 
				{
					_dataSource = value as Forum;
					return;
				}

				throw new InvalidCastException("DataSource must be a valid Forum object");
			}
		}
	}
}
