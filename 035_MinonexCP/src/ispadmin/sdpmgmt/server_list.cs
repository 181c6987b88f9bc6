/*
 * Page that lists system servers in a fliplist and carries out the reboot, suspend and resume
 * commands the list raises. RenderForm builds the list and its data source only when
 * RequireRole(SecondaryLoginRole.Full) passes, and subscribes Action_Command to the list's Command
 * event; otherwise the page gets empty HTML. Action_Command reads the server key from the command
 * argument and calls the matching method on the current provisioning engine. Any failure is
 * reported through SetErrorMessage instead of propagating. After a suspend or resume, the list's
 * cache is invalidated through the list field that RenderForm set.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Common;
using Minonex.WVH;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.sdpmgmt
{
    public class server_list : ISPAdminPage
    {
        /// <summary>
        /// Assigned in RenderForm; Action_Command relies on it in the suspend and resume cases.
        /// </summary>
        private SystemServersFliplist list;

        private void Page_Load(Object sender, EventArgs e)
        {
        }

        //
        // Following function takes care of action specified in the action args
        // For the given system server key.
        // 
        protected void Action_Command(object sender, CommandEventArgs e)
        {
            // Convert.ToInt32 turns a null argument into 0 and throws FormatException for
            // non-numeric text, before any case runs.
            int ss_key = Convert.ToInt32(e.CommandArgument);

            switch (e.CommandName)
            {
                case "reboot":
                {
                    try
                    {
                        IProvEngine prvEngine = 
                            (IProvEngine)ConnectionManager.CurrentProvEngine();
                        SystemServerKey ssKey = 
                            new SystemServerKey(ss_key);
                        prvEngine.RebootSystemServer(ssKey);
                    }
                    catch (Exception exception)
                    {
                        SetErrorMessage(_("MSGID_440"), exception);
                    }

                    break;
                }

                // Each command name carries its direction after the question mark, so suspend and
                // resume arrive as two separate names.
                case "suspendresume?suspend":
                {
                    try
                    {
                        IProvEngine provEngine =
                            (IProvEngine)ConnectionManager.CurrentProvEngine();
                        SystemServerKey sKey =
                            new SystemServerKey(ss_key);
                        provEngine.SuspendSystemServer(sKey);
                    }
                    catch (Exception exception)
                    {
                        SetErrorMessage(_("MSGID_135"), exception);
                    }
                    // Sits outside the try, so the cache is invalidated even when the suspend call
                    // failed.
                    list.InvalidateCache();

                    break;
                }

                case "suspendresume?resume":
                {
                    try
                    {
                        IProvEngine provEngine =
                            (IProvEngine)ConnectionManager.CurrentProvEngine();
                        SystemServerKey sKey =
                            new SystemServerKey(ss_key);
                        provEngine.ResumeSystemServer(sKey);
                    }
                    catch (Exception exception)
                    {
                        SetErrorMessage(_("MSGID_1165"), exception);
                    }
                    // Same as for suspend: runs whether or not the resume call succeeded.
                    list.InvalidateCache();
                    break;
                }

                default:
                {
                    // Any command name not matched above gets this generic message.
                    SetErrorMessage(_("MSGID_591"));
                    break;
                }

            }
        }

        public override void RenderForm()
        {
            Html htmlCode = new Html();

            // performs security check for customercare people
            if (RequireRole(SecondaryLoginRole.Full))
            {
                list = 
                    new SystemServersFliplist();

                HelpId = "sdm_system_servers";
                list.DataSource = new SystemServersDataSource();

                list.Command += new CommandEventHandler(Action_Command);

                htmlCode += list;
            }
            
            // Called in both branches, so a failed role check still sets the page content, only
            // empty.
            SetHtml(htmlCode);
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new EventHandler(Page_Load);
        }
        #endregion

    }
}
