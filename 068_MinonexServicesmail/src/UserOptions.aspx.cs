/*
 * Builds the per-user mail options form, showing checkboxes only for the features the service
 * configuration enables: web access, forwards and autoresponders. As in the service options form,
 * the three Prepare*Form methods build one table in different modes and add it as the first child
 * control. GetData and SetData then read from and write to that table.
 */
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Minonex.CP.Lib;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.Validation;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using static Minonex.WVH.ServiceFrontendPlugin.ContextObject;

namespace Minonex.Services.mail
{
	public class UserOptions : ServiceComponentForm 
	{
		private mailVSCConfig _config;

		public UserOptions(ServiceComponentForm.Modes mode)
			: base(mode) {}

		/// <summary>
		/// PrepareFormTable reads _config, so any form that gets prepared needs this constructor
		/// rather than the one without a configuration.
		/// </summary>
		public UserOptions(ServiceComponentForm.Modes mode, mailVSCConfig config)
			: base(mode) { _config = config; }


		public override string ServiceComponentName 
                { 
			get {return CommonDefinitions.LongName;}
                }

        public override ServiceComponentID ServiceComponentID 
                {            
			get {
				return new ServiceComponentID (CommonDefinitions.ComponentName, CommonDefinitions.ComponentVersion);
			}
                }

		protected override void PrepareAddForm()
		{
			FormTable formTable = PrepareFormTable();
			formTable.Mode = FormTable.FormTableMode.Add;
			Controls.Add(formTable);
		}

		protected override void PrepareEditForm()
		{
			FormTable formTable = PrepareFormTable();
			formTable.Mode = FormTable.FormTableMode.Edit;
			Controls.Add(formTable);
		}

		protected override void PrepareOverviewForm()
		{
			FormTable formTable = PrepareFormTable();
			formTable.Mode = FormTable.FormTableMode.Readonly;
			Controls.Add(formTable);
		}

		private FormTable PrepareFormTable ()
		{
			FormTable FTbl = new FormTable ();
			FTbl.HasButtons = false;

			FTbl.Rows.Add (new SubtitleRow(_("MSGID_MAIL_2141383B")));

			// A row is added only if the matching service-level switch is on. With all three off,
			// the table holds just the subtitle.
			if (_config.EnableWebAccess) {
				FTbl.Rows.Add (new CheckBoxRow ("UserEnableWebAccess", _("MSGID_MAIL_396756C2"), Globals.LoginLevelData ["IconPath"].ToString()));
			}

			if (_config.EnableForwards) {
				FTbl.Rows.Add (new CheckBoxRow ("UserEnableForwards", _("MSGID_MAIL_D8111C"), Globals.LoginLevelData ["IconPath"].ToString()));
			}

			if (_config.EnableAutoresponders) {
				FTbl.Rows.Add (new CheckBoxRow ("UserEnableAutoresponders", _("MSGID_MAIL_8AE22BA"), Globals.LoginLevelData ["IconPath"].ToString()));
			}

			return FTbl;
		}

		protected override IDictionary GetData()
		{
			FormTable FTbl = (FormTable) Controls [0];
			return FTbl.GetFormProperties ();
		}

		protected override void SetData(IDictionary prop)
		{
			FormTable FTbl = (FormTable) Controls [0];
			FTbl.SetFormProperties (prop);
		}

		public override IDictionary LoadDefaultData()
		{
			// The defaults cover all three keys even when some rows are hidden by the
			// configuration.
			Hashtable prop = new Hashtable ();
			prop ["UserEnableWebAccess"] = true;
			prop ["UserEnableForwards"] = true;
			prop ["UserEnableAutoresponders"] = true;
			return prop;
		}
	}
}
