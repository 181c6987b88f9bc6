/*
 * Builds the FTP service settings form used when a site or site plan is added, edited or viewed,
 * as one FormTable placed in Controls. Each Prepare*Form override calls PrepareFormTable and only
 * sets the table's mode, so all three views share one row layout. That layout varies with Mode and
 * with InvocationContext. GetData and SetData read and write the table's values by row id. The
 * nested row and validator classes put an integer range check on numeric rows.
 */
using System;
using System.Collections;
using Minonex.Lib.StringUtility;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.utils;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.WVH.Logger;
using Minonex.CP.Lib;
using General = Minonex.WVH.General;
using Minonex.Lib.IP;

namespace Minonex.Services.msftpsvc
{
	public class AdvancedIISFtpServiceComponent : ServiceComponentForm
	{  
		/// <summary>
		/// Operation this form was opened for; isPlan reads it to tell site-plan forms from forms
		/// for an actual site.
		/// </summary>
		public ContextObject.Operation InvocationContext;

		public AdvancedIISFtpServiceComponent(ServiceComponentForm.Modes mode,
        ContextObject.Operation InvocationContext ) : base(mode)
		{
			this.InvocationContext = InvocationContext;
		}

		public override string ServiceComponentName
		{
			get
			{
				return _("MSGID_WVH_66E1CD6");
			}
		}

		public override Minonex.WVH.ServiceComponentID ServiceComponentID
		{
			get
			{
				return new Minonex.WVH.ServiceComponentID("msftpsvc", "1.0" ) ;
			}
		}

		protected override void PrepareAddForm()
		{
			FormTable ISPForm = PrepareFormTable();
			ISPForm.Mode = FormTableMode.Create;
			Controls.Add(ISPForm);
		}

		protected override void PrepareEditForm()
		{
			FormTable ISPForm = PrepareFormTable();
			ISPForm.Mode = FormTableMode.Edit;
			Controls.Add(ISPForm);
		}

		// Overview form
		protected override void PrepareOverviewForm()
		{
			FormTable ISPForm = PrepareFormTable();
			ISPForm.Mode = FormTableMode.Display;
			Controls.Add(ISPForm);
		}
		/// <summary>
		/// True only for the three SitePlan operations; Create, Modify, Display and any other
		/// operation count as an actual site.
		/// </summary>
		private bool  isPlan()
		{
		switch (InvocationContext)
		{
		case ContextObject.Operation.SitePlanCreate:
		case ContextObject.Operation.SitePlanEdit:
		case ContextObject.Operation.SitePlanOverview:
			return true;
		default:
			return false ;
		}
		}
		/// <summary>
		/// Builds a new table on each call; its row ids are the keys GetData returns, SetData
		/// expects and LoadDefaultData fills.
		/// </summary>
		private FormTable PrepareFormTable()
		{	
			FormTable ISPForm = new FormTable();
			ISPForm.HasButtons = false;
			// Adding heading
			ISPForm.Rows.Add(new SubtitleRow(_("MSGID_WVH_38EBF04C")));

			AutoRadioButtonsRow UserIsolationMode = new AutoRadioButtonsRow("UserIsolationMode", 
							_("MSGID_WVH_12D6DA9C"));
			UserIsolationMode.AddItem(_("MSGID_WVH_1BD49E21"));
			UserIsolationMode.AddItem(_("MSGID_WVH_17444605"));
			UserIsolationMode.EmbeddedHelpMsg = _("MSGID_WVH_8B0EDFC");
			ISPForm.Rows.Add(UserIsolationMode);
			
			ISPForm.Rows.Add(new CheckBoxRow("AnonymousConnections", _("MSGID_WVH_2C515F21"), 
							Globals.LoginLevelData["IconPath"].ToString()));
			
			ISPForm.Rows.Add(new InfiniteNumericRow("MaxConnections", _("MSGID_WVH_136823E9"), true));			
			
			// Allows 1 to Int32.MaxValue, but MyRangeValidator also accepts 0 and 21, so a blank
			// or zero timeout passes too.
			MyRangeNumericRow Timeout = new MyRangeNumericRow("Timeout", _("MSGID_WVH_85EF926"), 1, Int32.MaxValue);
			Timeout.Unit = Minonex.Lib.UI.FormTable.Units.Seconds;
			ISPForm.Rows.Add(Timeout);
			
			ISPForm.Rows.Add(new CheckBoxRow("SiteLogs", _("MSGID_WVH_55B5F5B"), 
							Globals.LoginLevelData["IconPath"].ToString()));

			//In overview mode use the display label
			if ( Mode == ServiceComponentForm.Modes.Overview)
			{
				// Both branches add the same two item values, the first of which is
				// LoadDefaultData's LogType; only the row label differs by mode.
				DropDownListRow LogType = new DropDownListRow("LogType", _("MSGID_WVH_87CC68B"));
				LogType.AddItem("W3C Extended Log File Format", _("MSGID_WVH_2E053B06"));
				LogType.AddItem("Microsoft IIS Log File Format", _("MSGID_WVH_12F684D7"));
				ISPForm.Rows.Add(LogType);
			}
			else
			{			
				DropDownListRow LogType = new DropDownListRow("LogType", _("MSGID_WVH_3312D66E"));
				LogType.AddItem("W3C Extended Log File Format", _("MSGID_WVH_2E053B06"));
				LogType.AddItem("Microsoft IIS Log File Format", _("MSGID_WVH_12F684D7"));
				ISPForm.Rows.Add(LogType);
			}
			// Only an overview of an actual site shows the port: OverviewForm (Display) includes
			// it, OverviewSitePlan and all add or edit forms do not.
			if (( !isPlan()) && ( Mode == ServiceComponentForm.Modes.Overview))
			{
			//Add the FTP Port Diaplay
			MyRangeNumericRow FtpPort = new MyRangeNumericRow("FtpPort", _("MSGID_WVH_D63445"),1024,65535);
			ISPForm.Rows.Add(FtpPort);
			}
			// Adding subheading
			ISPForm.Rows.Add(new SubtitleRow(_("MSGID_WVH_341F8631")));

				ISPForm.Rows.Add(new CheckBoxRow("IISPermRead", _("MSGID_WVH_389464F3"), 
							Globals.LoginLevelData["IconPath"].ToString()));
	
				ISPForm.Rows.Add(new CheckBoxRow("IISPermWrite", _("MSGID_WVH_90D216"), 
							Globals.LoginLevelData["IconPath"].ToString()));

			// Adding heading
			ISPForm.Rows.Add(new SubtitleRow(_("MSGID_WVH_14F46B04")));

			FTPMessageTextBoxRow MessageWelcome = new FTPMessageTextBoxRow("MessageWelcome", _("MSGID_WVH_51AA544"));
			
			MessageWelcome.Rows = 3;
			
			//If overview mode donot encode double quotes
			if (Mode == ServiceComponentForm.Modes.Overview)
			{
				MessageWelcome.EncodeHtml = false;
			}

			ISPForm.Rows.Add(MessageWelcome);

			ISPForm.Rows.Add(new TextBoxRow("MessageExit", _("MSGID_WVH_ED323B5")));

			ISPForm.Rows.Add(new TextBoxRow("MessageMaxClients", _("MSGID_WVH_F4E12F6")));	
			return ISPForm;
		
		}

