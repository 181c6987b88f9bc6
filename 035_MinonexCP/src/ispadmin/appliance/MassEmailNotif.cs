/*
 * Page for sending one email message to selected resellers and organization administrators.
 * RenderForm builds a MassEmailTemplateForm and routes its Command event to Form_Action_Handler.
 * The form's OnInit fills listboxes with "email[name]" entries and adds the sender, subject and
 * body fields. On "send", the handler reloads the reseller and site lists and calls mysendMail.
 * mysendMail reads the form, requires at least one selected entry, sends one mail per selected
 * entry and redirects back to the page.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib.UI;
using Minonex.CP.Lib;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.WVH.Interfaces;
using Minonex.WVH.Interfaces.ResellerPackage;
using Minonex.WVH.SystemSetup.DbSettings;
using Minonex.WVH.SystemSetup.Skins;
using Minonex.Controls;
using Minonex.WVH.WebLib.URI;
using Minonex.Lib.WVH;

namespace Minonex.CP.ispadmin.appliance {
    /// <summary>
    /// This webpage sends a mail message to the selected resellers and organization administrators.
    /// </summary>
    
    public class MassEmail_Notifn : ISPAdminPage {
        /// <summary>
        /// Created in RenderForm. mysendMail reads the sender, subject, body and listbox selections
        /// from it.
        /// </summary>
        private MassEmailTemplateForm m_MassEmailTemplateForm;
		/// <summary>
		/// Set by Form_Action_Handler before mysendMail runs, because mysendMail reads totalCount
		/// from both lists.
		/// </summary>
		private ResellerDataList rList;
		private SiteInfoList adminList;
		/// <summary>
		/// Selected-recipient collections. mysendMail uses the part of each item's text before the
		/// first '[' as the address.
		/// </summary>
		private ListItemCollection	resadminusers;
		private ListItemCollection	orgadminusers;
		private string subject;
		private string fromAddress;
		private string data;
		
		// To get the list of resellers
		public ResellerDataList getreserllerlist( SearchObject s)
		{
			IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
			rList = conn.GetResellerDataList(s);
			return rList;
		}

		// To get the list of Organization Admin 
		public SiteInfoList getadminlist( SearchObject s)
		{
			IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
			adminList = conn.GetSiteInfoList(s,false);		
			return adminList;
		}	
		
		// To send the mail message
        public void mysendMail() 
		{
			Hashtable emailHash = (Hashtable)m_MassEmailTemplateForm.GetFormProperties();
			resadminusers = new ListItemCollection();
			string[] strlist=null;
			bool blnRes = false;
			bool blnOrg = false;	
			orgadminusers = new ListItemCollection();
			// Selections are only checked when at least one reseller or organization exists. With
			// neither, both collections stay empty, nothing is sent and the page only redirects.
			if( rList.totalCount > 0 || adminList.totalCount > 0)
			{
				
				subject = (string)emailHash[ "subject" ];
				fromAddress = (string)emailHash[ "fromAddress" ];
				data = (string)emailHash[ "data" ];

				if(emailHash.Contains("resellerEmailUsers" ))
				{
					resadminusers = (ListItemCollection)emailHash[ "resellerEmailUsers" ];
				}
				if(emailHash.Contains( "EmailUsers" ))
				{
					orgadminusers = (ListItemCollection)emailHash[ "EmailUsers" ];
				}
	
				for( int i = 0; i < resadminusers.Count; i++ )
				{
					if( resadminusers[i].Selected )
					{
						blnRes = true;
					}
				}
				for( int j = 0; j < orgadminusers.Count; j++ )
				{
					if( orgadminusers[j].Selected )
					{
						blnOrg = true;
					}
				}
				// Thrown when no item in either list is selected. Form_Action_Handler catches it
				// and shows the message as a page error.
				if(!blnRes && !blnOrg)
				throw new Exception( "Select atleast one email address" );
			}
		
			if( resadminusers.Count > 0 )
			{
				for( int i = 0; i < resadminusers.Count; i++ )
				{
					System.Text.StringBuilder item= new System.Text.StringBuilder(resadminusers[i].Text);
					
					string itemstring=item.ToString(0,item.Length);
					strlist=itemstring.Split(new Char[] {'['},2);	
				    if(resadminusers[i].Selected )
					{
						// The mail encoding is fetched from the provisioning engine before each
						// send. Each selected entry gets its own SendMail with the same sender,
						// subject and body.
						IProvEngine provEngine= ConnectionManager.CurrentProvEngine ();
						string encType= provEngine.GetEncodingTypeForSendmail();
						SendMail mail=new SendMail(fromAddress,strlist[0].ToString(),subject,data,encType);
						mail.Send();	
					}
				}
			}
			// This loop is gated on the form holding an "EmailUsers" entry, not on the count. When
			// there are no organizations, orgadminusers is empty and the loop does nothing.
			if( emailHash.Contains( "EmailUsers" ) )
			{
				for( int i = 0; i < orgadminusers.Count; i++ )
				{
					System.Text.StringBuilder item= new System.Text.StringBuilder(orgadminusers[i].Text);
					string itemstring=item.ToString(0,item.Length);
					strlist=itemstring.Split(new Char[] {'['},2);	
					if(orgadminusers[i].Selected )
					{
						IProvEngine provEngine= ConnectionManager.CurrentProvEngine ();
						string encType= provEngine.GetEncodingTypeForSendmail();
						SendMail mail=new SendMail(fromAddress,strlist[0].ToString(),subject,data,encType);
						mail.Send();	
					}
				}
			}
			// Reached only after every selected mail has been sent. An exception from any send
			// leaves this method early and goes to the handler's catch.
			this.Context.Response.Redirect( "massemail_notifn.aspx" );
		}
		
		private void Form_Action_Handler( Object sender,  CommandEventArgs e )
		{
			// Both lists are fetched with empty SearchObjects for every command, so mysendMail
			// sees the current totals.
			SearchObject resellerSearchObj=new SearchObject();
			rList = getreserllerlist(resellerSearchObj);
			SearchObject adminSearchObj=new SearchObject();
			adminList = getadminlist(adminSearchObj);
			switch( e.CommandName )
			{ 
				case "reset":
				{
					// Redirect with false does not end the response, so the return is what skips
					// the rest of the handler.
					Response.Redirect( "massemail_notifn.aspx", false );
					return;
				}
				case "send":
				{
					try
					{
						// Sending runs only when the page validators pass, such as those on the
						// required sender and subject rows.
						if( Page.IsValid )
						{	
							mysendMail();
						}
					}
					catch (Exception ex)
					{
						// Any failure, including the no-selection exception, becomes an error
						// message on the page instead of propagating.
						SetErrorMessage(ex.Message);
					}
					
				}
				break;
			}
			
		}

        public override void RenderForm()
		{
			Globals.LoginLevelData["AdminName"] = "";
			// Create a HTML object
			Html html = new Html();
			m_MassEmailTemplateForm = new MassEmailTemplateForm() ;
			// The form's buttons raise Command with the name "send" or "reset", which
			// Form_Action_Handler handles.
			m_MassEmailTemplateForm.Command += new CommandEventHandler( Form_Action_Handler );
			m_MassEmailTemplateForm.Mode = FormTableMode.New;

			HelpId="appliance_sending_mass_email";
			html += m_MassEmailTemplateForm;
			SetHtml( html );
		}
	}

	public class MassEmailTemplateForm : FormTable 
	{
		private ListItemCollection resellersName;
		private ListItemCollection orgadminName;
		
		protected override void OnInit( EventArgs e )
		{
			Title = _("MSGID_109B7CD0");

			// Created up front so rList is not null when non-ISP users skip the reseller fetch,
			// because later code still reads its totalCount.
			ResellerDataList rList=new ResellerDataList();

			// Get reseller list only if the person is an ISP
			IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
			SearchObject resellerSearchObj=new SearchObject();
			if(Globals.IsISP)
			{
				rList = conn.GetResellerDataList(resellerSearchObj);
			}
			SearchObject adminSearchObj=new SearchObject();
			SiteInfoList adminList = conn.GetSiteInfoList(adminSearchObj,false);

			if(Globals.IsISP)
			{
				if( rList.totalCount > 0 )
				{
					Rows.Add( new SubtitleRow( _("MSGID_314292C5") ) );
					resellersName = new ListItemCollection();
					for(int i=0;i<rList.totalCount;i++ )
					{
						System.Text.StringBuilder item= new System.Text.StringBuilder(((OUData)rList.resellers[i]).ContactEmail);
						item.Append("[");
						item.Append(((OUData)rList.resellers[i]).Name);
						item.Append("]");
						resellersName.Add(item.ToString());
					}

					//// Attach the full list of resellers.
					ListboxRow listBox = new ListboxRow( "resellerEmailUsers", "Email Users" );
					for( int i=0; i<resellersName.Count ; i++ )
					{
						// Each item is added with its list position as a string, starting at "0".
						listBox.AddItem( i.ToString(), resellersName[ i ].Text );
					}
					Rows.Add( listBox );	
				}
				else
				{
					Rows.Add( new SubtitleRow( _("MSGID_8A79DCC")  ) );
				}
			}	

			// Organization administrators are listed for all users, unlike resellers, which are
			// listed only for ISP users.
			if( adminList.totalCount > 0 )
			{
				Rows.Add( new SubtitleRow( _("MSGID_270F9C48") ) );

				//// Attach the full list of organization administrators.
				ListboxRow orglistBox = new ListboxRow( "EmailUsers", "Email Users" );
				orgadminName = new ListItemCollection();
				
				for(int i=0;i<adminList.totalCount;i++ )
				{
					System.Text.StringBuilder item= new System.Text.StringBuilder(((OUData)adminList.sites[i].Site).ContactEmail);
					item.Append("[");
					item.Append(((OUData)adminList.sites[i].Site).Name);
					item.Append("]");
					orgadminName.Add(item.ToString());
				}
			
				for( int i=0; i<orgadminName.Count ; i++ )
				{
					orglistBox.AddItem( i.ToString(), orgadminName[ i ].Text );
				}
				Rows.Add( orglistBox );	
			}
			else
			{
				Rows.Add( new SubtitleRow( _("MSGID_9EEF9EE")  ) );
			}
			Rows.Add( new SubtitleRow( "" ) );
			// The sender, subject and body rows are added only when at least one recipient exists.
			if((rList.totalCount > 0)||(adminList.totalCount > 0))
			{
				EmailRow r = new EmailRow( "fromAddress", _("MSGID_3801B606"), FormTableFlags.Required );
				r.InputWidth = Unit.Point( 150 );
				Rows.Add( r ); 
			
				TextBoxRow sub = new TextBoxRow( "subject", _("MSGID_4B25662"), FormTableFlags.Required);
				sub.InputWidth = Unit.Point( 150 );
				Rows.Add( sub ); 
				
				TextAreaRow area = new TextAreaRow( "data", _("MSGID_510"));
				area.Rows = 12;
				area.TextWidth = 80;
				Rows.Add( area );
			}
		}

		protected override void RenderButtons (Table table)
		{
			// A "subject" control exists only if OnInit added the message rows. So with no
			// recipients, no Send or Reset button is added.
			Control subject = FindControl ("subject");
			if (subject != null)
			{
				AddButton ("send", _("MSGID_28D25EE0"), true);
				AddButton ("reset", _("MSGID_39992A27"), false);
			}
			base.RenderButtons (table);
		}
	}


}
