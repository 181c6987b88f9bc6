/*
 * Builds a per-user FTP form and converts between it and MSFTPVSCUserConfig. In read-only mode it
 * adds the site link, port and permission rows and hides the buttons; every mode shows the user
 * logging checkbox. LoadForm fills the rows from defaults or from a user config, and can take
 * logging and permissions from the site config instead. The mapTo and GetProperties methods read
 * the rows back.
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
public class UserAdminForms : FormTable {

    public UserAdminForms() {
    }

	protected
	override
	void
	OnInit(EventArgs e)
	{
		if(Mode==FormTableMode.Readonly)
		{ 
			Rows.Add(new SubtitleRow(_("MSGID_WVH_1B768DDA")));
			TextBoxRow FTPURLBox = new TextBoxRow("URL", _("MSGID_WVH_1D32CB84"));
			FTPURLBox.EditStyle = FormTableRowStyle.Static;
			FTPURLBox.EncodeHtml= false; 
			Rows.Add(FTPURLBox);
			Rows.Add(new NumericRow("port", _("MSGID_WVH_1E06ABBE")));
		}

		if(Mode==FormTableMode.Readonly)
		{
			Rows.Add(new SubtitleRow(_("MSGID_WVH_352B4788")));
			Rows.Add(new CheckBoxRow("IISPermRead", _("MSGID_WVH_389464F3"),Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString()));
			Rows.Add(new CheckBoxRow("IISPermWrite", _("MSGID_WVH_90D216"),Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString()));
		}
		
		Rows.Add(new SubtitleRow(_("MSGID_WVH_38EBF04C")));
		Rows.Add(new CheckBoxRow("UserLog", _("MSGID_WVH_DB0911C"),Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString()));
		
		if ( Mode==FormTableMode.Readonly )
		{
			HasButtons = false;
		}
	}

	public void LoadForm()
	{
		SortedList values = new SortedList();
		values.Add("UserLog", false);

		values.Add("IISPermRead", true);
		values.Add("IISPermWrite", false);
		SetFormProperties(values);
	}

	public void LoadForm(MSFTPVSCConfig siteInfo,MSFTPVSCUserConfig info)
	{
		// Defaults to taking logging and permissions from the user config.
		LoadForm(siteInfo,info,true);
	}
	public void LoadForm(MSFTPVSCConfig siteInfo,MSFTPVSCUserConfig info, bool bloadfromuserconfig)
	{
		SortedList values = mapFromUserMetaProperties(siteInfo,info,bloadfromuserconfig);
		SetFormProperties(values);
	}

	public SortedList mapFromUserMetaProperties(MSFTPVSCConfig siteInfo, MSFTPVSCUserConfig info,bool bloadfromuserconfig)
    	{
    		SortedList userInfo = new SortedList();

		int iLen = info.URL.LastIndexOf(":");
		if((iLen>3) )
			info.URL = info.URL.Substring(0,iLen);
		if ((info.port!= 21) && (!info.URL.EndsWith(Convert.ToString (info.port,10))) )
			info.URL = info.URL+":"+Convert.ToString(info.port,10);
    		// The URL is attribute-encoded inside href and HTML-encoded as link text, because the
    		// read-only URL row renders its value without encoding.
    		userInfo.Add("URL","<a href=\""+ HttpUtility.HtmlAttributeEncode(info.URL) + "\" target=new><u>"+HttpUtility.HtmlEncode(info.URL)+"</u></a>");
    		// When false, the site's SiteLogs and permissions stand in for the user values, so
    		// UserLog follows site logging.
    		if(bloadfromuserconfig )
    		{
 			userInfo.Add("UserLog", info.UserLog);
 			userInfo.Add("IISPermRead", info.IISPermRead);
 			userInfo.Add("IISPermWrite", info.IISPermWrite);
 		}
 		else
 		{
 			userInfo.Add("UserLog", siteInfo.SiteLogs);
 			userInfo.Add("IISPermRead", siteInfo.IISPermRead);
 			userInfo.Add("IISPermWrite", siteInfo.IISPermWrite);
 		}
 		userInfo.Add("port", info.port);
 		return userInfo;
   	}
   	
   	public MSFTPVSCUserConfig mapToUserMetaProperties(MSFTPVSCUserConfig info)
	{
		IDictionary prop = GetFormProperties();
		mapToUserMetaProperties(prop,info);
    return info;
	}

	public MSFTPVSCUserConfig mapToUserMetaProperties(IDictionary prop,MSFTPVSCUserConfig info)
	{
      		info.URL = prop["URL"].ToString();
		info.UserLog	= Convert.ToBoolean (prop["UserLog"]);
		info.IISPermRead = Convert.ToBoolean (prop["IISPermRead"]); 
		info.IISPermWrite = Convert.ToBoolean (prop["IISPermWrite"]); 
		// Convert.ToInt32 gives 0 for a null port and throws FormatException on non-numeric text.
		info.port = Convert.ToInt32 (prop["port"]);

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
		// The mapper from the new EDictionary is filled and the dictionary is returned; URL is not
		// copied here.
		MSFTPVSCUserConfig info = (MSFTPVSCUserConfig) PNL_Props.GetMapper (typeof(MSFTPVSCUserConfig));
		
		info.UserLog	= Convert.ToBoolean (prop["UserLog"]);
		info.IISPermRead = Convert.ToBoolean (prop["IISPermRead"]); 
		info.IISPermWrite = Convert.ToBoolean (prop["IISPermWrite"]); 

		info.port = Convert.ToInt32 (prop["port"]);

		return PNL_Props;
    }
}
}
