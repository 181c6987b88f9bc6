/*
 * Shows and runs a settings command whose type name comes from the Command query value. On load it
 * copies the command's OK and Cancel captions, title and message into the page. On an OK click it
 * runs the command's Action and then its CloseScript. Command() creates each command type by
 * reflection and caches the instance in a static table, so every later request with the same query
 * value reuses that one instance.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Settings {
    public class SettingsCommandPage : BaseSettingsPage  {

        protected Literal CommandMessage;
        protected System.Web.UI.WebControls.Button OK_Button;
        protected HtmlInputButton Cancel_Button;

        private void Page_Load(object sender, EventArgs e) {
            SettingsCommand command = Command();
            OK_Button.Text = command.OK;
            Cancel_Button.Value = command.Cancel;
            Head.AddTitle(command.Title, Context);

            CommandMessage.Text = command.Message(this);
        }

        /// <summary>
        /// Static, so it is shared by all requests and users of the application and lasts for the
        /// life of the AppDomain. Keys are the raw query strings, so two spellings of one type name
        /// give two cached instances.
        /// </summary>
        static readonly Hashtable commands = new Hashtable();

        static readonly string CommandKey = "Command";

        protected SettingsCommand Command() {
            // A missing key makes the indexer return null, which sends control into the creation
            // path.
            SettingsCommand command = commands[Request.QueryString[CommandKey]] as SettingsCommand;
            if (command == null) {
                // Type.GetType searches only the calling assembly and mscorlib unless the name is
                // assembly-qualified.
                Type t = Type.GetType(Request.QueryString[CommandKey]);
                if (t == null)
                    throw new Exception("Type " + Request.QueryString[CommandKey] + " does not exist");
                // Types not derived from SettingsCommand are rejected before any instance is
                // created.
                if (!typeof(SettingsCommand).IsAssignableFrom(t))
                    throw new Exception("Type " + t.Name + " is not an instance of SettingsCommand");
                command = Activator.CreateInstance(t) as SettingsCommand;
                if (command == null)
                    throw new Exception("Type " + t.Name + " is not an instance of SettingsCommand");

                // The instance is cached only after every check has passed, so a failed lookup is
                // retried on the next request.
                commands[Request.QueryString[CommandKey]] = command;
            }
            return command;
        }


        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.OK_Button.Click += new EventHandler(OK_Button_Click);
            this.Load += new EventHandler(Page_Load);
        }

		#endregion

        void OK_Button_Click(object sender, EventArgs e) {
            // On postback the same query value resolves to the cached instance that Page_Load
            // used.
            SettingsCommand command = Command();
            command.Action(this);
            command.CloseScript(this);
        }
    }
}
