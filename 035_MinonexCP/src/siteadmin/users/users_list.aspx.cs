/*
 * Lists a site's users in a flip list and lets the admin act on them. RenderForm builds a
 * UserFlipList bound to UsersListData, adds the add and import toolbar links, and routes the
 * list's commands to AutoLoginHandler. That handler logs in as the chosen user and redirects to
 * the user admin area. UserFlipList defines the columns and the per-row actions, and UsersListData
 * decides whether a user has actions defined by its services.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.CP.Lib;
using Minonex.CP;
using Minonex.CP.services;
using Minonex.WVH;
using Minonex.WVH.Api;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.siteadmin.users
{
	/// <summary> List users</summary>
	public class users_list : SiteAdminPage
	{
		public override void
		RenderForm()
		{
			HelpId = "list_users";
			UserFlipList	div1	=	new UserFlipList();
			div1.DataSource = new UsersListData();
			div1.GlobalActions.Add((IToolbarItem) new ToolbarLink(_("MSGID_93"), "add_user.aspx"));
			if(Globals._HasServices())
				div1.GlobalActions.Add((IToolbarItem) new ToolbarLink(_("MSGID_94"), "import_users.aspx"));
			div1.Command += new CommandEventHandler(this.AutoLoginHandler);
			Html html = new Html();
			html += div1;
			SetHtml(html);
		}

		public void AutoLoginHandler(object sender,CommandEventArgs e)
		{
			try
			{
				// CommandArgument must be a boxed int user id; anything else throws
				// InvalidCastException and lands in the catch, as do lookup and login failures.
				int userid = (int) e.CommandArgument;
				UserKey userKey = new UserKey(userid);
				UserInfo user = ProvEngine.GetUserInfo(userKey);
				ConnectionManager.AutoLogin(user.User.UserName);
				// Passing false does not end the request, so no ThreadAbortException reaches the
				// catch and the rest of the page lifecycle still runs.
				Response.Redirect(Globals.UserAdminPath, false);
			}
			catch (Exception ex)
			{
				SetErrorMessage(_("MSGID_325"), ex);
			}
		}
	}	//	End of class
	
	class UserFlipList: Minonex.Lib.UI.Fliplist.Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			ID = "users";
			Title = _("MSGID_92");
			Filters.Values = Filter.BooleanFilter("Enabled", _("MSGID_992"), _("MSGID_283"));
			
			StatusColumn enabled = new StatusColumn("status", _("MSGID_261"), Globals.LoginLevelData["IconPath"].ToString());
			enabled.StatusOnToolTip = _("MSGID_992");
			enabled.StatusOffToolTip = _("MSGID_283");
			AddColumn(enabled);
				
			StatusColumn orgadmin = new StatusColumn("orgadmin", _("MSGID_1025"), Globals.LoginLevelData["IconPath"].ToString());
			orgadmin.ImageStatusOn = Globals.IconPath + "admin_user.gif";
			orgadmin.ImageStatusOff = Globals.IconPath + "blank.gif";
			orgadmin.StatusOnToolTip = _("MSGID_590");
			orgadmin.StatusOffToolTip = "";
			AddColumn(orgadmin);

			/* full name */
			HLinkColumn column2 = new HLinkColumn("FullName", _("MSGID_1035"));
			column2.DataNavigateUrlField = "userid";
			// Each row's userid fills {0}, so user 42 links to overview.aspx?userid=42; the user
			// name column below links the same way.
			column2.DataNavigateUrlFormatString = "overview.aspx?userid={0}";
			AddColumn(column2, true, true, false);
			
			HLinkColumn column3 = new HLinkColumn("username", _("MSGID_179"));
			column3.DataNavigateUrlField = "userid";
			column3.DataNavigateUrlFormatString = "overview.aspx?userid={0}";
			AddColumn(column3, true, true, false);

			if( Globals.HasServices )
			{
				IconsColumn icons = new IconsColumn("servicesicons", _("MSGID_23"));
				AddColumn(icons, false, false, false);
			}
			
			ActionsColumn actions = new ActionsColumn("userid");
			actions.Actions.Add(new ActionLink(ActionType.View, "overview.aspx?userid={0}"));
			actions.Actions.Add(new ActionLink(ActionType.Remove, "removemsg.aspx?userid={0}"));
			actions.Actions.Add(new ActionLink(ActionType.Edit, "edit_user.aspx?userid={0}"));

			// The service edit action is added only when Globals.HasServices is false, and it is
			// tied to the row's hasservice field through EnableDisplayField.
			if( ! Globals.HasServices )
			{
				ActionLink svc = new ActionLink("editsvc", _("MSGID_36"), "service_edit.aspx?userid={0}");
				svc.EnableDisplayField = "hasservice";
				actions.Actions.Add(svc);
			}
			
			/* custom container-defined actions */
			ActionLink userActions = new ActionLink(ActionType.Action, "user_actions.aspx?userid={0}");
			userActions.EnableDisplayField = "user_actions";
			userActions.Init("user_actions", _("MSGID_98"));
			actions.Actions.Add(userActions);
			actions.Actions.Add(new Minonex.Lib.UI.Fliplist.Action(ActionType.Separator));
			
			actions.diveInMessage = _("MSGID_288");
			actions.Command += new CommandEventHandler(this.ParentCommandHandler);
			AddColumn(actions);
		}

	}

	class UsersListData : Minonex.Lib.DBDataSource
	{
		/// <summary>
		/// Returns true at the first service option whose component user gives a non-null
		/// ParentActionURLs array. Options with no component user are skipped, and a user with no
		/// service options gives false.
		/// </summary>
		private bool hasUserActions(UserInfo userInfo)
		{
			bool ret = false;
			foreach (VirtualServiceComponentUserData vscui in userInfo.ServiceOptions)
			{
				IVirtualServiceComponentUser vscu = ServiceManager.GetVirtualServiceComponentUser( vscui );
				if( vscu == null )
					continue;
				// work around until we fix usermgmt api to return vsc data
				// needed for cohabitable cmd action invocation				
				vscu.VirtualServiceComponentData = Globals.GetSiteVSCData(((Key)vscui.VirtualServiceComponentID).ID );
				
				// The cast throws InvalidCastException if the component user does not implement
				// IParentActions; an empty but non-null array still counts as having actions.
				ShortcutLink[] links = ((IParentActions)vscu).ParentActionURLs;
				if( links != null )
				{
					ret = true;
					break;
				}
			}
			return ret;
		}
	}
}
