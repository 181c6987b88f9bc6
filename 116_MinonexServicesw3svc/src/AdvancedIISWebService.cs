using System;
using System.Collections;
using System.Web.UI.WebControls;

using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.UI.FormTable;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;

namespace Minonex.Services.w3svc
{
	/// <summary>
	/// This provides a frontend to the AdvancedIISWebService service component.  
	/// </summary>
	public class AdvancedIISWebServiceComponent : ServiceComponentForm
	{
		public AdvancedIISWebServiceComponent(Modes mode, ContextObject.Operation InvocationContext,  ServiceComponentKey SCKey) 
			: base(mode) {
			this.InvocationContext	= InvocationContext;
			_SCKey					= SCKey;
		}
		
		/// <summary>
		/// Plan, PlanReview and PlanInstance count as plan contexts. In those, several numeric
		/// limits below are optional instead of required.
		/// </summary>
		private bool isPlan() {
			switch(InvocationContext) {
				case ContextObject.Operation.Plan:
				case ContextObject.Operation.PlanReview:
				case ContextObject.Operation.PlanInstance:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Set by the caller at construction. It decides whether limit fields are required.
		/// </summary>
		public ContextObject.Operation InvocationContext;
		private ServiceComponentKey _SCKey;

 
		/// <summary>
		/// This gets the service component name.
		/// </summary>
		public override string ServiceComponentName {
			get { 
				return _("MSGID_WVH_3148A07D");
			}
		}
 
		/// <summary>
		/// Gets the service component ID.
		/// </summary>
		public override ServiceComponentID ServiceComponentID {
			get { 
				return (new ServiceComponentID("w3svc", "1.0")); 
			}
		} 

		/// <summary>
		/// This method prepares the form used to add service components.
		/// The implementation of this method should add controls to the controls
		/// collection of this object.
		/// </summary>
		protected override void PrepareAddForm() {
			FormTable form = PrepareFormTable();
			form.Mode = FormTableMode.Add;	
			
			this.Controls.Add(form);
		}

		/// <summary>
		/// This method prepares the form used to edit service components.
		/// The implementation of this method should add controls to the controls
		/// collection of this object.
		/// </summary>
		protected override void PrepareEditForm() {
			FormTable form = PrepareFormTable();
			form.Mode = FormTableMode.Edit;
			
			this.Controls.Add(form);
		}

		/// <summary>
		/// This method prepares the form used to overview service components.
		/// The implementation of this method should add controls to the controls
		/// collection of this object.
		/// </summary>
		protected override void PrepareOverviewForm() {
			FormTable form = PrepareFormTable();
			form.Mode = FormTableMode.Overview;	

			this.Controls.Add(form);
		}

		private FormTable PrepareFormTable() {
			FormTable form = new FormTable();
			form.HasButtons = false;
			form.Rows.Add(new SubtitleRow(_("MSGID_WVH_A27C976")));				// .NET Options
			form.Rows.Add(new DotNetCheckBoxRow("EnableDotNet", _("MSGID_WVH_17506176"), Globals.LoginLevelData["IconPath"].ToString()));

			// Get the list of available .NET Versions
			DropDownListRow versions = new DropDownListRow("ASPNetVersion", "Microsoft .NET Version");
			// Only in edit mode an empty first entry is offered ahead of the versions reported by
			// the backend.
			if(Mode == Modes.Edit) versions.AddItem("","");
			string[] Versions = GetASPNetVersions();
			foreach(string Version in Versions) { versions.AddItem(Version, Version); }
			form.Rows.Add(versions);

			// Secure Socket Layer
			form.Rows.Add(new CheckBoxRow("DefaultSSL", _("MSGID_WVH_A5B79B1"), Globals.LoginLevelData["IconPath"].ToString()));
			CheckBoxRow ssl = new CheckBoxRow("SSL", _("MSGID_WVH_23F78548"), Globals.LoginLevelData["IconPath"].ToString()); ssl.EmbeddedHelpMsg = _("MSGID_WVH_169E084E"); 
			form.Rows.Add(ssl);
			CheckBoxRow shared = new CheckBoxRow("SharedSSL", _("MSGID_WVH_385ED7E2"), Globals.LoginLevelData["IconPath"].ToString()); shared.EmbeddedHelpMsg = _("MSGID_WVH_28AACA16");
			form.Rows.Add(shared);
			TextBoxRow host = new TextBoxRow("SharedSSLHost", _("MSGID_WVH_150351B6")); host.EmbeddedHelpMsg = _("MSGID_WVH_1FC5B4A9");
			form.Rows.Add(host);
			form.Rows.Add(new CheckBoxRow("SSI", _("MSGID_WVH_2A9F6012"), Globals.LoginLevelData["IconPath"].ToString()));
			form.Rows.Add(new CheckBoxRow("SiteLogs", _("MSGID_WVH_2AAE46C5"), Globals.LoginLevelData["IconPath"].ToString()));
			form.Rows.Add(new CheckBoxRow("HostHeaders", _("MSGID_WVH_368ADA8C"), Globals.LoginLevelData["IconPath"].ToString()));
			CheckBoxRow uaspdh = new CheckBoxRow("UseAsPDH", _("MSGID_WVH_5A6CF43"), Globals.LoginLevelData["IconPath"].ToString()); uaspdh.EmbeddedHelpMsg = _("MSGID_WVH_31C99D76");
			form.Rows.Add(uaspdh);
			InfiniteNumericRow maxsubdomains = new InfiniteNumericRow("MaxSubDomains", _("MSGID_WVH_31623D00"), true);
			// A value is required only outside plan contexts. The same rule applies to Timeout,
			// MaxConnections and BandwidthQuota.
			if(!isPlan()) maxsubdomains.Required = true;
			form.Rows.Add(maxsubdomains);

			// Logging Against w3svc
			form.Rows.Add(new SubtitleRow(_("MSGID_WVH_38EBF04C")));
			DropDownListRow logtype;
			if(Mode == Modes.Edit) {
				logtype = new DropDownListRow("LogType", _("MSGID_WVH_1D31DD18"));	// Log Type
			}else {
				logtype = new DropDownListRow("LogType", _("MSGID_WVH_394AEEFE"));	// Log Type
			}
			logtype.AddItem("W3C Extended Log File Format",_("MSGID_WVH_2E053B06"));
			logtype.AddItem("Microsoft IIS Log File Format",_("MSGID_WVH_12F684D7"));
			logtype.AddItem("NCSA Common Log File Format",_("MSGID_WVH_35F471F2"));
			logtype.EmbeddedHelpMsg = _("MSGID_WVH_1BE4EA74");
			form.Rows.Add(logtype);
			CheckBoxRow logchange = new CheckBoxRow("ChangeLogFormat",_("MSGID_WVH_20FF1883"), Globals.LoginLevelData["IconPath"].ToString()); // Allow users to change W3C log format to other format?
			form.Rows.Add(logchange);
			// Performance section
			NumericRow connectiontimeout = new NumericRow("Timeout", _("MSGID_WVH_10FA044C"));
			if(!isPlan()) connectiontimeout.Required = true;
			connectiontimeout.Unit = Units.Seconds;		
			form.Rows.Add(connectiontimeout);	// Connection timeout period
			InfiniteNumericRow maxconn = new InfiniteNumericRow("MaxConnections", _("MSGID_WVH_136823E9"), true);
			if(!isPlan()) maxconn.Required = true;
			form.Rows.Add(maxconn);			// Max connections
			AutoRadioButtonsRow hitsselect = new AutoRadioButtonsRow("Hits", _("MSGID_WVH_23BA84DD"));
			hitsselect.AddItem(_("MSGID_WVH_A0553F9"));
			hitsselect.AddItem(_("MSGID_WVH_20D4B877"));
			hitsselect.AddItem(_("MSGID_WVH_84A7BF1"));
			form.Rows.Add(hitsselect);
			form.Rows.Add(new CheckBoxRow("ReverseDNS", _("MSGID_WVH_F82B19C"), Globals.LoginLevelData["IconPath"].ToString()));	// Compute Client Host names.
			// Bandwidth Metering Section
			form.Rows.Add(new SubtitleRow(_("MSGID_WVH_47D4086")));
			form.Rows.Add(new CheckBoxRow("EnableBWQuota", _("MSGID_WVH_2DB52307"), Globals.LoginLevelData["IconPath"].ToString()));					// Check to enable bandwidth metering
			NumericRow bwquota = new NumericRow("BandwidthQuota", _("MSGID_WVH_35129970"));
			bwquota.ExtraRightColumnText = _("MSGID_WVH_38DD80CF");
			if(!isPlan()) bwquota.Required = true;
			form.Rows.Add(bwquota);																		// Bandwidth quota for this domain
			// Permissions
			form.Rows.Add(new SubtitleRow(_("MSGID_WVH_341B554E")));
			CheckBoxRow IISPermRead = new CheckBoxRow("IISPermRead", _("MSGID_WVH_25A641E0"), Globals.LoginLevelData["IconPath"].ToString());	// Read
			form.Rows.Add(IISPermRead);
			form.Rows.Add(new CheckBoxRow("IISPermWrite", _("MSGID_WVH_2CD59E91"), Globals.LoginLevelData["IconPath"].ToString()));				// Write
			form.Rows.Add(new CheckBoxRow("IISPermDirectoryBrowsing", _("MSGID_WVH_33F25AE4"), Globals.LoginLevelData["IconPath"].ToString()));	// Directory Browsing
			// Execute permissions
			form.Rows.Add(new SubtitleRow(_("MSGID_WVH_23434F49")));										// Execute Permissions
			AutoRadioButtonsRow IISPermExec = new AutoRadioButtonsRow("IISPermExec", _("MSGID_WVH_7FF833F"));
			IISPermExec.AddItem(_("MSGID_WVH_52CCE6D"));											// None
			IISPermExec.AddItem(_("MSGID_WVH_E5D53C2"));											// Script
			IISPermExec.AddItem(_("MSGID_WVH_141E36BE"));											// Execute
			form.Rows.Add(IISPermExec);

			AutoRadioButtonsRow IISApplicationProtection = new AutoRadioButtonsRow("IISApplProtection", _("MSGID_WVH_C33A7EA"));
			IISApplicationProtection.AddItem(_("MSGID_WVH_1A934FB8"));
			IISApplicationProtection.ClientFunctionName = "Trial";
			// The client function is assigned again after the second item with the same text, so
			// the row ends with one Trial definition. It warns when any option other than index 1
			// is picked.
			IISApplicationProtection.ClientFunctionDefinition = "function Trial(option_id) {\n   if (option_id != 1)\n   alert('WARNING:Microsoft .NET Applications require \"Dedicated Pool\".');\n   }\n";
			IISApplicationProtection.AddItem(_("MSGID_WVH_70EC40B"));
			IISApplicationProtection.ClientFunctionName = "Trial";
			IISApplicationProtection.ClientFunctionDefinition = "function Trial(option_id) {\n   if (option_id != 1)\n   alert('WARNING:Microsoft .NET Applications require \"Dedicated Pool\".');\n   }\n";
			form.Rows.Add(IISApplicationProtection);

			HiddenRow CPUrl = new HiddenRow("CPUrl");
			form.Rows.Add(CPUrl);

			return form;
		}

		private string[] GetASPNetVersions() {
			IProvEngine provEngine  = ConnectionManager.CurrentProvEngine();
			// This is a remote call on the service component. Its result must be a string array,
			// or the cast throws.
			return (string[])provEngine.InvokeSvcMethodOnServiceComponent(_SCKey, "ListASPNetVersions", new object[] {});
		}

		/// <summary>
		/// Gets the form data for this frontend.
		/// </summary>
		/// <returns></returns>
		protected override IDictionary GetData() {
			// This relies on the FormTable being the first child control, as every Prepare*Form
			// adds it.
			FormTable form = (FormTable)Controls[0];

			// *** Check  ***
			EDictionary formprop = new EDictionary(form.GetFormProperties());
			// Form data without a Timeout key is rejected with an error instead of being returned.
			if(!formprop.ContainsKey("Timeout")) {
				throw new Exception(_("MSGID_WVH_9EE0B82"));
			}

			return (form.GetFormProperties());
		}

		/// <summary>
		/// Sets the form data for this frontend.
		/// </summary>
		protected override void SetData(IDictionary prop) {
			FormTable form = (FormTable)Controls[0];

			// The machine name is written into the caller's dictionary before binding, so any
			// CPUrl passed in is replaced.
			prop["CPUrl"] = this.Page.Server.MachineName;

			form.SetFormProperties(prop);
		}


		public override IDictionary LoadDefaultData() {
			Hashtable result  = new Hashtable();
			result["EnableDotNet"] = false;
			result["SSI"] = true;
			result["DefaultSSL"] = false;
			result["SSL"] = false;
			result["SiteLogs"] = true;
			result["HostHeaders"] = true;
			result["UseAsPDH"] = false;
			result["MaxSubDomains"] = 10;
			result["ChangeLogFormat"] = true;
			result["LogType"] = "W3C Extended Log File Format";

			// Performance section
			result["MaxConnections"] = 1000;
			// The value is in seconds, matching the row's unit: 900 s is 15 minutes.
			result["Timeout"] = 900;
			// Radio rows take a zero-based item index, so 1 selects the second item.
			result["Hits"] = 1;
			result["ReverseDNS"] = false;

			// Bandwidth Metering Section
			result["EnableBWQuota"] = false;
			result["BandwidthQuota"] = 1024;

			// Permissions
			result["IISPermRead"] = true;
			result["IISPermWrite"] = false;
			result["IISPermDirectoryBrowsing"] = false;

			// 1 selects the second execute option, Script, in the order the items were added.
			result["IISPermExec"] = 1;

			// 0 selects the first protection option.
			result["IISApplProtection"] = 0;

			return result;
		}

	}

	/// <summary>
	/// Checkbox that registers a client script that warns about the pool type when it is checked.
	/// </summary>
	public class DotNetCheckBox : CheckBox {
		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);

			// Register the JavaScript that shows the warning when the box is checked.
			if (!this.Page.IsStartupScriptRegistered("check_all_script") ) {
				string Javascript = "<script language=\"JavaScript\">\n" +
					"function ShowWarning(checkbox_id) {\n" +
					"   if (checkbox_id.checked == true)\n" +
					"   alert('WARNING:This option requires \"Pool Type\" to be selected as \"Dedicated\" otherwise the provisioning will fail.');\n" +
					"   }\n" +
					"</script>\n";

				this.Page.RegisterStartupScript("check_all_script", Javascript);
			}
		}
	}
}
