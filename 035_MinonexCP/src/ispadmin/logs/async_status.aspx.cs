/*
 * Shows the status table of asynchronous tasks. The table is created in OnInit, before
 * base.OnInit, so that its history URL becomes the page's history trail, and RenderForm later
 * places that same table on the page.
 */
using System;
using System.Web;
using Minonex.CP.common.widgets;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Microsoft.Web.UI.WebControls;

namespace Minonex.CP.ispadmin.logs 
{
public class async_status : ISPAdminPage
{

  private Minonex.CP.common.widgets.AsyncStatusTable async_status_tbl=null;



  protected override void OnInit(EventArgs e) 
  {
    async_status_tbl = new AsyncStatusTable();
    HistoryTrailUrl  = async_status_tbl.HistoryURL;
    base.OnInit(e);
  }

  public override void RenderForm()
  {
    Html html = new Html();
    html += async_status_tbl;
    HelpId="task_status_page";
 
    Globals.PageNameValue   = _("MSGID_426A399");

    SetHtml(html);
  }

}

}
