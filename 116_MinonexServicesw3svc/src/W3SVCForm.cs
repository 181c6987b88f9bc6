/*
 * Shows the web service settings of one site, mostly as read-only rows. The constructor copies
 * flags from the config, and OnInit reads them together with Mode to decide which rows are
 * created. One of those rows is an ASP.NET version row that is either an editable dropdown or a
 * plain display row. LoadForm turns the config into a SortedList keyed by row name with
 * mapFromW3SvcVSCConfig and passes it to SetFormProperties. Two helpers feed the version row: one
 * asks the engine from ConnectionManager whether switching is allowed, the other lists versions
 * from the local registry.
 */
namespace Minonex.Services.w3svc
{
        using System;
        using Minonex.CP;
        using Minonex.CP.Lib;
        using Minonex.Lib;
        using Minonex.Lib.Collections;
        using Minonex.Lib.UI;
        using Minonex.Lib.UI.FormTable;
        using FormTable = Minonex.Lib.UI.FormTable;
        using System.Collections;
        using Minonex.Lib.WVH;
        using Minonex.WVH;
        using Microsoft.Win32;


    public class W3SVCForm : FormTable.FormTable
        {
                /// <summary>
                /// OnInit stores these four row references as it adds the rows, giving the instance
                /// direct access to the default document and footer rows and their checkboxes.
                /// </summary>
                private FormTable.TextBoxRow defaultdoc;
                private FormTable.TextBoxRow defaultfooter;
                private FormTable.CheckBoxRow enabledefaultdoc;
                private FormTable.CheckBoxRow enabledefaultfooter;
                /// <summary>
                /// The flags below hold config values that OnInit reads while deciding which
                /// optional rows to build.
                /// </summary>
                private bool bSiteLogs = true;
                private bool bChangeLogFormat;
                private bool bCpuQuota;
                private bool bBWQuota;
                private bool DisplayDefaultDoc;
                private bool DisplayDefaultFooter;
                private bool sharessl;
                private bool ipBased;
                private bool bEnableDotNet;
                private bool bSwitchDotNetVersion;

                /// <summary>
                /// Caches the config flags OnInit needs, because the rows are built there and not
                /// in the constructor. Each cast to W3SvcConfig requires config to be a W3SvcConfig
                /// at run time, or it throws InvalidCastException. A null config throws
                /// NullReferenceException on the first property read.
                /// </summary>
                public W3SVCForm(W3SvcVSCConfig config)
                {
                        bSiteLogs = ((W3SvcConfig)config).SiteLogs;
                        bChangeLogFormat = ((W3SvcConfig)config).ChangeLogFormat;

                        bBWQuota = ((W3SvcConfig)config).EnableBWQuota;
                        DisplayDefaultDoc = ((W3SvcConfig)config).DocEnableDefault;
                        DisplayDefaultFooter = ((W3SvcConfig)config).DocEnableFooter;
                        sharessl = config.SharedSSL;
                        ipBased = ((W3SvcConfig)config).IpBased;
                        bEnableDotNet = config.EnableDotNet;
                }
                /// <summary>
                /// Reads the Settings data for the key made from OUKey(1) through the engine from
                /// ConnectionManager.CurrentProvEngine(). It returns that data's
                /// switchASPNetVersion entry cast to bool. Anything that throws along the way,
                /// including that cast, is caught and gives false. OnInit then falls back to a
                /// read-only version row.
                /// </summary>
                private bool AllowedToChangeASPNet()
                {
                        try
                        {
                                IProvEngine objPEng = ConnectionManager.CurrentProvEngine();
                                OUKey key = new OUKey(1);
                                EDictionary Data = objPEng.GetConfigDataFromKey(key, "Settings", "None");
                                return (bool)Data["switchASPNetVersion"];
                        }
                        catch (Exception)
                        {
                                return false;
                        }
                }
                /// <summary>
                /// Collects ASP.NET version names from the local machine registry. A subkey of
                /// SOFTWARE\Microsoft\ASP.NET counts only if it has a DllFullPath value. Names are
                /// joined with commas and split at the end: if subkeys "A" and "B" both qualify,
                /// sKeys becomes "A,B" and the result is {"A","B"}.
                /// </summary>
                private String[] GetASPNetVersions()
                {
                        RegistryKey rootwebsoftwareKey = null;
                        String sKeys = null;
                        rootwebsoftwareKey =  Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\ASP.NET");
                        String[] sNames = rootwebsoftwareKey.GetSubKeyNames();
                        foreach(String sName in sNames) 
                        {
                                
                                // Each name is opened again by its full path from HKLM, not
                                // relative to the parent key. The same variable is reused for it.
                                rootwebsoftwareKey =  Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\ASP.NET\"+sName);
                                if(rootwebsoftwareKey.GetValue("DllFullPath") != null)
                                {
                                        if(sKeys == null)
                                        {
                                                sKeys = sName.ToString();
                                        }
                                        else
                                        {
                                                sKeys = sKeys + "," + sName.ToString();
                                        }
                                }
                        }
                        // With no qualifying subkey, sKeys is still null. An empty array is
                        // returned instead of splitting, so the dropdown gets no items.
                        if(sKeys == null)
                        {
                                return new String[0];
                        }
                        return sKeys.Split(',');
                }

