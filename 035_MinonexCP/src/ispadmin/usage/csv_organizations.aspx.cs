/*
 * Serves the organization usage report as a downloadable CSV attachment. Page_Load asks the
 * provisioning engine to build the report asynchronously, then polls until it completes. Only then
 * does SendFile fetch the report text, pass each comma-separated field through the page's @_
 * lookup and write the result to a cleared response. If polling runs out, the page throws with a
 * message from @_ instead.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.CP;

namespace Minonex.CP.ispadmin.usage
{
	public class csv_organizations : Minonex.CP.ispadmin.usage.UsagePage
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			LocalLog.Log("Downloading CSV Report for all organizations.");
			if( IsFileReady() )
			{
				SendFile();
			}
			else
			{
				throw new Exception( this.@_("MSGID_434") );
			}
		}

		private bool IsFileReady()
		{
			// The loop makes ten checks with a 10-second pause after each miss, so the request
			// blocks for about 100 seconds at most before this returns false.
			int iterCount = 10;

			Minonex.WVH.IProvEngineConn peconn = ConnectionManager.CurrentProvEngine();
			string correlation_id = peconn.AsyncGetCSVReport( Minonex.WVH.ReportType.OrganizationCSVReport );
            
			while( iterCount-- > 0 )
			{
				if( peconn.CheckCompletion( correlation_id ) )
				{
					return true;
				}
				else
				{
					System.Threading.Thread.Sleep(10 * 1000);					
				}
			}
			return false;
		}
			
		/// <summary>
		/// The body is empty because the page's output comes from SendFile writing straight to the
		/// response.
		/// </summary>
		protected override void RenderCanvas(ref Minonex.Lib.UI.Html html)
		{
		}

		private string  I18NConvert(string cvs_report)
		{
			string[] cvs_strings = cvs_report.Split(',');
			string i18n_report = null;
			for(int i = 0; i < cvs_strings.Length; i++)
			{
				if( i == cvs_strings.Length -1 )
				{
					i18n_report += this.@_(cvs_strings[i]);
				}
				else
				{
					i18n_report += this.@_(cvs_strings[i]) + ",";
				}
			}
			return i18n_report;
		}
		
		private void SendFile()
		{
			try
			{
				EnsureChildControls();
				Minonex.WVH.IProvEngineConn peconn = ConnectionManager.CurrentProvEngine();
				string cvs_report = peconn.GetCSVReport( Minonex.WVH.ReportType.OrganizationCSVReport );
				cvs_report = I18NConvert(cvs_report);
				// Clears the headers and any buffered output so the download holds only the report
				// text.
				Page.Response.ClearHeaders();
				Page.Response.Clear();
				Page.Response.Expires=-1;
				Page.Response.Buffer=true;
				Page.Response.AddHeader("Pragma","no-store");
				Page.Response.ContentType = "application/octet-stream";
				Page.Response.AppendHeader("Content-Disposition", "attachment; filename=organizations_csv_report.txt");
				Page.Response.Flush();
				Page.Response.Write(cvs_report);
				Page.Response.End();				
			}
			catch(Exception exception)
			{					
				this.SetErrorMessage("An error was encountered while generating the report : " + exception.Message);
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
