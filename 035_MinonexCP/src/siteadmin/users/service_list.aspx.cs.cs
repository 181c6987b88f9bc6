/*
 * service_list shows the services attached to the user being edited. RenderCanvas shows either a
 * notice, when that user is the site's main administrator, or a ServiceList fliplist fed by
 * SvcsListData. Action_Command stores the chosen service id in
 * Globals.LoginLevelData["serviceID"], then redirects to the overview or edit page or starts an
 * asynchronous removal. edit_password_hint loads the working user's hint form on the first
 * request. On "save" it stores the hint and mails a notice to the form's alternate address, sent
 * from the parent OU's contact email.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Action = Minonex.Lib.UI.Fliplist.Action;

using Minonex.Win32;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Pages;
using Minonex.CP.Lib.UI;
using Minonex.CP.Lib.UI.Fliplist;
using Minonex.CP.Lib.UI.Controls;
using Minonex.CP.Lib.UI.FormTable;
using Minonex.CP.CommonPages;
using Minonex.CP.domains;

using Minonex.CP.control;
using Minonex.CP.services;
using Minonex.Lib;
using Minonex.Lib.CP;
using Minonex.Lib.NLib;

using Minonex.WVH;
using Minonex.CP.siteadmin;
using Minonex.CP.Lib.Resources;

using Minonex.CP.siteadmin.users;


namespace Minonex.CP.siteadmin.users
{
	public class service_list : UserPage
	{
		/// <summary>
		/// Assigned only in the non-admin branch of RenderCanvas, so it stays null when the notice
		/// is shown.
		/// </summary>
		private ServiceList list;
		protected override void RenderCanvas()
		{
			Html html = new Html();
			SiteInfo siteinfo = (SiteInfo)Globals.LoginLevelData["WorkingSiteInfo"];

			// The site's main administrator gets plain text instead of the list, so no add link or
			// remove action is offered for that account.
			if(UserInfo.User.UserName==((SiteData)siteinfo.Site).AdminUserName)
			{
				Label title = new Label();

				// The escaped "\\" puts a single literal backslash into the text.
				title.Text="Services cannot be added\\removed to the main administrator of the site. You can only add them to other administrators or other users.";
				title.CssClass = "text-normal";
			
				html +=title;
				html +=HtmlUtil.nbsp();
			}
			else
			{
				list = new ServiceList();

				HelpId = "services_page_for_users";
		
				// The data source reads UserInfo.Services when it is constructed, so rows reflect
				// the user's services at render time.
				list.DataSource = new SvcsListData(UserInfo); 		
				list.Command += new CommandEventHandler(Action_Command);
				list.GlobalActions.Add(new ToolbarLink(_("MSGID_95"), "add_svcs.aspx"));

				html += list;
			}
			SetHtml (html);
		}
		protected void Action_Command (object sender, CommandEventArgs e)
		{
			// Convert.ToInt32 throws FormatException on a non-numeric argument and returns 0 for
			// null.
			int serviceid = Convert.ToInt32 (e.CommandArgument);

			// Stored before the switch so the target pages can read the selected service; this
			// happens for every command name, including ones the switch ignores.
			Globals.LoginLevelData ["serviceID"] = serviceid;

			switch (e.CommandName)
			{
				case "overview":
				Response.Redirect("service_overview.aspx?returnTo=service_list.aspx");
				break;

				case "edit":
				Response.Redirect("service_edit.aspx?returnTo=service_list.aspx");
					break;

				
				case "remove":
					try
					{						
						RemoveService(serviceid);						
						// Passing false lets the request continue instead of aborting the thread,
						// so the catch below is not entered by the redirect itself.
						Response.Redirect ("service_list.aspx", false);
					}
					catch (Exception ex)
					{
						// Any failure in the lookup or the removal call is reported on this page
						// instead of redirecting.
						SetErrorMessage (_("MSGID_393"), ex);
					}						
					break;
			}		
		}

		
		private void RemoveService(int serviceid)
		{	
			VirtualServiceUserKey vsuk = null;
			// Takes the first attached service whose ServiceID matches; for example, serviceid 7
			// picks the entry with ServiceID.ID 7 and uses its per-user key.
			foreach(VirtualServiceUserInfo vinfo in UserInfo.Services)
				if(vinfo.User.ServiceID.ID == serviceid)
				{
					vsuk = vinfo.User.VirtualServiceUserID;
					break;
				}

		

			// A service id not attached to this user raises InternalErrorException, which
			// Action_Command turns into a page error.
			if(null == vsuk)
				throw new InternalErrorException("RemoveService() got an invalid serviceid");			

		 

			// Removal runs asynchronously; the returned id and this page's name go to the status
			// page so it can come back here.
			string asyncid = ProvEngine.AsyncUserRemoveServices(UserInfo.User.UserID, new VirtualServiceUserKey[] { vsuk});
			ISPAdminGlobals.RedirectToAsyncStatusPage (asyncid, "service_list.aspx");		
					
				
		}


        /********************** ServesList Fliplist Data Table class ***********************/
        public class SvcsListData : DataSource
        {		
			private VirtualServiceUserInfo[] m_editServiceList;
			private UserInfo userinfo;


			public SvcsListData(UserInfo uinfo)
			{
				userinfo = uinfo;				
				m_editServiceList = userinfo.Services;						
			}
			
            protected override DataView GetData()
            {
                DataTable dt = new DataTable ("Fliplist Data Table");

                dt.Columns.Add (new DataColumn ("uid", typeof(int)));

                dt.Columns.Add(new DataColumn("ServiceName", typeof(string)));
                dt.Columns.Add(new DataColumn("ServiceVersion", typeof(string)));
                dt.Columns.Add(new DataColumn("ServiceID", typeof(int)));
				
				// uid is the row index: three services get uid 0, 1 and 2, while ServiceID holds
				// each service's real id. An empty Services array yields an empty table.
				for(int cntr = 0; cntr < m_editServiceList.Length; cntr++)
				{
				
					VirtualServiceUserInfo vinfo = m_editServiceList[cntr];
					DataRow svcRow = dt.NewRow();
					
						svcRow["uid"] = cntr;
						svcRow["ServiceName"] = _(vinfo.User.ServiceDisplayName);
						svcRow["ServiceVersion"] = vinfo.User.ServiceVersion;
						svcRow["ServiceID"] = vinfo.User.ServiceID.ID;
						dt.Rows.Add(svcRow);
				}
			
				return dt.DefaultView;
			}

            private ServiceInfo[] Services
            {
                get
                {
                    ServiceInfo[] sinfos = null;
                    sinfos = ServiceHelper.GetActiveServices();
                    return sinfos;
                }
            } //Services
        }
	}


	public class ServiceList : Fliplist
	{
		public ServiceList () {}
		
		protected override void OnInit(EventArgs e)
		{
			ID = "services";
			Title = _("MSGID_23");

			AddColumn("ServiceName", _("MSGID_980"));
			AddColumn("ServiceVersion", _("MSGID_537"));

			ActionsColumn actionsColumn = new ActionsColumn ("ServiceID", _("MSGID_892"));
			actionsColumn.Actions += Action.Overview;     
			actionsColumn.Actions += Action.Edit;		
			// Rows offer Remove only when Globals.HasServices is true; otherwise they offer only
			// overview and edit.
			if (Globals.HasServices) actionsColumn.Actions += Action.Remove;

			actionsColumn.Command += new CommandEventHandler(this.ParentCommandHandler);	
			actionsColumn.ItemStyle.Width = new Unit(160, UnitType.Pixel);

			AddColumn(actionsColumn);
		}		
	}


	/*************************** Password HINT ***************************/
	public class edit_password_hint : SiteAdminPage
	{
		private	PasswordHintEditForm	 m_password_hint_form;		
		/// <summary>
		/// Fields do not survive a postback, so user is null again on each request and is worked
		/// out anew where needed.
		/// </summary>
		private String user = null;
		protected HtmlForm Form1;
		override protected void OnLoad(EventArgs e)
		{
			// Filled only on the first request, so a postback keeps the values the user typed.
			if(!Page.IsPostBack)
			{
				try
				{							
					// Run first so child controls exist before the form is loaded.
					EnsureChildControls();

					IProvEngineConn conn = ConnectionManager.CurrentProvEngine();					

					if(user == null)
					{
						// Auto-login uses the site admin's name. Otherwise "@" plus WorkingDomain
						// is appended when a domain is set and the name has none; for example,
						// "user1" with domain "site1" gives "user1@site1".
						if(Globals.IsAutoLoggedIn)
							user = GetAdminUserName();
						else if(Globals.WorkingDomain != "" && !Globals.WorkingUsername.Contains("@"))
								user = Globals.WorkingUsername + "@" + Globals.WorkingDomain;
							 else
								user = Globals.WorkingUsername;
					}

					if(m_password_hint_form != null)
						m_password_hint_form.LoadForm (conn.GetUserInfo (new UserKey(user)));			

				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
		}
		
		public override void Action_Handler(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
            {
                case "cancel":					
					Response.Redirect(@"..\default.aspx");
                    break;

                case "save":
                    // When validation fails, nothing is saved and the page re-renders with its
                    // validator messages.
                    if(Page.IsValid)
                    {					
                        try
                        {				
                            Change_Password_Hint();							
                            Response.Redirect(@"..\default.aspx", false);
						}
                        catch (Exception ex)
                        {
							throw ex;
						}
                    }
                    break;
			}
		}
									
		private string GetAdminUserName()
		{
			IProvEngineConn conn = ConnectionManager.CurrentProvEngine();							
			SiteInfo siteinfo = (SiteInfo)Globals.LoginLevelData["WorkingSiteInfo"];
			SiteData sdata = (SiteData)siteinfo.Site;
			return sdata.AdminUserName;			
		}
		
		private void Change_Password_Hint()
		{
			try
			{	
				IProvEngineConn conn = ConnectionManager.CurrentProvEngine();					
				
				// Repeats OnLoad's name choice, because on a postback the field is null again.
				if(user == null)
				{
					if(Globals.IsAutoLoggedIn)
						user = GetAdminUserName();
					else if(Globals.WorkingDomain != "" && !Globals.WorkingUsername.Contains("@"))
						user = Globals.WorkingUsername + "@" + Globals.WorkingDomain;
					else
						user = Globals.WorkingUsername ;
				}				

				UserInfo updateUserInfo = m_password_hint_form.mapToPasswordHintInfo (conn.GetUserInfo (new UserKey(user)));
				
				// The hint is saved before the mail is built, so a later mail failure does not
				// undo the change.
				ConnectionManager.CurrentProvEngine().ChangePasswordHintData(updateUserInfo.User);

				OUKey userOUKey = new OUKey(updateUserInfo.User.OUID.ID);
				OUData userOUData = ConnectionManager.CurrentProvEngine().GetOUData(userOUKey);				

				// Looks up the user's OU and then that OU's parent; the parent's ContactEmail
				// becomes the sender address.
				OUKey parentOUKey = new OUKey(userOUData.ParentOUID.ID);
				OUData parentOUData = ConnectionManager.CurrentProvEngine().GetOUData(parentOUKey);				
				
	        	SendPasswordHintEditMail(updateUserInfo.User.FullName, parentOUData.ContactEmail);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		private void SendPasswordHintEditMail(string UserFullName, string FromAddress)
		{
			
			Minonex.Lib.WVH.SendMail	mailObj = null;
			string	ToAddress;
			string	Subject;
			string	MessageBody;
			
			try
			{
				
				// The recipient is the alternateEMail value the user entered on the form.
				ToAddress = m_password_hint_form.GetFormProperties()["alternateEMail"].ToString();				
			    //Build the subject line			
				Subject = string.Format("Password Hint details changed");

				//	Build the MessageBody
				MessageBody = string.Format("Dear {0}", UserFullName);
				MessageBody += Environment.NewLine;
				MessageBody += Environment.NewLine;
				MessageBody += string.Format("Kindly note the password security information has been updated for your account. Please logon to the system for further details.");
				MessageBody += Environment.NewLine;
				MessageBody += Environment.NewLine;
				MessageBody += "This is an auto generated mail and kindly do not reply back to this email. For further assistance, contact the administrator";				  				  
				MessageBody += Environment.NewLine;				

				MessageBody.Replace("\n","\r\n");

				mailObj = new Minonex.Lib.WVH.SendMail( FromAddress,
													  ToAddress,
													  Subject,
													  MessageBody,
													  null);
				mailObj.Send();
			}
			catch (MailSendingException e2)
			{		
				// A send failure is shown as a localized page error instead of propagating, so the
				// caller still redirects after a successful save; other exceptions propagate.
				string msg = _( Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage(e2.GetBaseException()) );

				SetErrorMessage( msg);				
				
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
		}
   	}	
}
