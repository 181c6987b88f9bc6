/*
 * Hub settings sub-form that turns a hub's forum on or off and sets its moderation, member thread
 * creation, thread status and allowed thread types. Child controls are located by ids held in
 * ViewState and filled from the hub and its forum container on first load. They are read back in
 * two phases: hub extended attributes before the hub is committed, then the forum itself after
 * commit through ConfigureHubForum. Both phases are skipped when IsEnabled is false, and nested
 * sub-forms run after this form's own work.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.Hubs.Controls;
using CommunityServer.Discussions.Components;


namespace CommunityServer.Discussions.Controls
{
	public class HubForumConfigurationSubForm :  WrappedSubFormBase
	{
		#region ConfigureGallery for Hub

		/// <summary>
		/// Each of these is null when AttachChildControls cannot find its id; every use checks for
		/// null first.
		/// </summary>
		private CheckBox EnableModerationCheckBox;
		private CheckBox MembersCanCreateThreadsCheckBox;
		private CheckBox EnableForumCheckBox;
		private CheckBox EnableThreadStatusCheckBox;
		private CheckBox AllowQuestionCheckBox;
		private CheckBox AllowDiscussionCheckBox;
		private DropDownList DefaultThreadTypeDropDownList;
		private Hub _hub;

		/// <summary>
		/// The *Id properties hold the ids of controls placed by the page, resolved in
		/// AttachChildControls; an unset id reads as an empty string.
		/// </summary>
		public string AllowQuestionCheckBoxId
		{
			get { return (this.ViewState["AllowQuestionCheckBoxId"] as string) ?? string.Empty; }
			set { this.ViewState["AllowQuestionCheckBoxId"] = value; }
		}

		public string AllowDiscussionCheckBoxId
		{
			get { return (this.ViewState["AllowDiscussionCheckBoxId"] as string) ?? string.Empty; }
			set { this.ViewState["AllowDiscussionCheckBoxId"] = value; }
		}

		public string DefaultThreadTypeDropDownListId
		{
			get { return (this.ViewState["DefaultThreadTypeDropDownListId"] as string) ?? string.Empty; }
			set { this.ViewState["DefaultThreadTypeDropDownListId"] = value; }
		}

		public string EnableForumCheckBoxId
		{
			get { return (this.ViewState["EnableForumCheckBoxId"] as string) ?? string.Empty; }
			set { this.ViewState["EnableForumCheckBoxId"] = value; }
		}

		public string EnableModerationCheckBoxId
		{
			get { return (this.ViewState["EnableModerationCheckBoxId"] as string) ?? string.Empty; }
			set { this.ViewState["EnableModerationCheckBoxId"] = value; }
		}


		public string EnableThreadStatusCheckBoxId
		{
			get { return (this.ViewState["EnableThreadStatusCheckBoxId"] as string) ?? string.Empty; }
			set { this.ViewState["EnableThreadStatusCheckBoxId"] = value; }
		}

		public string MembersCanCreateThreadsCheckBoxId
		{
			get { return (this.ViewState["MembersCanCreateThreadsCheckBoxId"] as string) ?? string.Empty; }
			set { this.ViewState["MembersCanCreateThreadsCheckBoxId"] = value; }
		}
		
		/// <summary>
		/// Exposes the base class's InternalSubFormIds so it can be set from markup.
		/// </summary>
		public string SubFormIds
		{
			get { return InternalSubFormIds; }
			set { InternalSubFormIds = value; }
		}


		/// <summary>
		/// Unlike the post controls, null is accepted here to mean a hub being created; the getter
		/// then falls back to the current hub from context, which may also be null.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_hub == null)
					_hub = HubControlUtility.Instance().GetCurrentHub(this);
				return _hub;
			}
			set
			{
				if (value is Hub || value == null)
					_hub = value as Hub;
				else
					throw new InvalidCastException("DataSource must be a valid Hub object");
			}
		}

		/// <summary>
		/// False when the forum sub-application is disabled, or when an existing hub's current user
		/// lacks ManageForum; a null hub counts as enabled.
		/// </summary>
		public override bool IsEnabled()
        {
            Hub hub = this.DataSource as Hub;
			if (HubConfiguration.Instance().IsSubApplicationDisabled(ApplicationType.Forum))
				return false;

			//If the hub is null, then it is a new Hub and this will be enabled by default
			if (hub != null)
			{
				if (!Permissions.ValidatePermissions(hub, Permission.ManageForum, HubControlUtility.Instance().GetCurrentCSContext(Page).User))
					return false;
            }
			return true;
        }

		/// <summary>
		/// The fields are assigned only here, so DataBind and the apply methods see null controls
		/// until this has run.
		/// </summary>
		protected override void AttachChildControls()
		{
			EnableModerationCheckBox = HubControlUtility.Instance().FindControl(this, EnableModerationCheckBoxId) as CheckBox;
			MembersCanCreateThreadsCheckBox = HubControlUtility.Instance().FindControl(this, MembersCanCreateThreadsCheckBoxId) as CheckBox;
			EnableForumCheckBox = HubControlUtility.Instance().FindControl(this, EnableForumCheckBoxId) as CheckBox;
			EnableThreadStatusCheckBox = HubControlUtility.Instance().FindControl(this, EnableThreadStatusCheckBoxId) as CheckBox;
			AllowDiscussionCheckBox = HubControlUtility.Instance().FindControl(this, AllowDiscussionCheckBoxId) as CheckBox;
			AllowQuestionCheckBox = HubControlUtility.Instance().FindControl(this, AllowQuestionCheckBoxId) as CheckBox;
			DefaultThreadTypeDropDownList = HubControlUtility.Instance().FindControl(this, DefaultThreadTypeDropDownListId) as DropDownList;
		}

		public override void DataBind()
		{
			base.DataBind();

			Hub hub = this.DataSource as Hub;

			// With forums disabled the whole sub-form hides itself and binds nothing.
			if (HubConfiguration.Instance().IsSubApplicationDisabled(ApplicationType.Forum))
			{
				AutomatedVisible = false;
				return;
			}

			// A new hub has no forum yet, so the thread type controls are seeded from a fresh
			// Forum's defaults; passing a null hub keeps the dropdown visible and populated.
			if (!Page.IsPostBack && hub == null)
				ConfigureDefaultThreadTypes(new CommunityServer.Discussions.Components.Forum(), hub);

			if (hub == null)
				return;

			// Only on first load, so posted-back choices are not overwritten; both hub attributes
			// default to true when absent.
			if (!Page.IsPostBack)
			{
				if (MembersCanCreateThreadsCheckBox != null)
					MembersCanCreateThreadsCheckBox.Checked = hub.GetBool("Forum-MembersCanCreateThreads", true);

				if (EnableModerationCheckBox != null)
					EnableModerationCheckBox.Checked = hub.GetBool("Forum-EnableModeration", true);

				// The forum is null when the hub has none, leaving both checkboxes unchecked and
				// the thread type controls untouched.
				CommunityServer.Discussions.Components.Forum forum = hub.GetSubApplicationContainer(ApplicationType.Forum, false) as CommunityServer.Discussions.Components.Forum;
				if (EnableForumCheckBox != null)
					EnableForumCheckBox.Checked = forum != null && forum.IsActive;

				if (EnableThreadStatusCheckBox != null)
					EnableThreadStatusCheckBox.Checked = forum != null && forum.EnableThreadStatus;

				if (forum != null)
					ConfigureDefaultThreadTypes(forum, hub);
			}
		}

		/// <summary>
		/// For an existing hub with exactly one allowed type the default-type dropdown is hidden;
		/// otherwise it is refilled with Discussion and Question, and the preselected default
		/// follows EnableThreadStatus.
		/// </summary>
		private void ConfigureDefaultThreadTypes(CommunityServer.Discussions.Components.Forum forum, Hub hub)
		{
			// if there is no forum, we don't need to do anything
			if (forum == null)
				return;

			Collection<ThreadType> allowedThreadTypes = forum.AllowedThreadTypes;
			// Checks the allow box for each type the forum permits; it never unchecks one.
			for(int i = 0; i < allowedThreadTypes.Count; i++)
			{
				if(allowedThreadTypes[i] == ThreadType.Discussion && AllowDiscussionCheckBox != null)
					AllowDiscussionCheckBox.Checked = true;
				if(allowedThreadTypes[i] == ThreadType.Question && AllowQuestionCheckBox != null)
					AllowQuestionCheckBox.Checked = true;
			}

			// If this is a brand new hub, Forum will have the defaults of both allowed types
			// So this block lets the admin decide what the default will be for the hub
			if(hub != null && allowedThreadTypes.Count == 1 && DefaultThreadTypeDropDownList != null)
				DefaultThreadTypeDropDownList.Visible = false;
			else if(DefaultThreadTypeDropDownList != null)
			{
				// the rest of this code populates the dropdownlist
				DefaultThreadTypeDropDownList.Items.Clear();
				// Item values are ThreadType names, which ApplyChangesAfterCommit compares against
				// SelectedValue.
				DefaultThreadTypeDropDownList.Items.Add(new ListItem(ResourceManager.GetString("Forums_DiscussionThreadType"), ThreadType.Discussion.ToString()));
				DefaultThreadTypeDropDownList.Items.Add(new ListItem(ResourceManager.GetString("Forums_QuestionThreadType"), ThreadType.Question.ToString()));
				// Deselects the item the list reports as selected so only the one chosen below
				// ends up selected; e.g. thread status on selects Question, off selects
				// Discussion.
				DefaultThreadTypeDropDownList.SelectedItem.Selected = false;
				if (forum.EnableThreadStatus)
					DefaultThreadTypeDropDownList.Items.FindByValue(ThreadType.Question.ToString()).Selected = true;
				else
					DefaultThreadTypeDropDownList.Items.FindByValue(ThreadType.Discussion.ToString()).Selected = true;
			}
		}

		/// <summary>
		/// Stores the two hub-level flags as extended attributes before the hub is saved, written
		/// by bool.ToString as True or False; DataBind reads them back with GetBool.
		/// </summary>
		public override void ApplyChangesBeforeCommit(object activeObject)
		{
			if (!IsEnabled())
				return;

			Hub hub = activeObject as Hub;
			if (hub == null)
				return;

			if (MembersCanCreateThreadsCheckBox != null)
				hub.SetExtendedAttribute("Forum-MembersCanCreateThreads", MembersCanCreateThreadsCheckBox.Checked.ToString());

			if (EnableModerationCheckBox != null)
				hub.SetExtendedAttribute("Forum-EnableModeration", EnableModerationCheckBox.Checked.ToString());

			ExecuteSubFormsBeforeCommit(activeObject);
		}

		/// <summary>
		/// Runs after the hub is saved and creates or updates its forum from the form; nothing
		/// happens without the enable-forum checkbox.
		/// </summary>
		public override void ApplyChangesAfterCommit(object activeObject)
		{
			if (!IsEnabled())
				return;

			Hub hub = activeObject as Hub;
			if (hub == null)
				return;

			if (EnableForumCheckBox == null)
				return;

			// The thread-status flag comes from the dropdown, true only when Question is selected,
			// unless the thread-status checkbox exists, which then wins; e.g. Question selected
			// with the checkbox unchecked gives false.
			bool allowQuestions;
			if(DefaultThreadTypeDropDownList != null)
				allowQuestions = DefaultThreadTypeDropDownList.SelectedValue == ThreadType.Question.ToString();
			else
				allowQuestions = false;

			if(EnableThreadStatusCheckBox != null)
				allowQuestions = EnableThreadStatusCheckBox.Checked;

			// Filled with Question first, then Discussion; with neither box checked the forum gets
			// an empty list.
			Collection<ThreadType> allowedTypes = new Collection<ThreadType>();
			if (AllowQuestionCheckBox != null && AllowQuestionCheckBox.Checked)
				allowedTypes.Add(ThreadType.Question);
			if (AllowDiscussionCheckBox != null && AllowDiscussionCheckBox.Checked)
				allowedTypes.Add(ThreadType.Discussion);

			ConfigureHubForum(hub, allowedTypes, EnableForumCheckBox.Checked, allowQuestions, HubControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.SettingsID);

			ExecuteSubFormsAfterCommit(activeObject);
		}

		/// <summary>
		/// Overload that leaves thread types and thread status untouched, so a new forum keeps the
		/// Forum defaults and an existing one keeps its own settings.
		/// </summary>
		public static void ConfigureHubForum(Hub hub, bool enableForum, int settingsID)
		{
			ConfigureHubForum(hub, null, enableForum, false, settingsID, true);
		}

		/// <summary>
		/// Overload that applies the given thread types and thread status.
		/// </summary>
		public static void ConfigureHubForum(Hub hub, Collection<ThreadType> allowedThreadTypes, bool enableForum, bool enableThreadStatus, int settingsID)
		{
			ConfigureHubForum(hub, allowedThreadTypes, enableForum, enableThreadStatus, settingsID, false);
		}

		/// <summary>
		/// Enabling has three paths: create the forum if the hub has none; reactivate and resync it
		/// if it is inactive or its moderation or group differs from the hub's; otherwise save only
		/// when thread settings changed. Disabling deactivates an existing forum but never creates
		/// one.
		/// </summary>
		private static void ConfigureHubForum(Hub hub, Collection<ThreadType> allowedThreadTypes, bool enableForum, bool enableThreadStatus, int settingsID, bool ignoreThreadTypes)
		{
			CommunityServer.Discussions.Components.Forum forum = hub.GetSubApplicationContainer(ApplicationType.Forum, false) as CommunityServer.Discussions.Components.Forum;
            

			if (enableForum)
			{
				if (forum == null)
				{
					// The new forum takes the hub's name, group and section, a fresh GUID
					// application key, parent 0, and moderation from the hub attribute written
					// before commit, defaulting to true.
					forum = new CommunityServer.Discussions.Components.Forum();
					forum.ApplicationType = ApplicationType.Forum;
					if (!ignoreThreadTypes)
					{
						forum.AllowedThreadTypes = allowedThreadTypes;
						forum.EnableThreadStatus = enableThreadStatus;
					}
					forum.ForumType = ForumType.Standard;
					forum.SettingsID = settingsID;
					forum.GroupID = hub.GroupID;
					forum.ApplicationKey = Guid.NewGuid().ToString();
                    forum.ParentID = 0;
					forum.Name = hub.Name;
					forum.IsActive = true;
					forum.IsSearchable = true;
					forum.IsModerated = hub.GetBool("Forum-EnableModeration", true);
					forum.HubSectionID = hub.SectionID;

					Forums.Add(forum);
				}
				else if(!forum.IsActive || forum.IsModerated != hub.GetBool("Forum-EnableModeration", true) || forum.GroupID != hub.GroupID)
				{
					forum.IsActive = true;
					forum.GroupID = hub.GroupID;
					if(!ignoreThreadTypes)
					{
						forum.EnableThreadStatus = enableThreadStatus;
						forum.AllowedThreadTypes = allowedThreadTypes;
					}

					forum.IsModerated = hub.GetBool("Forum-EnableModeration", true);
					Forums.Update(forum);
				}
				else
				{
					// != compares collection references, so any non-null list passed in counts as
					// a change; e.g. the list built in ApplyChangesAfterCommit leads to an Update
					// here.
					if (!ignoreThreadTypes && (forum.EnableThreadStatus != enableThreadStatus || allowedThreadTypes != null && forum.AllowedThreadTypes != allowedThreadTypes))
					{
						forum.EnableThreadStatus = enableThreadStatus;
						forum.AllowedThreadTypes = allowedThreadTypes;
						Forums.Update(forum);
					}
				}
			}
			else
			{
				if (forum != null)
				{
					// Updated only while still active or when its group no longer matches the
					// hub's; an already inactive forum in the right group is left alone.
					if (forum.IsActive || forum.GroupID != hub.GroupID)
					{
						forum.IsActive = false;
						if(!ignoreThreadTypes)
						{
							forum.EnableThreadStatus = enableThreadStatus;
							forum.AllowedThreadTypes = allowedThreadTypes;
						}
						forum.GroupID = hub.GroupID;
						Forums.Update(forum);
					}
				}
			}
		}
		#endregion

	}
}
