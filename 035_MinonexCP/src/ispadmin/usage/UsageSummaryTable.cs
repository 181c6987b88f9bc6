/*
 * Shows summary counts of services, components, organizations and resellers in a form table
 * without buttons, and provides a usage report toolbar. OnInit adds one row per count, adding the
 * reseller and organization rows only when their flags are set, with wording that depends on
 * appliance mode. LoadForm then fills those rows by key. On ISP installs the toolbar offers a
 * usage collection command, which starts an asynchronous collection on the current provisioning
 * engine and redirects to the status page, passing overview.aspx along.
 */
using System;
using System.Collections;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;


namespace Minonex.CP.ispadmin.usage {

/// <summary>
/// Summary of the Usage of entire setup.
/// </summary>
public class UsageSummaryTable : FormTable {
  protected ComponentBundle[]       sinfoList;
  protected EDictionary            resellerSummary;
  protected bool                    showResellerCount;
  protected bool                    showOrgCount;
    protected SiteInfo _siteInfo;

  public UsageSummaryTable(ComponentBundle[] sinfoList, EDictionary resellerSummary,
    bool showResellerCount,    bool showOrgCount) {
    this.sinfoList    = sinfoList;
    this.resellerSummary  = resellerSummary;
    this.showResellerCount = showResellerCount;
    this.showOrgCount  = showOrgCount;
  }

    public UsageSummaryTable(ComponentBundle[] sinfoList, EDictionary resellerSummary, bool showResellerCount, bool showOrgCount, SiteInfo _siteInfo)
    {
        this.sinfoList = sinfoList;
        this.resellerSummary = resellerSummary;
        this.showResellerCount = showResellerCount;
        this.showOrgCount = showOrgCount;
        this._siteInfo = _siteInfo;
    }

  protected override void OnInit(EventArgs e) {
    Rows.Add( new TextBoxRow("nservices",  _("MSGID_910")) );
    Rows.Add( new TextBoxRow("ncomponents",   _("MSGID_770")) );
    if (showResellerCount) {
      if (Globals.IsAppliance) {
        Rows.Add( new TextBoxRow("nresellers", _("MSGID_10ED71A6")) ); // "Number of resellers"
      } else {
        Rows.Add( new TextBoxRow("nresellers", _("MSGID_491")) ); // "Number of reseller accounts"
      }
    }

    if (showOrgCount) {
      if (Globals.IsAppliance) {
        Rows.Add( new TextBoxRow("nous",    _("MSGID_1B2AA6BD")) ); // "Number of users"
      } else {
        Rows.Add( new TextBoxRow("nous",    _("MSGID_575")) ); // "Number of organizations"
      }
    }
    
    HasButtons = false;
  }

  public void LoadForm() {
    Hashtable   stab  = new Hashtable();

    int      ncomponents  = 0;

    // With a reseller summary, the component count sums each bundle's ComponentList. Otherwise,
    // with site info, it sums VirtualServiceComponents over the first sinfoList.Length site
    // services. With neither, the count stays 0.
    if (resellerSummary != null) {
      for (int k = 0; k < sinfoList.Length; k++) {
        ncomponents += sinfoList[k].ComponentList.Length;
      }
    }else if(_siteInfo != null) {
        for (int i = 0; i < sinfoList.Length; i++)
        {
            ncomponents += _siteInfo.Services[i].VirtualServiceComponents.Length;
        }
    }

    stab.Add("ncomponents", ncomponents);

    stab.Add("nservices",  sinfoList.Length);

    // The organization and reseller counts come from the summary's "sites" and "resellers"
    // entries; without a summary those keys are not set.
    if (resellerSummary != null) {
      stab.Add("nous",      resellerSummary["sites"]);
      stab.Add("nresellers", resellerSummary["resellers"]);
    }

    SetFormProperties(stab);
  }

}


public class UsageReportToolbar: IEToolbar {
  private bool _hasresellers;

  public UsageReportToolbar(IEToolbar.Position position, bool bhasresellers) {
    ToolbarCommand += new System.Web.UI.WebControls.CommandEventHandler(OnToolbarCommand);
    MenuPosition  = position;

    NeedSeparator  = true;    
    _hasresellers = bhasresellers;
  }
  
  private void OnToolbarCommand(object sender, System.Web.UI.WebControls.CommandEventArgs e) {
    // Command names other than "usage_collection" are ignored.
    if (e.CommandName == "usage_collection") {
        IProvEngineConn pec = ConnectionManager.CurrentProvEngine();

      // do async collection.
      string outputHref = pec.AsyncCollectUsage();
      ISPAdminGlobals.RedirectToAsyncStatusPage(outputHref, "overview.aspx");
      return;
    }  
  }

  protected override void OnInit(EventArgs e) {

    // The collection item is added only on ISP installs.
    if (Globals.IsISP) {
      AddItem(_("MSGID_1142"), "usage_collection");
    }

  }

}
}


// vim: ts=2 expandtab :
