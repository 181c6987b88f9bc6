using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Minonex.CP.siteadmin.logs 
{	
/// <summary>
/// 	Summary description for ad search.
/// </summary>
public class adsearch : SiteAdminPage
{
	
	Minonex.Lib.UI.FormTable.DateRangeRow r;
	
	
	private void Page_Load(object sender, System.EventArgs e)
	{
	}
	
	public override void Action_Handler(object sender, CommandEventArgs e)
	{
		// Command names other than "cancel" and "search" do nothing and leave the page showing.
		switch (e.CommandName)
		{
		case "cancel":
			// Cancel sends no range, so the list opens unfiltered.
			Response.Redirect ("actionlog_list.aspx");
			break;
			
		case "search":
			// Fixed times are appended to the parsed dates, so even a one-day range reaches that
			// day's 23:59:59 instead of matching a single instant.
			Response.Redirect ("actionlog_list.aspx?StartTime=" + 
				Minonex.CP.common.widgets.actionlog.ActionLogCommon.parsedate (r.FromDate) + 
				" 00:00:01.00&EndTime=" +
				Minonex.CP.common.widgets.actionlog.ActionLogCommon.parsedate (r.ToDate) + 
				" 23:59:59.00");
			break;
		}
	}
			
	protected override void OnInit(EventArgs e)
	{
		//
		// CODEGEN: This call is required by the ASP.NET Windows Form Designer.
		//
		InitializeComponent();
		base.OnInit(e);
	}
		
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{    
		this.Load += new System.EventHandler(this.Page_Load);
	}
}
}
