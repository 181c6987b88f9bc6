using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Remoting.FileManager;


	/// <summary>
	/// Summary description for Download.
	/// </summary>
	/// 
namespace Minonex.Services.FileManager
{
	public class Download : System.Web.UI.Page
	{

		FileManagerRemoteInterface mRO = null;
		FMSessionStruct SID;
		bool status = false;
		string fullPath;
		string session;
		public Download()
		{
		}



		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				//Use  QueryString because this page is invoked from the URL of the web browser
				session = Request.QueryString["SID"];
				string file = Request.QueryString["file"];
				try
				{
					if(	session != null &&
							file != null)
					{
						mRO = FMWeb.GetRemoteInterface();
						try
						{
							SID = mRO.getSession(session);
						}
						catch (Exception )
						{
							this.Response.Redirect("timeout.aspx");
						}
					}

					//Get the current complete file path ie the starting point for reading
					this.fullPath = System.IO.Path.GetFullPath(	this.SID.FileSystemRoot + "\\" +
																												this.SID.FMCurrDir + "\\" +
																												file);
					string rootPath = System.IO.Path.GetFullPath(this.SID.FileSystemRoot + "\\");
					if (!rootPath.EndsWith("\\"))
					{
						rootPath += "\\";
					}
					this.status = this.fullPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase);
				}
				catch( Exception)
				{
					this.status = false;
				}
			}
		}


		protected override void Render(HtmlTextWriter writer)
		{
			Response.ClearContent();
			Response.ClearHeaders();
			if(this.status == true)
			{
				Response.ContentType="application/octet-stream";
				string file = "attachment; filename=" + Request.QueryString["file"];
				Response.AddHeader("Content-Disposition", file);
			
				long finfo = 0;
				const int MAXBLOCKSIZE = 65536;

				//Keep transmitting till we return a byte array fewer than MAXBLOCKSIZE in length
				//that means we are at the end of the file
				while ( true ) 
				{
					byte[] fileBytes = this.mRO.ReadBytesFromFile(fullPath, this.session, finfo, MAXBLOCKSIZE);
					finfo = finfo + fileBytes.Length;
					Response.BinaryWrite(fileBytes);
					if (fileBytes.Length < MAXBLOCKSIZE ) break;
				}
			}
			else
			{
				Response.ContentType="text/html";
				string str = _("MSGID_WVH_2F07AC2E");
				Response.Write("<html><body>" + str + "</html></body>");
			}
			
		}

		public static string _(string str)
		{
			return str;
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
