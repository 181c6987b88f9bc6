/*
 * Service component form for per-user FTP options. The add, edit and overview preparations all
 * build the same FormTable through PrepareFormTable, set a different mode and add it as a child
 * control. GetData and SetData read and write that table, and LoadDefaultData supplies starting
 * values for its check boxes. Which rows appear depends on the user isolation mode of the supplied
 * config and on appliance mode.
 */
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.WVH;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Summary description for UserOptions.
	/// </summary>
	public class UserOptions : ServiceComponentForm
	{
		private MSFTPVSCConfig	_config;
		
		public UserOptions(Modes mode) : base(mode)
		{
			
		}
		
		/// <summary>
		/// Only this constructor sets _config, which IsCustomUserIsolation reads whenever a form is
		/// prepared.
		/// </summary>
		public UserOptions(Modes mode, MSFTPVSCConfig VSCConfig) : this(mode)
		{
			_config = VSCConfig;
		}


		public override string ServiceComponentName
		{
			get
			{
				return _("MSGID_WVH_66E1CD6");
			}
		}
		
		public override ServiceComponentID ServiceComponentID
		{
			get
			{
				return new ServiceComponentID("msftpsvc", "1.0");
			}
		}
		
		protected override void PrepareAddForm()
		{
			FormTable ft = PrepareFormTable();
			ft.Mode = FormTableMode.Add;
			Controls.Add(ft);
		}
		
		protected override void PrepareEditForm()
		{
			FormTable ft = PrepareFormTable();
			ft.Mode = FormTableMode.Edit;
			Controls.Add(ft);
		}

		protected override void PrepareOverviewForm()
		{
			FormTable ft = PrepareFormTable();
			ft.Mode = FormTableMode.Overview;
			Controls.Add(ft);
		}

		private FormTable PrepareFormTable()
		{
			FormTable ft = new FormTable(); 
		
			ft.HasButtons = false;
			// The permission rows and the user log row appear only when UserIsolationMode is 0. In
			// any other mode only the logging subtitle remains, plus the content uploader row in
			// appliance mode.
			if (IsCustomUserIsolation)
			{
				ft.Rows.Add(new SubtitleRow(_("MSGID_WVH_29E0EB79")));
				ft.Rows.Add(new CheckBoxRow("IISPermRead", _("MSGID_WVH_389464F3"), Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString()));
				ft.Rows.Add(new CheckBoxRow("IISPermWrite", _("MSGID_WVH_90D216"), Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString()));
			}
            
			ft.Rows.Add(new SubtitleRow(_("MSGID_WVH_38EBF04C")));
			if (IsCustomUserIsolation)
			{
				ft.Rows.Add(new CheckBoxRow("UserLog", _("MSGID_WVH_DB0911C"),Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString()));
			}
			if (WVH.Constants.APPLIANCE_MODE)
			{
				ft.Rows.Add(new CheckBoxRow("ContentUploader", _("MSGID_WVH_2509CB8D"), Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString()));
			}
			
			return ft;
		}

		protected override IDictionary GetData()
		{
			// The prepared FormTable must be the first child control.
			FormTable ft = (FormTable)Controls[0];
			return ft.GetFormProperties();
		}

		protected override void SetData(IDictionary prop)
		{
			FormTable ft = (FormTable)Controls[0];
			ft.SetFormProperties(prop);
		}

		public override IDictionary LoadDefaultData()
		{
			IDictionary prop = new Hashtable();
			// Keys match the check box rows, and ContentUploader gets no default.
			prop["IISPermRead"] = true;
			prop["IISPermWrite"] = false;
			prop["UserLog"] = true;

			return prop;
		}

		private bool IsCustomUserIsolation
		{
			get {
				if(_config.UserIsolationMode == 0)
					return true;
				else
				{
					return false;
				}
			}
		}
	}
}