                /// <summary>
                /// Adds rows from top to bottom in the order they are shown. Which optional rows
                /// exist depends on the flags cached by the constructor and on Mode. Mode must
                /// therefore be set before OnInit runs for the mode checks to take effect.
                /// </summary>
                protected override void OnInit (EventArgs e)
                {

                        Rows.Add(new SubtitleRow (_("MSGID_WVH_21BB391")));
                        // The URL rows are display-only and have HTML encoding turned off.
                        // mapFromW3SvcVSCConfig supplies their values as ready-made anchor tags,
                        // which would otherwise be shown as text.
                        FormTable.TextBoxRow LiveURL = new FormTable.TextBoxRow ("URL", _("MSGID_WVH_1E009E05"));
                        LiveURL.EditStyle = FormTableRowStyle.Display;
                        LiveURL.EncodeHtml = false;
                        Rows.Add(LiveURL);
                        FormTable.TextBoxRow PreviewURL = new FormTable.TextBoxRow ("PreviewURL", _("MSGID_WVH_115F87EC"));
                        PreviewURL.EditStyle = FormTableRowStyle.Display;
                        PreviewURL.EncodeHtml = false;
                        Rows.Add(PreviewURL);
                        // The shared SSL URL row exists only when the config enables shared SSL.
                        // Its value is put into the data list either way.
                        if (sharessl == true) 
                        {
                                FormTable.TextBoxRow SharedSSLURL = new FormTable.TextBoxRow ("SharedSSLURL", _("MSGID_WVH_258A5151"));
                                SharedSSLURL.EditStyle = FormTableRowStyle.Display;
                                SharedSSLURL.EncodeHtml = false;
                                Rows.Add(SharedSSLURL);
                        }
                        Rows.Add(new SubtitleRow (_("MSGID_WVH_A27C976")));
                        // Every checkbox row here gets its icon path from Globals.LoginLevelData;
                        // if the IconPath entry is null, the ToString call throws
                        // NullReferenceException.
                        FormTable.CheckBoxRow EnableDotNet = new FormTable.CheckBoxRow ("EnableDotNet", _("MSGID_WVH_17506176"), Globals.LoginLevelData ["IconPath"].ToString());
                        EnableDotNet.EditStyle = FormTableRowStyle.Display;
                        Rows.Add(EnableDotNet);
                        // The version row is added only when .NET is enabled. Whether it is a
                        // dropdown or a display text row depends on AllowedToChangeASPNet. Both
                        // kinds use the key ASPNetVersion, so the same data entry fills either
                        // one.
                        if(bEnableDotNet == true)
                        {
                                if(AllowedToChangeASPNet())
                                {
                                        FormTable.DropDownListRow ASPNetVersion = new FormTable.DropDownListRow ("ASPNetVersion", "Microsoft .NET Version");
                                        String[] AspNetVersions = GetASPNetVersions();
                                        foreach (String aspNetVersion in AspNetVersions) 
                                        {
                                                // The same string is passed for both arguments, so
                                                // each item's value equals its text.
                                                ASPNetVersion.AddItem(aspNetVersion, aspNetVersion);
                                        }
                                        Rows.Add(ASPNetVersion);
                                }
                                else
                                {
                                        FormTable.TextBoxRow ASPNetVersion = new FormTable.TextBoxRow ("ASPNetVersion", "Microsoft .NET Version");
                                        ASPNetVersion.EditStyle = FormTableRowStyle.Display;
                                        Rows.Add(ASPNetVersion);
                                }
                        }
                        // The default SSL row appears only for sites whose config has IpBased set.
                        if (ipBased == true) 
                        {
                                FormTable.CheckBoxRow DefaultSSL = new FormTable.CheckBoxRow ("DefaultSSL", _("MSGID_WVH_A5B79B1"), Globals.LoginLevelData ["IconPath"].ToString());
                                DefaultSSL.EditStyle = FormTableRowStyle.Display;
                                Rows.Add(DefaultSSL);
                        }
                        FormTable.CheckBoxRow SSL = new FormTable.CheckBoxRow ("SSL", _("MSGID_WVH_47301EC"), Globals.LoginLevelData ["IconPath"].ToString());
                        SSL.EditStyle = FormTableRowStyle.Display;
                        Rows.Add(SSL);
                        FormTable.CheckBoxRow SSI = new FormTable.CheckBoxRow ("SSI", _("MSGID_WVH_2A9F6012"), Globals.LoginLevelData ["IconPath"].ToString());
                        SSI.EditStyle = FormTableRowStyle.Display;
                        Rows.Add(SSI);
                        FormTable.CheckBoxRow SiteLogs = new FormTable.CheckBoxRow ("SiteLogs", _("MSGID_WVH_2AAE46C5"), Globals.LoginLevelData ["IconPath"].ToString());
                        SiteLogs.EditStyle = FormTableRowStyle.Display;
                        Rows.Add(SiteLogs);
                        FormTable.CheckBoxRow Hostheaders = new FormTable.CheckBoxRow ("Hostheaders", _("MSGID_WVH_368ADA8C"), Globals.LoginLevelData ["IconPath"].ToString());
                        Hostheaders.EditStyle = FormTableRowStyle.Display;
                        Rows.Add(Hostheaders);
                        // MaxSubdomains is a display text row because mapFromW3SvcVSCConfig
                        // supplies a sentence for it, not a number.
                        FormTable.TextBoxRow MaxSubdomains = new FormTable.TextBoxRow ("MaxSubdomains", _("MSGID_WVH_19307A3D"));
                        MaxSubdomains.EditStyle = FormTableRowStyle.Display;
                        Rows.Add(MaxSubdomains);
                        Rows.Add(new SubtitleRow (_("MSGID_WVH_38EBF04C")));
                       // The LogType row can turn out three ways. With site logs on and format
                       // changes allowed, it is a dropdown. With site logs on but no change
                       // allowed, it is a display text row, and only in display mode. Otherwise no
                       // LogType row is added, although the data list still carries a LogType
                       // value.
                       if (bSiteLogs == true) 
                        {
                                if (bChangeLogFormat == true) 
                                {
                                        FormTable.DropDownListRow LogType = new FormTable.DropDownListRow ("LogType", _("MSGID_WVH_132B9AB3"));
                                        // The dropdown values are these fixed English format
                                        // names; only the visible text goes through _().
                                        LogType.AddItem("W3C Extended Log File Format", _("MSGID_WVH_2E053B06"));
                                        LogType.AddItem("Microsoft IIS Log File Format", _("MSGID_WVH_12F684D7"));
                                        LogType.AddItem("NCSA Common Log File Format", _("MSGID_WVH_35F471F2"));
                                        Rows.Add(LogType);
                                } 
                                else if (this.Mode == FormTableMode.Display) 
                                {
                                        FormTable.TextBoxRow LogType = new FormTable.TextBoxRow ("LogType", _("MSGID_WVH_22FC8779"));
                                        LogType.EditStyle = FormTableRowStyle.Display;
                                        Rows.Add(LogType);
                                }
                        }
                        // MaxConnections is an InfiniteNumericRow. mapFromW3SvcVSCConfig puts a
                        // message in place of a MaxConnections of -1 and a number for any other
                        // value.
                        FormTable.InfiniteNumericRow MaxConnections = new FormTable.InfiniteNumericRow ("MaxConnections", _("MSGID_WVH_136823E9"));
                        MaxConnections.Required = true;
                        MaxConnections.EditStyle = FormTableRowStyle.Display;
                        Rows.Add(MaxConnections);
                        FormTable.NumericRow ExpectedHits = new FormTable.NumericRow ("ExpectedHits", _("MSGID_WVH_23BA84DD"));
                        ExpectedHits.Unit = Units.None;
                        ExpectedHits.EditStyle = FormTableRowStyle.Display;
                        Rows.Add(ExpectedHits);
                        // Several rows are not given EditStyle = Display: Timeout,
                        // EnableReverseDNS, the default document and footer rows, Read, Write and
                        // Browsing.
                        FormTable.NumericRow Timeout = new FormTable.NumericRow ("Timeout", _("MSGID_WVH_10FA044C"));
                        Timeout.Required = true;
                        Timeout.Unit = Units.Seconds;
                        Rows.Add(Timeout);
                        Rows.Add(new FormTable.CheckBoxRow ("EnableReverseDNS", _("MSGID_WVH_F82B19C"), Globals.LoginLevelData ["IconPath"].ToString()));
                        // The DefaultDocument label depends on both Mode and the DocEnableDefault
                        // flag. One label is used only outside display mode with the flag set; the
                        // other covers every remaining case.
                        Rows.Add(enabledefaultdoc = new FormTable.CheckBoxRow ("DocEnableDefault", _("MSGID_WVH_4EC1456"), Globals.LoginLevelData ["IconPath"].ToString()));
                        if (this.Mode != FormTableMode.Display && DisplayDefaultDoc == true)
                        {
                                Rows.Add(defaultdoc = new FormTable.TextBoxRow ("DefaultDocument", _("MSGID_WVH_144465E7")));
                        } 
                        else 
                        {
                                Rows.Add(defaultdoc = new FormTable.TextBoxRow ("DefaultDocument", _("MSGID_WVH_3A9EDDC6")));
                        }
                        // The footer rows follow the same rule as the default document rows, keyed
                        // on Mode and DocEnableFooter.
                        Rows.Add(enabledefaultfooter = new FormTable.CheckBoxRow ("DocEnableFooter", _("MSGID_WVH_2007D461"), Globals.LoginLevelData ["IconPath"].ToString()));
                        if (this.Mode != FormTableMode.Display && DisplayDefaultFooter == true)
                        {
                                Rows.Add(defaultfooter = new FormTable.TextBoxRow ("DocFooterFile", _("MSGID_WVH_B68A0AA")));
                        }
                        else
                        {
                                Rows.Add(defaultfooter = new FormTable.TextBoxRow ("DocFooterFile", _("MSGID_WVH_19FEC3F4")));
                        }
                        // The quota subtitle is added once when either quota row will follow, so
                        // it never appears with nothing under it.
                        if (bCpuQuota || bBWQuota) 
                        {
                                Rows.Add(new SubtitleRow (_("MSGID_WVH_47D4086")));
                        }
                        if (bCpuQuota) 
                        {
                                FormTable.NumericRow CPUQuota = new FormTable.NumericRow ("CPUQuota", _("MSGID_WVH_2864F0B1"));
                                CPUQuota.Unit = Units.SecondsPerMinute;
                                CPUQuota.EditStyle = FormTableRowStyle.Display;
                                Rows.Add(CPUQuota);
                        }
                        if (bBWQuota) 
                        {
                                FormTable.NumericRow BandwidthQuota = new FormTable.NumericRow ("BandwidthQuota", _("MSGID_WVH_35129970"));
                                // The bandwidth quota row carries an extra localized text in its
                                // right column next to the number.
                                BandwidthQuota.ExtraRightColumnText = _("MSGID_WVH_38DD80CF");
                                BandwidthQuota.EditStyle = FormTableRowStyle.Display;
                                Rows.Add(BandwidthQuota);
                        }
                        Rows.Add(new FormTable.SubtitleRow(_("MSGID_WVH_341B554E")));
                        FormTable.CheckBoxRow Read = new FormTable.CheckBoxRow ("Read", _("MSGID_WVH_25A641E0"), Globals.LoginLevelData ["IconPath"].ToString());
                        Rows.Add(Read);
                        Rows.Add(new FormTable.CheckBoxRow ("Write", _("MSGID_WVH_2CD59E91"), Globals.LoginLevelData ["IconPath"].ToString()));
                        Rows.Add(new FormTable.CheckBoxRow ("Browsing", _("MSGID_WVH_33F25AE4"), Globals.LoginLevelData ["IconPath"].ToString()));

                        Rows.Add(new FormTable.SubtitleRow(_("MSGID_WVH_23434F49")));
                        FormTable.AutoRadioButtonsRow Execute = new FormTable.AutoRadioButtonsRow ("Execute", _("MSGID_WVH_7FF833F"));
                        Execute.AddItem (_("MSGID_WVH_52CCE6D"));
                        Execute.AddItem (_("MSGID_WVH_36E70DFC"));
                        Execute.AddItem (_("MSGID_WVH_205255DD"));
                        Execute.EditStyle = FormTableRowStyle.Display;
                        Rows.Add(Execute);

                        FormTable.AutoRadioButtonsRow ApplicationProtection = new FormTable.AutoRadioButtonsRow ("ApplicationProtection", _("MSGID_WVH_C33A7EA"));
                        ApplicationProtection.AddItem (_("MSGID_WVH_1A934FB8"));
                        ApplicationProtection.AddItem (_("MSGID_WVH_70EC40B"));
                        ApplicationProtection.EditStyle = FormTableRowStyle.Display;
                        Rows.Add(ApplicationProtection);

                        // Buttons are hidden in display mode and shown in every other mode.
                        if (this.Mode == FormTableMode.Display) 
                        {
                                this.HasButtons = false;
                        } 
                        else 
                        {
                                this.HasButtons = true;
                        }
                }

