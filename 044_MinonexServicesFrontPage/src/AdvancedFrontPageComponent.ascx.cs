/*
 * Builds the settings form that a service component host shows when adding, editing or viewing the
 * FrontPage options: authoring, HTTPS requirement, and mail reply-to, sender and SMTP host. Each
 * Prepare*Form override builds a fresh form table through PrepareFormTable, sets its mode and adds
 * it as the first child control. GetData and SetData then reach that table as Controls[0], so one
 * of the Prepare methods must run before either of them. LoadDefaultData supplies starting values
 * under the same five keys the rows use.
 */
using Minonex.CP.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH.ServiceFrontendPlugin;
using System.Collections;
using System.Web.UI;

namespace Minonex.Services.FrontPage
{
	public class AdvancedFrontPageComponent : ServiceComponentForm 
	{
        /// <summary>
        /// Set in the constructor and read by PrepareFormTable to decide whether the mail fields
        /// are shown as links or as input rows.
        /// </summary>
        public ContextObject.Operation InvocationContext; 

		public AdvancedFrontPageComponent(Minonex.WVH.ServiceFrontendPlugin.ServiceComponentForm.Modes mode, ContextObject.Operation InvocationContext) : base(mode)
		{
			this.InvocationContext = InvocationContext; 
		}
		
		public override string ServiceComponentName
		{
			get
			{
				// Localizes the combined string, for example the long name followed by ":2.0.0".
				return _(CommonDefinitions.LongName + ":" + CommonDefinitions.ComponentVersion);
			}
		}

		public override Minonex.WVH.ServiceComponentID ServiceComponentID
		{
			get
			{
				return CommonDefinitions.ServiceComponentID;
			}
		}

		protected override void PrepareAddForm()
		{
			Minonex.Lib.UI.FormTable.FormTable generalSettings = PrepareFormTable();
			generalSettings.Mode = FormTableMode.Add;
			Controls.Add(generalSettings);
		}
		protected override void PrepareEditForm()
		{
			Minonex.Lib.UI.FormTable.FormTable generalSettings = PrepareFormTable();
			generalSettings.Mode = FormTableMode.Edit;
			Controls.Add(generalSettings);
		}

		protected override void PrepareOverviewForm()
		{
			Minonex.Lib.UI.FormTable.FormTable generalSettings = PrepareFormTable();
			generalSettings.Mode = FormTableMode.View;
			Controls.Add(generalSettings);
		}

		protected override IDictionary GetData()
		{
			// Relies on the form table being the first child control, as the Prepare*Form methods
			// add it; with no controls added, this index throws.
			Minonex.Lib.UI.FormTable.FormTable generalSettings = (Minonex.Lib.UI.FormTable.FormTable)Controls[0];
			return generalSettings.GetFormProperties();
		}
		
		protected override void SetData(IDictionary prop)
		{
			Minonex.Lib.UI.FormTable.FormTable generalSettings = (Minonex.Lib.UI.FormTable.FormTable)Controls[0];
			generalSettings.SetFormProperties(prop);
		}

		private Minonex.Lib.UI.FormTable.FormTable PrepareFormTable()
		{
			Minonex.Lib.UI.FormTable.FormTable generalSettings = new Minonex.Lib.UI.FormTable.FormTable();
			generalSettings.HasButtons = false;
			generalSettings.Rows.Add(new SubtitleRow(_("MSGID_WVH_D4930A6")));

			Minonex.Lib.UI.FormTable.CheckBoxRow enableAuthoring = new Minonex.Lib.UI.FormTable.CheckBoxRow("EnableAuthoring", _("MSGID_WVH_2D2CB2B4"), Globals.LoginLevelData["IconPath"].ToString());
			generalSettings.Rows.Add(enableAuthoring);
			Minonex.Lib.UI.FormTable.CheckBoxRow HTTPSRequired = new Minonex.Lib.UI.FormTable.CheckBoxRow("RequireSSL", _("MSGID_WVH_3999A15C"), Globals.LoginLevelData["IconPath"].ToString());
			generalSettings.Rows.Add(HTTPSRequired);
			// In View and Modify contexts the three mail settings appear as hyperlink rows. Any
			// other context gets email and SMTP input rows under the same keys, so the form
			// properties carry the same names either way.
			if(InvocationContext == ContextObject.Operation.View || InvocationContext == ContextObject.Operation.Modify)
			{
				Minonex.Lib.UI.FormTable.HyperLinkRow MailReplyTo = new Minonex.Lib.UI.FormTable.HyperLinkRow("MailReplyTo", _("MSGID_WVH_3E6D7ED"));
				generalSettings.Rows.Add(MailReplyTo);
				Minonex.Lib.UI.FormTable.HyperLinkRow MailSender = new Minonex.Lib.UI.FormTable.HyperLinkRow("MailSender", _("MSGID_WVH_2704E678"));
				generalSettings.Rows.Add(MailSender);
				Minonex.Lib.UI.FormTable.HyperLinkRow SMTPHost = new Minonex.Lib.UI.FormTable.HyperLinkRow("SMTPHost", _("MSGID_WVH_20A62789"));
				generalSettings.Rows.Add(SMTPHost);
			}
			else
			{
				Minonex.Lib.UI.FormTable.TextBoxRow MailReplyTo = new Minonex.Lib.UI.FormTable.EmailRow("MailReplyTo", _("MSGID_WVH_3E6D7ED"));
				generalSettings.Rows.Add(MailReplyTo);
				Minonex.Lib.UI.FormTable.TextBoxRow MailSender = new Minonex.Lib.UI.FormTable.EmailRow("MailSender", _("MSGID_WVH_2704E678"));
				generalSettings.Rows.Add(MailSender);
				SMTPEmailrow SMTPHost = new SMTPEmailrow("SMTPHost", _("MSGID_WVH_20A62789"));
				generalSettings.Rows.Add(SMTPHost);
			}
			return generalSettings;
		}
		
		public override IDictionary LoadDefaultData()
		{
			// These keys match the row names in PrepareFormTable; authoring starts enabled, HTTPS
			// starts not required, and the mail fields start empty.
			Hashtable hashTable = new Hashtable(); 
			hashTable["EnableAuthoring"] = true; 
			hashTable["RequireSSL"]		 = false; 
			hashTable["MailReplyTo"]		 = "";		 
			hashTable["MailSender"]		 = ""; 
			hashTable["SMTPHost"]	     = "";		 
			return hashTable; 
		}
	}
}
