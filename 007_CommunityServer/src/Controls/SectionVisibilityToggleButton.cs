/*
 * A toggle button showing whether a section is in the current user's section ignore filter. IsOn
 * reads the filter array from the context user. Setting it adds or removes the section on both
 * that user object and a copy loaded with Users.GetUser, then saves the copy. Change-state
 * callbacks are enabled in OnInit. The button hides itself for anonymous users or when there is no
 * section.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.Components;

namespace CommunityServer.Controls
{
	public class SectionVisibilityToggleButton : PreTemplatedToggleButtonBase
	{
		private Section _dataSource;

		protected override void BindDefaultOffContent(Control control, IDataItemContainer dataItemContainer)
		{
			// The off state shows the localized "No" text and the on state the localized "Yes"
			// text.
			control.Controls.Add(new LiteralControl(CommunityServer.Components.ResourceManager.GetString("No")));
		}

		public override void BindDefaultOnContent(Control control, IDataItemContainer dataItemContainer)
		{
			control.Controls.Add(new LiteralControl(CommunityServer.Components.ResourceManager.GetString("Yes")));
		}

		public override void BindDefaultProcessingContent(Control control, IDataItemContainer dataItemContainer)
		{
			// Fixed placeholder text shown for the processing state.
			control.Controls.Add(new LiteralControl("..."));
		}

		protected override bool IsOn
		{
			get
			{
				if (DataSource != null)
				{
					Section section = DataSource as Section;
					int[] ignoreFilter = CSControlUtility.Instance().GetCurrentCSContext(Page).User.SectionIgnoreFilter;
					// A linear scan: the button is on exactly when the section's ID appears in the
					// user's SectionIgnoreFilter.
					foreach (int sectionID in ignoreFilter)
					{
						if (sectionID == section.SectionID)
						{
							return true;
						}
					}
				}
				return false;

			}
			set
			{
				if (DataSource != null)
				{
					Section section = DataSource as Section;
					CommunityServer.Components.User user = CSControlUtility.Instance().GetCurrentCSContext(Page).User;
					// The context user is changed so reads later in this request see the new
					// filter, while the separately loaded user is the object passed to
					// Users.UpdateUser and saved.
					CommunityServer.Components.User editUser = Users.GetUser(CSControlUtility.Instance().GetCurrentCSContext(Page).User.UserID, false, false);

					// True adds the section to the filter on both objects; false removes it from
					// both.
					if (value)
					{
						user.AddSectionFilter(section.SectionID);
						editUser.AddSectionFilter(section.SectionID);
					}
					else
					{
						user.RemoveSectionFilter(section.SectionID);
						editUser.RemoveSectionFilter(section.SectionID);
					}

					Users.UpdateUser(editUser);
				}
			}
		}

		protected override void OnInit(System.EventArgs e)
		{
			// Set before base.OnInit is called, so it is already in effect when the base class
			// initializes.
			EnableChangeStateCallback = true;
			base.OnInit(e);
		}


		public override bool Visible
		{
			get
			{
				// Without a section or a signed-in user there is nothing to toggle, so the button
				// reports itself not visible.
				if (DataSource == null || CSControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous)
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
		/// The datasource for this control
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					// Cached after the first lookup; a null result is looked up again on the next
					// read.
					_dataSource = CSControlUtility.Instance().GetCurrentSection(this);
				}

				return _dataSource;
			}
			set
			{
				if (value is Section)
				{
					_dataSource = value as Section;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid Section object");
				}
			}
		}
	}
}
