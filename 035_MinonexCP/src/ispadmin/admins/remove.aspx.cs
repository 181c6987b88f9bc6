/*
 * Confirms and performs deletion of the administrator named by AdminName. RenderCanvas builds a
 * yes/no form and routes its Command event to Form_Action_Handler. On "no" the handler goes back
 * to ReturnUrl; on "yes" it deletes the admin through the provisioning engine and then goes to
 * list.aspx.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.DataBase;

namespace Minonex.CP.ispadmin.admins
{
        public class removemsg : AdminBasePage

        {
                
                protected override void InitializePageData()
                {
            if (!this.Page.IsPostBack)        
                    {
                this.EnsureChildControls();
            }
                }

                private removemsgForm m_removemsgForm;

                private void Form_Action_Handler(object sender, CommandEventArgs e)
                {
            switch (e.CommandName)
            {
	    case "no":
	                // Passing false to Redirect does not end the response, so no
	                // ThreadAbortException is raised and the break runs normally.
	                Response.Redirect(ReturnUrl.ToString(), false);
                        break;
	    case "yes":
						// The redirect to list.aspx runs only after DeleteAdminUser returns. If
						// the delete fails, the page stays and shows MSGID_903 together with the
						// exception.
						try{
					        IProvEngineConn proEngine = ProvEngine;
					        proEngine.DeleteAdminUser(new UserKey(AdminName));
					        Response.Redirect("list.aspx", false);
						} catch(Exception ex) {
							SetErrorMessage(_("MSGID_903"), ex);
						}
                        break;
                default:
                        break;  
            }
                        
                }



                protected override void RenderCanvas()
                {
                        
                        Html html = new Html();
                        m_removemsgForm = new removemsgForm();
                        this.HelpId = "removing_admins";
                        // Attaching the handler when the form is created lets the yes and no
                        // buttons reach Form_Action_Handler.
                        m_removemsgForm.Command += new CommandEventHandler(Form_Action_Handler);
                        html += m_removemsgForm;
                        SetHtml(html);
                }
        }

        public class removemsgForm: FormTable 
        {
                protected override void OnInit(EventArgs e)
                {
                        Title = _("MSGID_431");
                        Rows.Add(new SubtitleRow(_("MSGID_653")));
                        // The command names "yes" and "no" must match the case labels in
                        // Form_Action_Handler, or a click falls through to default and does
                        // nothing.
                        AddButton("yes", _("MSGID_650"), true);
                        AddButton("no", _("MSGID_284"), false);
                }
        }
} // namespace Minonex.CP.ispadmin.admins
