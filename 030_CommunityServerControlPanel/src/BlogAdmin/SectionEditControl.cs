/*
 * Edits a blog section in the control panel: its details, mirror feeds, mailing-list flag and
 * per-role permissions. DefaultPermissions holds the group's permissions and SectionPermissions
 * holds the section's own; both are loaded lazily and sorted. UnchangedPermissions keeps the
 * section entries that equal a group default, and ChangedPermissions keeps the rest.
 * ViewState["SelectedPermissions"] stores the role names a user chose to customise, so each
 * postback can rebuild both lists and move those roles from the dropdown into the editable
 * repeater. Save reads the repeater back and saves the details child control first, then writes
 * the mailing-list setting and the amended permissions under the resulting section ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using CommunityServer.MailGateway.MailRoom;
using Valbeto.Glow;
using Group=CommunityServer.Components.Group;
using DropDownList = System.Web.UI.WebControls.DropDownList;
using ResourceManager = CommunityServer.ControlPanel.Components.ResourceManager;

namespace CommunityServer.ControlPanel.BlogAdmin
{

	public class SectionEditControl : BaseBlogAdminControl
	{
		/// <summary>
		/// Permission columns read from each repeater row when GetPermissionsFromRepeaters hands
		/// them to PermissionsGridUtility.GetRepeaterPermissions.
		/// </summary>
		private string[] _validPermissions = new string[]{"View", "Post", "Reply", "Video", "LocalAttachment", "RemoteAttachment"};
		
		#region declarations
		
		/// <summary>
		/// Lazily built caches behind the properties below; UpdateUnchangedPermissionsList nulls
		/// the unchanged and changed lists so they rebuild, and Save nulls the section list to
		/// reload stored values.
		/// </summary>
		private ArrayList _sectionPermissions;
		private ArrayList _defaultPermissions;
		private ArrayList _unchangedPermissions;
		private ArrayList _changedPermissions;

		protected Repeater PermissionList;
		protected DropDownList UnchangedPermissionsList;
		protected Button AddUserPermissionButton;
		protected Controls.DirectoryWriter WeblogDirectoryWriter;

		protected TabbedPanes SettingTabs;
		protected TabbedPane MirrorFeedsTab;
		protected TabbedPane MailingListTab;
		protected SectionEditDetailsControl SectionDetails1;
		protected ControlPanelSelectedNavigation SelectedNavigation1;
		protected YesNoRadioButtonList LEEnableMailingList;
		protected Literal ExistingMessage;
		protected ModalLink NewFeed;
		protected Repeater mirrorFeeds;
		private CSContext context;
		
		private Weblog weblog = null;
		private int groupID = -1;
		
		#endregion
		
		/// <summary>
		/// Kept in ViewState so it survives postbacks; -1 means no section yet, which hides the
		/// permissions tab and the mirror-feeds tab.
		/// </summary>
		public int SectionID
		{
			get
			{
				object o = ViewState["SectionID"];
				if (o != null)
					return (int)o;
				return -1;
			}
			set { ViewState["SectionID"] = value; }
		}

		/// <summary>
		/// A plain field, not persisted, so Page_Load sets it again on every request from the query
		/// string or the loaded weblog.
		/// </summary>
		public int GroupID
		{
			get { return groupID; }
			set { groupID = value; }
		}

		public Weblog Weblog
		{
			get { return weblog; }
			set { weblog = value; }
		}
		
		// The default permissions come from the group
		protected ArrayList DefaultPermissions
		{
			get
			{
				if(_defaultPermissions == null)
				{
					_defaultPermissions = WeblogPermissions.GetGroupBlogPermissions(GroupID);
					// When the stored count differs from the number of role IDs (say 3 entries
					// against 5 roles), the list is passed through GetMissingPermissions.
					if(_defaultPermissions.Count != Roles.GetRoleIDs().Length)
					{
						_defaultPermissions = PermissionsGridUtility.GetMissingPermissions(_defaultPermissions, ApplicationType.Weblog);
					}

					// Sorted so the dropdown and repeater list roles in a stable order across
					// postbacks.
					_defaultPermissions.Sort(new PermissionsSorter());
				}
				return _defaultPermissions;
			}
		}
		
		protected ArrayList SectionPermissions
		{
			get 
			{
				if(_sectionPermissions == null)
				{
					_sectionPermissions = WeblogPermissions.GetBlogPermissions(SectionID);
					if(_sectionPermissions.Count != Roles.GetRoleIDs().Length)
					{
						_sectionPermissions = PermissionsGridUtility.GetMissingPermissions(_sectionPermissions, ApplicationType.Weblog);
					}

					_sectionPermissions.Sort(new PermissionsSorter());
				}
				return _sectionPermissions;
			}
		}

		protected ArrayList UnchangedPermissions
		{
			get
			{
				// For each default, the first section permission equal to it whose name is not yet
				// taken is kept; foundPermissions stops one role name being added twice when
				// several defaults are equal to it.
				if(_unchangedPermissions == null)
				{
					_unchangedPermissions = new ArrayList();
					List<string> foundPermissions = new List<string>();
					foreach (PermissionBase basePermission in DefaultPermissions)
					{
						foreach (PermissionBase permissionToCheck in SectionPermissions)
						{
							if (basePermission.Equals(permissionToCheck) && !foundPermissions.Contains(permissionToCheck.Name))
							{
								_unchangedPermissions.Add(permissionToCheck);
								foundPermissions.Add(permissionToCheck.Name);
								break;
							}
						}
					}
					_unchangedPermissions = PermissionsGridUtility.StripExtraPermissions(_unchangedPermissions);
				}
				return _unchangedPermissions;
			}
		}
		
		protected ArrayList ChangedPermissions
		{
			get
			{
				// A section permission counts as changed only when a default with the same name
				// exists and differs from it; section entries with no same-named default never
				// appear here.
				if(_changedPermissions == null)
				{
					_changedPermissions = new ArrayList();
					foreach(PermissionBase sectionPermission in SectionPermissions)
					{
						if(!UnchangedPermissions.Contains(sectionPermission) && !_changedPermissions.Contains(sectionPermission))
						{
							foreach(PermissionBase defaultPermission in DefaultPermissions)
							{
								if(defaultPermission.Name.Equals(sectionPermission.Name))
								{
									if(!defaultPermission.Equals(sectionPermission))
									{
										_changedPermissions.Add(sectionPermission);
									}
								}
							}
						}
					}
				}
				return _changedPermissions;
			}
		}



		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);
			// Controls are found by lookup and wired only when present, so a template without them
			// still works.
			UnchangedPermissionsList = (DropDownList)CSControlUtility.Instance().FindControl(this, "UnchangedPermissionsList");
			AddUserPermissionButton = CSControlUtility.Instance().FindControl(this, "AddUserPermissionButton") as Button;
			PermissionList = (Repeater)CSControlUtility.Instance().FindControl(this, "PermissionList");
			if(AddUserPermissionButton != null)
			{
				AddUserPermissionButton.Click += new EventHandler(AddUserPermissionButton_Click);
			}
			if(PermissionList != null)
			{
				PermissionList.ItemCommand += new RepeaterCommandEventHandler(PermissionList_ItemCommand);
			}
			base.OnInit(e);
		}



		#region event handlers
		
		private void Page_Load(object sender, EventArgs e)
		{
			context = CSContext.Current;
			GroupID = context.GetIntFromQueryString("GroupID", -1);
			if(SectionID > -1 && Weblog == null)
			{
				Weblog = Weblogs.GetWeblog(SectionID);
			}
			if(Weblog != null && GroupID == -1)
			{
				GroupID = Weblog.GroupID;
			}

			SectionDetails1.SectionID = SectionID;
			SectionDetails1.GroupID = GroupID;
			// SectionID is replaced from the query string here, so the feed link, the feed delete,
			// Bind and the tab checks below use that value, or -1 when it is absent.
			SectionID = context.GetIntFromQueryString("SectionID", -1);
			NewFeed.Url =  string.Format("FeedForm.aspx?{0}={1}&{2}={3}", "SectionID", SectionID, "UrlID", -1);;



			JavaScript.RegisterRefresh(Page);

			// Runs before Bind so a deleted feed is not listed on the same request.
			if(context.QueryString.Get("action") == "delete")
			{
				DeleteFeed();
			}



			if(!Page.IsPostBack)
			{
				Bind();
				WeblogDirectoryWriter.Visible = WeblogConfiguration.Instance().CreateBlogDirectories;

				foreach (TabbedPane tab in SettingTabs.Panes)
				{

					if (tab.ID == "SectionPermissions" && SectionID < 0)
					{
						tab.Visible = false;
					}
				}

				// The mailing-list tab appears only for an existing section with the mail gateway
				// on; the radio list shows the stored IsMailingList flag, or false when no mailing
				// list is stored.
				if(SectionID > 0 && context.SiteSettings.EnableMailGateway)
				{
					MailingListTab.Visible = true;
					MailingList mai = MailingLists.GetMailingList(SectionID);
					if(mai != null) 
					{
						// FindByValue matches the boolean's ToString text, such as "True".
						LEEnableMailingList.Items.FindByValue(mai.IsMailingList.ToString()).Selected = true;
					}
					else 
					{
						LEEnableMailingList.SelectedValue = false;
					}
					
				}
				else 
				{
					MailingListTab.Visible = false;
				}
			}


		}

		/// <summary>
		/// Revert looks the role up by the name in CommandArgument and ignores unknown roles. It
		/// drops the role from the ViewState selection. If the section stores a permission for the
		/// role, the same-named default is written back as the section's permission with GroupID
		/// -1. The lists are then rebuilt.
		/// </summary>
		private void PermissionList_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
			if(e.CommandName.Equals("Revert"))
			{
				Role role = Roles.GetRole(e.CommandArgument.ToString());
				if(role == null)
				{
					return;
				}

				WeblogPermission blogPermission = WeblogPermissions.GetBlogPermission(SectionID, role.RoleID);
				
				if(ViewState["SelectedPermissions"] == null)
				{
					ViewState["SelectedPermissions"] = new List<string>();
				}

				((List<string>)ViewState["SelectedPermissions"]).Remove(role.Name);
				
				
				if (blogPermission != null )
				{
					foreach(PermissionBase defaultPermission in DefaultPermissions)
					{
						if(defaultPermission.Name.Equals(blogPermission.Name))
						{
							defaultPermission.SectionID = SectionID;
							defaultPermission.GroupID = -1;
							defaultPermission.ApplicationType = ApplicationType.Weblog;
							Permissions.UpdatePermission(defaultPermission);
							break;
						}
					}

				}

				UpdateUnchangedPermissionsList();
					
			}
		}

		/// <summary>
		/// Records the role picked in the dropdown as customised, then rebuilds the lists so it
		/// moves into the repeater.
		/// </summary>
		private void AddUserPermissionButton_Click(object sender, EventArgs e)
		{
			if(ViewState["SelectedPermissions"] == null)
			{
				ViewState["SelectedPermissions"] = new List<string>();
			}

			((List<string>)ViewState["SelectedPermissions"]).Add(UnchangedPermissionsList.SelectedValue);
			
			UpdateUnchangedPermissionsList();
		}
		
		/// <summary>
		/// Clears both caches so the lists rebuild from stored permissions, then replays every
		/// selected name: for "Everyone", the matching unchanged entry (compared
		/// case-insensitively) leaves the dropdown and joins the repeater. Callers create
		/// ViewState["SelectedPermissions"] before calling.
		/// </summary>
		private void UpdateUnchangedPermissionsList()
		{
			_unchangedPermissions = null;
			_changedPermissions = null;

			foreach(string permissionName in (List<string>)ViewState["SelectedPermissions"])
			{
				for(int i = 0; i < UnchangedPermissions.Count ;i++)
				{
					PermissionBase pb = UnchangedPermissions[i] as PermissionBase;
					if(pb != null && pb.Name.ToLower().Equals(permissionName.ToLower()))
					{
						if(!ChangedPermissions.Contains(pb))
						{
							// Removing then breaking keeps the loop from reading a shifted index.
							UnchangedPermissions.RemoveAt(i);
							ChangedPermissions.Add(pb);
							break;
						}
					}
				}

			}
			Bind();
		}

		#endregion
		
		#region save
		
		/// <summary>
		/// Returns false as soon as page validation fails at any of its checkpoints. Repeater edits
		/// are read against the cached list before the cache is cleared. GetChangedPermissions then
		/// compares them with freshly loaded stored permissions. The details control is saved
		/// before anything else because its SectionID, which may be new, is used below.
		/// </summary>
		public bool Save()
		{
			if(!Page.IsValid)
			{
				return false;
			}

			// get ammendments
			Hashtable ht = GetPermissionsFromRepeaters();

			// clear cache
			_sectionPermissions = null;

			// Get the ammendments to the true permissions object
			ArrayList alAmmendedPermissions = PermissionsGridUtility.GetChangedPermissions(SectionPermissions, ht);
			if(!Page.IsValid)
			{
				return false;
			}
			
			//save mod settings
			SectionDetails1.Save();
			if (!Page.IsValid)
			{
				return false;
			}
			SectionID = SectionDetails1.SectionID;
			


			if (MailingListTab.Visible && CSContext.Current.SiteSettings.EnableMailGateway)
			{
				MailingLists.GetMailingList(SectionDetails1.SectionID);
			
				// A new MailingList object carries the section, the chosen flag and the site
				// settings ID into UpdateMailingList.
				MailingList ml = new MailingList();
				ml.SectionID = SectionDetails1.SectionID;
				ml.IsMailingList = LEEnableMailingList.SelectedValue;
				ml.SettingsID = CSContext.Current.SiteSettings.SettingsID;
			
				if (Page.IsValid)
				{
					MailingLists.UpdateMailingList(ml);
				}
				else
				{
					return false;
				}

			}

			//I need to clear the cach at this point in order to get a fresher lookup.
			Weblogs.GetWeblogs(true, false, true);
			// Each amended permission is stamped as a Weblog permission of the saved section
			// before it is written.
			foreach(PermissionBase pb in alAmmendedPermissions)
			{
				pb.ApplicationType = ApplicationType.Weblog;
				pb.SectionID = SectionDetails1.SectionID;
				Permissions.UpdatePermission(pb);
			}
			return true;
		}

		private Hashtable GetPermissionsFromRepeaters()
		{
			// Keyed by RoleID and seeded with every section permission, then overlaid with the
			// repeater's values; Hashtable.Add throws if two entries share a RoleID.
			Hashtable ht = new Hashtable();
			foreach(PermissionBase pb in SectionPermissions)
			{
				ht.Add(pb.RoleID, pb);
			}

			if(PermissionList != null)
			{
				ht = PermissionsGridUtility.GetRepeaterPermissions(PermissionList.Items, _validPermissions, ht);
			}
			return ht;
		}
		
		
		#endregion

		private ArrayList GetAssignedFeeds()
		{
			ArrayList al = RollerBlogFeeds.GetEnabledFeedsBySectionID(SectionID);
			return al;
		}

		private void Bind()
		{
			// bind the mirror feeds for each section
			ArrayList feeds = GetAssignedFeeds();
			// When the section has feeds, they are bound and the message names the blog. With
			// none, an existing section gets the not-existing message and hides the repeater, and
			// a new section hides the whole tab.
			if(feeds.Count > 0)
			{
				mirrorFeeds.DataSource = feeds;
				mirrorFeeds.DataBind();
				ExistingMessage.Text = string.Format(ResourceManager.GetString("CP_BlogAdmin_Feeds_Existing"),Weblogs.GetWeblog(SectionID).Name);
			}
			else
			{
				if(SectionID > 0)
				{
					ExistingMessage.Text = string.Format(ResourceManager.GetString("CP_BlogAdmin_Feeds_NotExisting"),Weblogs.GetWeblog(SectionID).Name);
					mirrorFeeds.Visible = false;
				}
				else
				{
					MirrorFeedsTab.Visible = false;	
				}
				
			}

			if(PermissionList != null)
			{
				PermissionList.DataSource = ChangedPermissions;
				PermissionList.DataBind();
			}
			if(UnchangedPermissionsList != null)
			{
				UnchangedPermissionsList.DataSource = UnchangedPermissions;
				UnchangedPermissionsList.DataBind();

				// The dropdown and Add button are hidden once every role is already customised.
				UnchangedPermissionsList.Visible = (UnchangedPermissions.Count != 0);
				if(AddUserPermissionButton != null)
				{
					AddUserPermissionButton.Visible = (UnchangedPermissions.Count != 0);
				}
			}

		}

		private void DeleteFeed()
		{
			// UrlID defaults to -1 when the query string lacks it.
			int UrlID = context.GetIntFromQueryString("UrlID",-1);
			RollerBlogFeeds.DeleteFeed(new RollerBlogFeed{SectionId = SectionID, UrlId = UrlID});
		}
	}
}
