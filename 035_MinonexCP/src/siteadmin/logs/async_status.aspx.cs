/*
 * Task status page. OnInit creates the status table and takes its history URL before base
 * initialisation, and RenderForm wraps the table in HTML with the task_status_page help id.
 */
using System;
using Minonex.CP;
using Minonex.CP.common;
using System.Web.UI;
using Minonex.CP.common.widgets;
using Minonex.CP.siteadmin;
using Minonex.Lib.UI;

namespace Minonex.CP.siteadmin.logs
{
  public class async_status : SiteAdminPage
  {
    private AsyncStatusTable async_status_tbl;

    protected override void OnInit(EventArgs e)
    {
      async_status_tbl = new AsyncStatusTable();
      HistoryTrailUrl = async_status_tbl.HistoryURL;
      base.OnInit(e);
    }

    public override void RenderForm()
    {

      Minonex.Lib.UI.Html theHtml = new Minonex.Lib.UI.Html();
      theHtml += async_status_tbl;
      HelpId = "task_status_page";
      SetHtml(theHtml);
    }
  }
}
