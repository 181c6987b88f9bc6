using System;
using System.Collections;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using Action = Minonex.Lib.UI.Fliplist.Action;

namespace Minonex.Services.w3svc
{
	// Forms and lists the w3svc pages name but that no file declared; each is written from its pages
	// (which rows they read back, which commands they handle) and the back end's data classes
	// (HostHeaderInfo, MimeTypeInfo, SubDomainInfo, W3SVCSSLCertificate, the app pool table), with
	// the labels the pages' lists use for the same fields.

	/// <summary>A host header of the site: name and port (the back end adds the site's IP).</summary>
	public class HostHeaderInfoForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			FQDNRow name = new FQDNRow("Name", _("MSGID_WVH_3021DD02"), FormTableFlags.Required);
			// The name identifies the header being edited.
			name.EditStyle = FormTableRowStyle.Static;
			Rows.Add(name);
			Rows.Add(new RangeNumericRow("Port", _("MSGID_WVH_D63445"), 1, 65535, FormTableFlags.Required));
			base.OnInit(e);
		}

		public void LoadForm()
		{
			Hashtable prop = new Hashtable();
			prop["Name"] = "";
			prop["Port"] = 80;
			SetFormProperties(prop);
		}

		public void LoadForm(HostHeaderInfo info)
		{
			Hashtable prop = new Hashtable();
			prop["Name"] = info.Name;
			prop["Port"] = info.Port;
			SetFormProperties(prop);
		}

		/// <summary>The header entered; Name is null when the form did not show it as a field and has no value.</summary>
		public HostHeaderInfo GetData()
		{
			IDictionary prop = GetFormProperties();
			HostHeaderInfo info = new HostHeaderInfo();
			info.Name = prop["Name"] == null ? null : ((string)prop["Name"]).Trim();
			info.Port = Convert.ToString(prop["Port"]);
			return info;
		}
	}

	/// <summary>A MIME type of the site: file extension and type.</summary>
	public class MimeTypeInfoForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			Rows.Add(new TextBoxRow("Extension", _("MSGID_WVH_199C82CC"), FormTableFlags.Required));
			Rows.Add(new TextBoxRow("Mimetype", _("MSGID_WVH_311BEC66"), FormTableFlags.Required));
			base.OnInit(e);
		}

		public void LoadForm()
		{
			Hashtable prop = new Hashtable();
			prop["Extension"] = "";
			prop["Mimetype"] = "";
			SetFormProperties(prop);
		}

		public MimeTypeInfo GetData()
		{
			IDictionary prop = GetFormProperties();
			MimeTypeInfo info = new MimeTypeInfo();
			info.Extension = ((string)prop["Extension"]).Trim();
			info.Mimetype = ((string)prop["Mimetype"]).Trim();
			return info;
		}
	}

	/// <summary>A subdomain of the site: its name (below the site's domain) and home folder.</summary>
	public class SubDomainInfoForm : FormTable
	{
		private string siteName;

		public SubDomainInfoForm(string siteName)
		{
			this.siteName = siteName;
		}

		protected override void OnInit(EventArgs e)
		{
			TextBoxRow name = new TextBoxRow("Name", _("MSGID_WVH_1B8C70B0"), FormTableFlags.Required);
			name.ExtraRightColumnText = "." + siteName;
			name.EditStyle = FormTableRowStyle.Static;
			Rows.Add(name);
			Rows.Add(new TextBoxRow("HomeDir", _("MSGID_WVH_731B0BD")));
			base.OnInit(e);
		}

		public void LoadForm(SubDomainInfo info)
		{
			Hashtable prop = new Hashtable();
			prop["Name"] = info.Name;
			prop["HomeDir"] = info.HomeDir;
			SetFormProperties(prop);
		}

		public SubDomainInfo GetData()
		{
			IDictionary prop = GetFormProperties();
			SubDomainInfo info = new SubDomainInfo();
			info.Name = prop["Name"] == null ? null : ((string)prop["Name"]).Trim();
			info.HomeDir = ((string)prop["HomeDir"]).Trim();
			return info;
		}
	}

	/// <summary>
	/// A virtual directory: "name", "homedir" and "createcontentdir" (make the folder). Names reserved
	/// for other components (ReserveDirectory) are refused by the page.
	/// </summary>
	public class VirtualDirectoryInfoForm : FormTable
	{
		private Hashtable reserved = new Hashtable(StringComparer.OrdinalIgnoreCase);

		protected override void OnInit(EventArgs e)
		{
			TextBoxRow name = new TextBoxRow("name", _("MSGID_WVH_1B8C70B0"), FormTableFlags.Required);
			name.EditStyle = FormTableRowStyle.Static;
			Rows.Add(name);
			Rows.Add(new TextBoxRow("homedir", _("MSGID_WVH_731B0BD")));
			Rows.Add(new CheckBoxRow("createcontentdir", "Create the folder", Globals.IconPath));
			base.OnInit(e);
		}

		public void ReserveDirectory(string name, string usedBy)
		{
			reserved[name] = usedBy;
		}

		public bool IsReservedDir(string name)
		{
			return name != null && reserved.ContainsKey(name.Trim());
		}

		public string GetReservedMsg(string name)
		{
			return String.Format("The name '{0}' is reserved for {1}.", name, reserved[name.Trim()]);
		}

		public void LoadForm(string name, string homedir)
		{
			Hashtable prop = new Hashtable();
			prop["name"] = name;
			prop["homedir"] = homedir;
			prop["createcontentdir"] = false;
			SetFormProperties(prop);
		}
	}

	/// <summary>Where to read the site's logs (the log URL) and how.</summary>
	public class ViewLogForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			Rows.Add(new SubtitleRow(_("MSGID_WVH_2C87636")));
			TextBoxRow url = new TextBoxRow("URL", _("MSGID_WVH_1D32CB84"));
			url.EditStyle = FormTableRowStyle.Static;
			Rows.Add(url);
			TextBoxRow help = new TextBoxRow("helpcontent", "");
			help.EditStyle = FormTableRowStyle.Static;
			help.EncodeHtml = false;
			Rows.Add(help);
			base.OnInit(e);
		}

		public void LoadData(string url)
		{
			Hashtable prop = new Hashtable();
			prop["URL"] = url;
			prop["helpcontent"] = _("MSGID_WVH_32CAA8FD") + _("MSGID_WVH_35A4D128") + _("MSGID_WVH_2E6A4771");
			SetFormProperties(prop);
		}
	}

	/// <summary>Settings of an application pool (the back end's property table, AppPoolId added).</summary>
	public class W3SvcAppPoolsConfigureForm : FormTable
	{
		private string poolName;
		private Hashtable properties;

		public W3SvcAppPoolsConfigureForm(string poolName, Hashtable properties)
		{
			this.poolName = poolName;
			this.properties = properties;
		}

		private void AddStatic(string id, string label)
		{
			TextBoxRow row = new TextBoxRow(id, label);
			row.EditStyle = FormTableRowStyle.Static;
			Rows.Add(row);
		}

		private void AddPolicy(string policy, string policyLabel, string value, string valueLabel, Units unit)
		{
			Rows.Add(new CheckBoxRow(policy, policyLabel, Globals.IconPath));
			NumericRow row = new NumericRow(value, valueLabel);
			row.Unit = unit;
			Rows.Add(row);
		}

		protected override void OnInit(EventArgs e)
		{
			AddStatic("AppPoolId", _("MSGID_WVH_3AF8BD2A"));
			AddStatic("PoolIdentity", "Identity");
			AddStatic("Numberofsites", "Sites using the pool");
			AddPolicy("IdleTimeoutPolicy", "Shut down worker processes after being idle", "IdleTimeout", "Idle time", Units.Minute);
			AddPolicy("RequestQueuePolicy", "Limit the request queue", "AppPoolQueueLength", "Requests", Units.None);
			AddPolicy("CpuPolicy", "Limit CPU use", "CpuLimit", "Maximum CPU use", Units.Percent);
			NumericRow reset = new NumericRow("CpuResetInterval", "Refresh CPU usage numbers");
			reset.Unit = Units.Minute;
			Rows.Add(reset);
			AutoRadioButtonsRow action = new AutoRadioButtonsRow("CpuAction", "Action when the CPU limit is reached");
			action.AddItem("No action");
			action.AddItem("Shut down");
			Rows.Add(action);
			AddPolicy("RestartaftertimePolicy", "Recycle worker processes after a time", "PeriodicRestartTime", "Time", Units.Minute);
			AddPolicy("RestartafterrequestsPolicy", "Recycle worker processes after a number of requests", "PeriodicRestartRequests", "Requests", Units.None);
			AddPolicy("RestartvirtualmemoryPolicy", "Recycle at a virtual memory use", "PeriodicRestartMemory", "Virtual memory", Units.MB);
			AddPolicy("RestartphysicalmemoryPolicy", "Recycle at a used memory", "PeriodicRestartPrivateMemory", "Used memory", Units.MB);
			Rows.Add(new RangeNumericRow("MaxProcesses", "Maximum number of worker processes", 1, 4000000, FormTableFlags.Required));
			base.OnInit(e);

			Hashtable prop = new Hashtable(properties == null ? new Hashtable() : properties);
			prop["AppPoolId"] = poolName;
			SetFormProperties(prop);
		}
	}

	/// <summary>The server's bandwidth sampling interval (ISP overview), or the error that kept it from being read.</summary>
	public class W3SvcISPOverviewForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			Rows.Add(new SubtitleRow(_("MSGID_WVH_5EEFCB3")));
			NumericRow interval = new NumericRow("ServerSamplingInterval", _("MSGID_WVH_382C8D47"));
			interval.EditStyle = FormTableRowStyle.Read;
			interval.ExtraRightColumnText = " Hrs";
			Rows.Add(interval);
			base.OnInit(e);
		}

		public void SetErrorMessage(string msg)
		{
			HasButtons = false;
			Rows = new FormTableRowCollection();
			TextBoxRow status = new TextBoxRow("StatusBar", _("MSGID_WVH_571B967"));
			status.EditStyle = FormTableRowStyle.Read;
			Rows.Add(status);
			SortedList values = new SortedList();
			values.Add("StatusBar", msg);
			SetFormProperties(values);
		}

		public void LoadForm(W3SvcSCIConfig config)
		{
			SortedList values = new SortedList();
			values.Add("ServerSamplingInterval", config.ServerSamplingInterval);
			SetFormProperties(values);
		}
	}

	/// <summary>
	/// A certificate request: the subject fields of a W3SVCSSLCertificate. After the request was made
	/// (DisplayCertificateText) the form also shows the request text kept in the login's data.
	/// </summary>
	public class SSLForm : FormTable
	{
		public bool DisplayCertificateText;

		protected override void OnInit(EventArgs e)
		{
			Rows.Add(new TextBoxRow("CommonName", _("MSGID_WVH_27CCAB41"), FormTableFlags.Required));
			Rows.Add(new TextBoxRow("Organization", "Organization", FormTableFlags.Required));
			Rows.Add(new TextBoxRow("Company", "Organizational unit", FormTableFlags.Required));
			Rows.Add(new TextBoxRow("City", "City", FormTableFlags.Required));
			Rows.Add(new TextBoxRow("State", "State or province", FormTableFlags.Required));
			TextBoxRow country = new TextBoxRow("CountryCode", "Country code", FormTableFlags.Required);
			country.MaxLength = 2;
			Rows.Add(country);
			Rows.Add(new EmailRow("Email", "E-mail address"));
			if (DisplayCertificateText || Convert.ToBoolean(Globals.LoginLevelData["ShowRequest"]))
			{
				TextAreaRow request = new TextAreaRow("CertificateText", "Certificate request");
				request.Rows = 12;
				request.EditStyle = FormTableRowStyle.Static;
				request.AddStyle = FormTableRowStyle.Static;
				Rows.Add(request);
			}
			base.OnInit(e);
		}

		public void LoadForm(string siteName)
		{
			Hashtable prop = new Hashtable();
			W3SVCSSLCertificate subject = Globals.LoginLevelData["W3SVCSSLCertificateSubject"] as W3SVCSSLCertificate;
			if (subject != null)
			{
				prop["CommonName"] = subject.CommonName;
				prop["Organization"] = subject.Organization;
				prop["Company"] = subject.Company;
				prop["City"] = subject.City;
				prop["State"] = subject.State;
				prop["CountryCode"] = subject.CountryCode;
				prop["Email"] = subject.Email;
			}
			else
				prop["CommonName"] = siteName;
			prop["CertificateText"] = Globals.LoginLevelData["W3SVCSSLCertificateText"];
			SetFormProperties(prop);
		}

		public W3SVCSSLCertificate mapToW3SVCSSLCertificate()
		{
			IDictionary prop = GetFormProperties();
			W3SVCSSLCertificate cert = new W3SVCSSLCertificate();
			cert.CommonName = ((string)prop["CommonName"]).Trim();
			cert.Organization = ((string)prop["Organization"]).Trim();
			cert.Company = ((string)prop["Company"]).Trim();
			cert.City = ((string)prop["City"]).Trim();
			cert.State = ((string)prop["State"]).Trim();
			cert.CountryCode = ((string)prop["CountryCode"]).Trim();
			cert.Email = ((string)prop["Email"]).Trim();
			return cert;
		}
	}

	/// <summary>The ISP's certificate request (for the server's default web site).</summary>
	public class ISPSSLForm : SSLForm
	{
	}

	/// <summary>The answer of the certificate authority (the certificate text) to install.</summary>
	public class SaveSSLForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			TextAreaRow text = new TextAreaRow("Text", "Certificate", FormTableFlags.Required);
			text.Rows = 12;
			Rows.Add(text);
			Rows.Add(new CheckBoxRow("HTTPAccess", "Allow access over HTTP too", Globals.IconPath));
			base.OnInit(e);
		}

		public void LoadForm(SaveSSLCertificate data)
		{
			Hashtable prop = new Hashtable();
			prop["Text"] = data.Text;
			prop["HTTPAccess"] = data.HTTPAccess;
			SetFormProperties(prop);
		}

		public SaveSSLCertificate mapToSaveSSLCertificate()
		{
			IDictionary prop = GetFormProperties();
			SaveSSLCertificate data = new SaveSSLCertificate();
			data.Text = ((string)prop["Text"]).Trim();
			data.HTTPAccess = Convert.ToBoolean(prop["HTTPAccess"]);
			return data;
		}
	}

	/// <summary>The ISP's certificate to install.</summary>
	public class ISPSaveSSLForm : SaveSSLForm
	{
	}

	/// <summary>
	/// The site's certificate (CertProps, shown as fixed text) and whether the site requires SSL
	/// (RequiresSSL, the one field). In Edit mode the form offers save, remove and cancel.
	/// </summary>
	public class SSLViewForm : FormTable
	{
		public W3SVCSSLCertificate CertProps;
		public bool RequiresSSL;

		private void AddStatic(string id, string label)
		{
			TextBoxRow row = new TextBoxRow(id, label);
			row.EditStyle = FormTableRowStyle.Static;
			row.AddStyle = FormTableRowStyle.Static;
			Rows.Add(row);
		}

		protected override void OnInit(EventArgs e)
		{
			if (CertProps == null)
			{
				AddStatic("NoCertificate", "");
				HasButtons = Mode != FormTableMode.View;
			}
			else
			{
				AddStatic("CommonName", _("MSGID_WVH_27CCAB41"));
				AddStatic("Organization", "Organization");
				AddStatic("Company", "Organizational unit");
				AddStatic("City", "City");
				AddStatic("State", "State or province");
				AddStatic("CountryCode", "Country code");
				AddStatic("Issuer", _("MSGID_WVH_25984998"));
				AddStatic("ValidFrom", _("MSGID_WVH_20CEAABF"));
				AddStatic("ValidTill", _("MSGID_WVH_11148F3A"));
				Rows.Add(new CheckBoxRow("RequiresSSL", "Require secure connections (SSL)", Globals.IconPath));
			}
			if (Mode == FormTableMode.Edit)
			{
				AddButton("save", "Save", true);
				if (CertProps != null)
					AddButton("remove", "Remove", false);
				AddButton("cancel", "Cancel", false);
			}
			base.OnInit(e);
		}

		public void LoadForm()
		{
			Hashtable prop = new Hashtable();
			if (CertProps == null)
				prop["NoCertificate"] = "No certificate is installed.";
			else
			{
				prop["CommonName"] = CertProps.CommonName;
				prop["Organization"] = CertProps.Organization;
				prop["Company"] = CertProps.Company;
				prop["City"] = CertProps.City;
				prop["State"] = CertProps.State;
				prop["CountryCode"] = CertProps.CountryCode;
				prop["Issuer"] = CertProps.Issuer;
				prop["ValidFrom"] = CertProps.ValidFrom;
				prop["ValidTill"] = CertProps.ValidTill;
				prop["RequiresSSL"] = RequiresSSL;
			}
			SetFormProperties(prop);
		}

		/// <summary>The certificate with the RequiresSSL choice of the form; null when there is no certificate.</summary>
		public W3SVCSSLCertificate mapToCertProps()
		{
			if (CertProps == null)
				return null;
			IDictionary prop = GetFormProperties();
			CertProps.RequiresSSL = Convert.ToBoolean(prop["RequiresSSL"]);
			return CertProps;
		}
	}

	/// <summary>The certificate of the server's default web site (ISP).</summary>
	public class ISPSSLViewForm : SSLViewForm
	{
	}

	/// <summary>The ISP's certificates to choose from (ISPSSLRecordListData); add and overview get the row's KeyId (its position).</summary>
	internal class ISPAssignSSLForm : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			ID = "ispsslcerts";
			ShowAlwaysAllItems = true;
			ActionsColumn actions = new ActionsColumn("KeyId");
			actions.Actions += new Action(ActionType.Add);
			Action details = new Action(ActionType.Overview);
			details.Text = _("MSGID_WVH_9634724");
			actions.Actions += details;
			actions.Command += new CommandEventHandler(ParentCommandHandler);
			AddColumn(actions);
			AddColumn("CommonName", _("MSGID_WVH_27CCAB41"), true, false, false);
			AddColumn("Issuer", _("MSGID_WVH_25984998"), false, false, false);
			AddColumn("ValidFrom", _("MSGID_WVH_20CEAABF"), false, false, false);
			AddColumn("ValidTill", _("MSGID_WVH_11148F3A"), false, false, false);
		}
	}

	/// <summary>The ISP's installed certificates; remove gets the row's KeyId (its position).</summary>
	internal class ISPUninstallSSLForm : Fliplist
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			ID = "ispsslremove";
			ShowAlwaysAllItems = true;
			ActionsColumn actions = new ActionsColumn("KeyId");
			actions.Actions += new Action(ActionType.Remove);
			actions.Command += new CommandEventHandler(ParentCommandHandler);
			AddColumn(actions);
			AddColumn("CommonName", _("MSGID_WVH_27CCAB41"), true, false, false);
			AddColumn("Issuer", _("MSGID_WVH_25984998"), false, false, false);
			AddColumn("ValidFrom", _("MSGID_WVH_20CEAABF"), false, false, false);
			AddColumn("ValidTill", _("MSGID_WVH_11148F3A"), false, false, false);
		}
	}
}

namespace Minonex.Services.w3svc
{
	/// <summary>A host name is already bound to a site (parked domains, host headers); its message is shown to the user.</summary>
	[Serializable]
	public class DuplicateHostHeaderException : Minonex.WVH.SDPException
	{
		public DuplicateHostHeaderException(string message) : base(message, "") {}

		protected DuplicateHostHeaderException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
	}
}