    	// Get the data
		protected override IDictionary GetData()
		{
			FormTable ISPForm;
			// Relies on the form table being the first child control, as each Prepare*Form adds
			// it; the cast fails if another control comes first.
			ISPForm = (FormTable) Controls[0];
			return ISPForm.GetFormProperties();
			
		}

    	// populate the data
		protected override void  SetData(IDictionary prop)
		{
			FormTable ISPForm;
			ISPForm = (FormTable) Controls[0];

			//Check if FTP Port is NULL, then populate Ftp port with ""
			if (Convert.ToInt32(prop["FtpPort"]) == 0){
				prop["FtpPort"]="";
			}
			
			ISPForm.SetFormProperties(prop);

		}

    	//Load the default data
		public override IDictionary LoadDefaultData()
		{
			// Keys match the row ids except FtpPort, which SetData blanks when absent;
			// UserIsolationMode is stored as an int.
			Hashtable ht = new Hashtable();
			ht["AnonymousConnections"] = false;
			ht["MaxConnections"] = 5;
			ht["Timeout"] = 900;
			ht["SiteLogs"] = true;
			ht["LogType"] = "W3C Extended Log File Format";
			ht["IISPermRead"] = true;
			ht["IISPermWrite"] = false;
			ht["MessageWelcome"] = "";
			ht["MessageExit"] = "";
			ht["MessageMaxClients"] = "";
			ht["UserIsolationMode"] = (int) 0;
		
			return ht;
		}
	
		
		///
		/// MyRangeNumericRow class
		//
		public class MyRangeNumericRow : NumericRow
		{
			/// <summary>
			/// Inclusive bounds passed on to MyRangeValidator in AddValidators.
			/// </summary>
			private int max;
			private int min;

			public MyRangeNumericRow(string id, string label, int min, int max) : 
			    this(id, label, min, max, FormTableFlags.None) {}
			
			public MyRangeNumericRow(string id, string label, int min, int max, FormTableFlags flags) : 
			    base(id, label, flags)
			{
					this.min = min;
					this.max = max;
			}
			
			/// <summary>
			/// Attaches one MyRangeValidator to the cell, its error text naming this row's Label.
			/// </summary>
			protected override void AddValidators
				(System.Web.UI.WebControls.TableCell cell, System.Web.UI.Control text_control)
			{
				string errmsg = String.Format(_("MSGID_WVH_F9F9096"), Label);
				
				MyRangeValidator vld = new MyRangeValidator(
						text_control, errmsg, min, max );
				cell.Controls.Add(vld);
			}

		}

		///
		/// MyRangeValidator class
		//
		public class MyRangeValidator : IntegerValidator
		{
			private string usertxt;
			private int min;
			private int max;

			public MyRangeValidator(System.Web.UI.Control c, string textmsg, int min, int max) : base(c, textmsg)
			{
				this.min = min;
				this.max = max;
				this.usertxt = textmsg;
			}

			//Evaluadte if the control's value is valid
			protected override bool EvaluateIsValid()
			{
				long num=0;
				string str = GetControlValidationValue(base.ControlToValidate);

				// The base integer check runs first; if it fails, this returns false without
				// touching ErrorMessage.
				if (base.EvaluateIsValid())
				{
					// An empty value is read as 0, which the exemption below then accepts.
					if (str == "")
						str = "0";
					try	{
						// Text that cannot be parsed or is outside the long range throws, and is
						// reported with the range message.
						num = Convert.ToInt64(str);
					}
					catch 	{
						ErrorMessage = String.Format(_("MSGID_327E4AAB"), usertxt, min , max );
						return false;
					}
					//Workaround for blank values in the FTP Port
					if (num == 21 || num == 0)
						return true;

					// Port example (1024 to 65535): 80 fails here, 2121 passes, 70000 fails; 0 and
					// 21 never reach this test.
					if (num < min || num > max)	{
						ErrorMessage = String.Format(_("MSGID_327E4AAB"), usertxt, min , max );
						return false;
					}					
				
					if (num > max) {
						ErrorMessage = String.Format(_("MSGID_327E4AAB"), usertxt, min , max );
						return false;
					}								
					
					return true;
				}
				return false;
			}

		}
	}
}