                /// <summary>
                /// Turns the config into row values with mapFromW3SvcVSCConfig and loads them into
                /// the form through SetFormProperties.
                /// </summary>
                public void LoadForm(W3SvcVSCConfig info)
                {
                        SortedList l = mapFromW3SvcVSCConfig (info);
                        SetFormProperties (l);
                }
                /// <summary>
                /// Builds a SortedList keyed by row name from the config. SortedList.Add throws
                /// ArgumentException on a repeated key, so each key may be added only once per
                /// call. Because info is cast to W3SvcConfig throughout, it must be one at run
                /// time.
                /// </summary>
                public SortedList mapFromW3SvcVSCConfig(W3SvcVSCConfig info)
                {
                        SortedList dataList = new SortedList ();
                        // Each URL value is an HTML anchor with the URL as both link and text,
                        // opening in a window named new. The URL rows show it unencoded.
                        dataList.Add ("URL", "<a href=" + info.URL + " target=new><u>" + info.URL + "</u></a>");
                        dataList.Add ("PreviewURL", "<a href=" + info.PreviewURL + " target=new><u>" + info.PreviewURL + "</u></a>");
                        dataList.Add ("SharedSSLURL", "<a href=" + info.SharedSSLURL + " target=new><u>" + info.SharedSSLURL + "</u></a>");
                        dataList.Add ("EnableDotNet", info.EnableDotNet);
                        dataList.Add ("DefaultSSL", ((W3SvcConfig)info).DefaultSSL);
                        dataList.Add ("SiteLogs", ((W3SvcConfig)info).SiteLogs);
                        dataList.Add ("LogType", info.LogType);
                        dataList.Add ("SSI", ((W3SvcConfig)info).SSI);
                        dataList.Add ("SSL", ((W3SvcConfig)info).SSL);
                        dataList.Add ("Hostheaders", ((W3SvcConfig)info).HostHeaders);
                        dataList.Add ("Timeout", ((W3SvcConfig)info).Timeout);
                        dataList.Add ("SharedSSL", info.SharedSSL);
                        dataList.Add ("SharedSSLHost", info.SharedSSLHost);
                        dataList.Add ("ASPNetVersion", info.ASPNetVersion);
                        var messageValue = "";
                        
                        // Builds the subdomain sentence. With CurrentSubDomainCount 3 and
                        // MaxSubDomains 10 it reads "3 Subdomains created out of 10". A
                        // MaxSubDomains of -1 ends it with the fixed unlimited word instead. The
                        // finished sentence is passed through _() as its key.
                        messageValue = ((W3SvcConfig)info).CurrentSubDomainCount + " Subdomains created out of ";
                        if (((W3SvcConfig)info).MaxSubDomains == -1) 
                        {
                                messageValue += "Unlimted";
                                dataList.Add ("MaxSubdomains", _(messageValue));
                        } else {
                                // Convert.ToBoolean is false only for 0, and then 0 is appended.
                                // Any other count is appended as it is, so 10 gives "... out of
                                // 10".
                                messageValue = messageValue + ((System.Convert.ToBoolean(((W3SvcConfig)info).MaxSubDomains) == true) ? ((W3SvcConfig)info).MaxSubDomains : 0);
                                dataList.Add ("MaxSubdomains", _(messageValue));
                        }
                        // Hits values 0, 1 and 2 each map to their own message. Any other value
                        // adds no ExpectedHits entry.
                        switch(((W3SvcConfig)info).Hits)
                        {

                        case 0:
                                dataList.Add ("ExpectedHits", _("MSGID_WVH_A0553F9"));
                                break;
                        case 1:
                                dataList.Add ("ExpectedHits", _("MSGID_WVH_20D4B877"));
                                break;
                        case 2:
                                dataList.Add ("ExpectedHits", _("MSGID_WVH_64AB8EE"));
                                break;

                        }
                        // A MaxConnections of -1 becomes a message; any other value goes in as the
                        // number.
                        if (((W3SvcConfig)info).MaxConnections == -1) 
                        {
                                dataList.Add ("MaxConnections", _("MSGID_WVH_37E7A24E"));
                        } 
                        else 
                        {
                                dataList.Add ("MaxConnections", ((W3SvcConfig)info).MaxConnections);
                        }
                        dataList.Add ("EnableReverseDNS", (((W3SvcConfig)info).ReverseDNS));
                        dataList.Add ("Read", ((W3SvcConfig)info).IISPermRead);
                        dataList.Add ("Write", ((W3SvcConfig)info).IISPermWrite);
                        dataList.Add ("Execute", ((W3SvcConfig)info).IISPermExec);
                        dataList.Add ("Browsing", ((W3SvcConfig)info).IISPermDirectoryBrowsing);
                        dataList.Add ("ApplicationProtection", ((W3SvcConfig)info).IISApplProtection);
                        dataList.Add ("DocEnableDefault", ((W3SvcConfig)info).DocEnableDefault);
                        // An empty DefaultDocument is replaced by a message, so the row does not
                        // show blank.
                        if (((W3SvcConfig)info).DefaultDocument == "") 
                        {
                                dataList.Add ("DefaultDocument", _("MSGID_WVH_25E86198"));
                        }
                        else 
                        {
                                dataList.Add ("DefaultDocument", ((W3SvcConfig)info).DefaultDocument);
                        }
                        dataList.Add ("DocEnableFooter", ((W3SvcConfig)info).DocEnableFooter);
                        // A footer file of "." is loaded as an empty string. An empty footer file
                        // adds no DocFooterFile key at all. Any other value adds both the file
                        // name and DocFooterString. The two conditions exclude each other, so
                        // DocFooterFile is added at most once.
                        if (((W3SvcConfig)info).DocFooterFile == ".") 
                        {
                                dataList.Add ("DocFooterFile", "");
                        }
                        if (((W3SvcConfig)info).DocFooterFile != "" && ((W3SvcConfig)info).DocFooterFile != ".") 
                        {
                                dataList.Add ("DocFooterFile", ((W3SvcConfig)info).DocFooterFile);
                                dataList.Add ("DocFooterString", ((W3SvcConfig)info).DocFooterString);
                        }
                        dataList.Add ("BandwidthQuota", ((W3SvcConfig)info).BandwidthQuota);
                        // The log type is stored a second time under the lowercase key logformat,
                        // so the same value can be read under both names.
                        dataList.Add ("logformat", info.LogType);
                        return dataList;
                }
        }
}
