/*
 * Builds the FTP site settings form and moves its values to and from an MSFTPVSCConfig. OnInit
 * lays out rows by Mode. The read-only view adds static URL, anonymous access, connection limit,
 * port and user limit rows and hides the buttons. Every mode gets timeout, logging, log format,
 * permissions and message rows. LoadForm fills the rows, from fixed defaults or from a config,
 * through SetFormProperties. The mapTo and GetProperties methods read the rows back with
 * GetFormProperties and copy them onto a config, so row keys must match the keys used when loading
 * and reading.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;

namespace Minonex.Services.msftpsvc
{
public partial class MSFTPForm : FormTable {

	public static uint UNLIMITED_CONNECTIONS = 2000000000u;
	public static uint UNLIMITED_USERS = 2000000000u;

	protected
	override
	void
	OnInit(EventArgs e)
	{
		Rows.Add(new SubtitleRow(_("MSGID_WVH_1AF1D734")));

		if(Mode==FormTableMode.Readonly)
		{
			TextBoxRow FTPURLBox = new TextBoxRow("URL", _("MSGID_WVH_1D32CB84"));
			FTPURLBox.EditStyle = FormTableRowStyle.Static;
			// Encoding is turned off so a URL value holding markup, such as a link, renders as
			// markup instead of showing as text.
			FTPURLBox.EncodeHtml= false; 
			Rows.Add(FTPURLBox);
		}

		if(Mode==FormTableMode.Readonly)
		{
			Rows.Add(new SubtitleRow(_("MSGID_WVH_38EBF04C")));
			CheckBoxRow allowaccess = new CheckBoxRow("AllowAnonymous", _("MSGID_WVH_2C515F21"),Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString());
			allowaccess.EditStyle = FormTableRowStyle.Static;
			Rows.Add(allowaccess);
			InfiniteNumericRow MaxConnections = new InfiniteNumericRow("MaxConnections", _("MSGID_WVH_136823E9"));
			MaxConnections.EditStyle = FormTableRowStyle.Static;
			MaxConnections.Required = true;
			Rows.Add(MaxConnections);
		}

		NumericRow ConnTimeoutBox = new NumericRow("ConnectionTimeout", _("MSGID_WVH_85EF926"));
		ConnTimeoutBox.Unit = Units.Seconds;
		Rows.Add(ConnTimeoutBox);
		CheckBoxRow SiteLogs = new CheckBoxRow("SiteLogs", _("MSGID_WVH_F29C0A3"),Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString());
		Rows.Add(SiteLogs);

		DropDownListRow DrpOpenBox;
		// Only the label differs between read-only and editable mode; the row key and its two
		// items stay the same.
		if(Mode == FormTableMode.Readonly)
			DrpOpenBox= new DropDownListRow("LogType", _("MSGID_WVH_87CC68B"));
		else
			DrpOpenBox= new DropDownListRow("LogType", _("MSGID_WVH_3312D66E"));
		DrpOpenBox.AddItem("W3C Extended Log File Format",_("MSGID_WVH_2E053B06"));
		DrpOpenBox.AddItem("Microsoft IIS Log File Format",_("MSGID_WVH_12F684D7"));
		Rows.Add(DrpOpenBox);

		if(Mode==FormTableMode.Readonly)
		{
			TextBoxRow FTPPortBox = new TextBoxRow("FTPPort", _("MSGID_WVH_D63445"));
			FTPPortBox.EditStyle = FormTableRowStyle.Static;
			Rows.Add(FTPPortBox);
		}

		Rows.Add(new SubtitleRow(_("MSGID_WVH_341F8631")));
		Rows.Add(new CheckBoxRow("Read", _("MSGID_WVH_389464F3"),Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString()));
		Rows.Add(new CheckBoxRow("Write", _("MSGID_WVH_90D216"),Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString()));

		if(Mode==FormTableMode.Readonly)
		{
			Rows.Add(new SubtitleRow(_("MSGID_WVH_1C2C297A")));
			InfiniteNumericRow MaxUsers= new InfiniteNumericRow("MaxUsers", _("MSGID_WVH_9774D24"));
			MaxUsers.EditStyle = FormTableRowStyle.Static;
			Rows.Add(MaxUsers);
		}

		Rows.Add(new SubtitleRow(_("MSGID_WVH_14F46B04")));
		FTPMessageTextBoxRow WelcomeBox = new FTPMessageTextBoxRow("MessageWelcome", _("MSGID_WVH_51AA544"));
		WelcomeBox.Rows = 3;
		if(Mode==FormTableMode.Readonly) {
			WelcomeBox.EncodeHtml = false;
		}
		Rows.Add(WelcomeBox);
		Rows.Add(new TextBoxRow("MessageExit", _("MSGID_WVH_ED323B5")));
		Rows.Add(new TextBoxRow("MessageMaxClients", _("MSGID_WVH_F4E12F6")));


		// The read-only view shows no form buttons.
		if ( Mode==FormTableMode.Readonly )
		{
			HasButtons = false;
		}
	}

	public void LoadForm()
	{
	    // Defaults for a new form. There is no LogType key here, so the log format row gets no
	    // value from this list.
	    SortedList values = new SortedList();
	    values.Add("URL", "");
	    values.Add("SiteLogs", false);
	    values.Add("AllowAnonymous", true);
	    values.Add("ConnectionTimeout", 30);
	    values.Add("MaxConnections", 50);
            values.Add("MaxUsers", 50);
            values.Add("FTPPort", 10);
            values.Add("Read", true);
            values.Add("Write", false);
            values.Add("MessageWelcome", "");
            values.Add("MessageExit", "");
            values.Add("MessageMaxClients", "");

	    SetFormProperties(values);
	}


	public void LoadForm( MSFTPVSCConfig info)
	{
			// The config is turned into keyed values by mapFrommsftpsvcMetaProperties and then
			// goes through the same SetFormProperties path as the defaults.
			SortedList values = mapFrommsftpsvcMetaProperties(info);	
			SetFormProperties(values);
	}
	
public MSFTPVSCConfig mapTomsftpsvcMetaProperties(MSFTPVSCConfig info)
	{
		// Reads the current row values and fills the caller's config in place; the same instance
		// is returned.
		IDictionary prop = GetFormProperties();
		mapTomsftpsvcMetaProperties(prop,info);
		return info;
		
	}

	public MSFTPVSCConfig mapTomsftpsvcMetaProperties(IDictionary prop,MSFTPVSCConfig info)
	{
		// Convert.ToBoolean gives false for a null value. The string fields call ToString, so a
		// missing or null key throws NullReferenceException. Only logging, format, timeout,
		// permissions and messages are copied; values from the read-only rows, such as
		// MaxConnections, are not written to info.
		info.SiteLogs= Convert.ToBoolean (prop["SiteLogs"]);
		info.LogType= prop["LogType"].ToString();
		// Convert.ToUInt32 throws OverflowException for a negative timeout such as -5 and
		// FormatException for non-numeric text; a null value becomes 0.
		info.Timeout = Convert.ToUInt32 (prop["ConnectionTimeout"]);
		info.IISPermRead= Convert.ToBoolean (prop["Read"]);
		info.IISPermWrite= Convert.ToBoolean (prop["Write"]);
		info.SiteLogs= Convert.ToBoolean (prop["SiteLogs"]);
		info.MessageWelcome = prop["MessageWelcome"].ToString();
		info.MessageExit= prop["MessageExit"].ToString();
		info.MessageMaxClients= prop["MessageMaxClients"].ToString();
    return info;
	}

	public EDictionary GetProperties()
	{
		IDictionary prop = GetFormProperties();
		return GetProperties(prop);
	}

	public EDictionary GetProperties(IDictionary prop)
	{
		EDictionary PNL_Props = new EDictionary();
		// Values are written onto the mapper object obtained from the new EDictionary, and the
		// dictionary, not that object, is returned.
		MSFTPVSCConfig info = (MSFTPVSCConfig)PNL_Props.GetMapper (typeof(MSFTPVSCConfig));

		info.IISPermRead = Convert.ToBoolean(prop["Read"]);
		info.IISPermWrite = Convert.ToBoolean (prop["Write"]);
		info.Timeout = Convert.ToUInt32 (prop["ConnectionTimeout"]);
		info.SiteLogs = Convert.ToBoolean(prop["SiteLogs"]);
		info.LogType = prop["LogType"].ToString();

		info.MessageExit = prop["MessageExit"].ToString();
		info.MessageMaxClients = prop["MessageMaxClients"].ToString();
		info.MessageWelcome = prop["MessageWelcome"].ToString();
				
		return PNL_Props;
	}
 

} 
}
