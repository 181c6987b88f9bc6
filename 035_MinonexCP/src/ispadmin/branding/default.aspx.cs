/*
 * Lets an ISP administrator upload, download and set the default branding files (style sheet,
 * banner and logo) for the Reseller, Organization and User levels. Rendering, default handling and
 * uploads are handed to the shared BrandingForm instance, which fills the _results list;
 * OnPreRender passes that list back to it. A download can arrive as a "download" command or as a
 * "download" request parameter. Both paths end in DownloadFileToClient, which fetches the blob
 * from the provisioning engine and writes it out as an attachment.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Collections;

using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.UI;

namespace Minonex.CP.ispadmin.branding
{
   /// <summary>
   /// This class creates a branding page that has Ispadmins' UI in it.
   /// </summary>
   public class Branding : ISPAdminPage
   {
		/// <summary>
		/// Holds the messages BrandingForm gathers during this request. It stays null unless the
		/// add or setDefault command ran, and is passed as is to PrepPreRender.
		/// </summary>
		private ArrayList _results;

		#region ISPAdminPage Abstract Functions
		/// <summary>
		/// Desc: HTML Action Handler
		/// </summary>
		public override void Action_Handler(Object sender, CommandEventArgs e) 
		{	
			switch (e.CommandName)
            		{
				case "cancel":
                        		Response.Redirect (Globals.ISPAdminPath);
                				break;

				case "add":
					UploadFiles();
                				break;

				case "download":
					// The argument names a blob such as "ResellerLogo", which HandleDownload maps
					// to a fixed file name.
					HandleDownload(e.CommandArgument as string);
					break;

				case "setDefault":
					// A fresh list is made here so that only messages from this command are shown.
					_results = new ArrayList();
					Minonex.WVH.Skins.BrandingForm.GetInstance().HandleSetDefault(e.CommandArgument as string, this, _results);
					break;

				default:
					break;
			}
		}

		public override void RenderForm()
		{
			if (RequireRole(SecondaryLoginRole.ISPADMIN)) 
			{
				HelpId = "branding";
				Minonex.WVH.Skins.BrandingForm.GetInstance().RenderForm(this);
			}
		}

		/// <summary>
		/// returns string names of possible user types of the current login.
		/// </summary>
		/// <returns></returns>
		public override string[] GetUserList()
		{
			// This order drives the upload loop and the form field names it builds, e.g.
			// "Reseller_Css".
			return new string[] {"Reseller", "Organization", "User"};
		}

		protected override void OnPreRender(EventArgs e)
		{
			Minonex.WVH.Skins.BrandingForm.GetInstance().PrepPreRender(_results);
			base.OnPreRender(e);
		}

		#endregion

		/// <summary>
		/// Serves the blob under a fixed download name, and an unknown type does nothing. The user
		/// style sheet is named "UserCssFile.css", which does not follow the pattern of the others.
		/// </summary>
		private void HandleDownload(string type)
		{
			switch (type) 
			{
				case "ResellerCss":
					DownloadFileToClient("ResellerCss", "ResellerCss.css");
					break;
				case "ResellerBanner":
					DownloadFileToClient("ResellerBanner", "ResellerBanner.gif");
					break;
				case "ResellerLogo":
					DownloadFileToClient("ResellerLogo", "ResellerLogo.gif");
					break;
				case "OrganizationCss":
					DownloadFileToClient("OrganizationCss", "OrganizationCss.css");
					break;
				case "OrganizationBanner":
					DownloadFileToClient("OrganizationBanner", "OrganizationBanner.gif");
					break;
				case "OrganizationLogo":
					DownloadFileToClient("OrganizationLogo", "OrganizationLogo.gif");
					break;
				case "UserCss":
					DownloadFileToClient("UserCss", "UserCssFile.css");
					break;
				case "UserBanner":
					DownloadFileToClient("UserBanner", "UserBanner.gif");
					break;
				case "UserLogo":
					DownloadFileToClient("UserLogo", "UserLogo.gif");
					break;
				default:
					break;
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

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The parameter uses snake_case names such as "reseller_css", which SaveFile maps to
			// blob names. A matched download then replaces the page output.
			string download = Request["download"];
			if( download != null )
			{
				SaveFile( download );
			}
		}
 
		/// <summary>
		/// Desc: Downloads the specified blob & filepath onto the client.
		/// </summary>
		private void DownloadAndSave(string type) 
		{
			IProvEngineConn provEngineConn = ConnectionManager.CurrentProvEngine();
			// The "value" of the config entry becomes the suggested file name. An empty value
			// makes DownloadFileToClient skip the download.
			EDictionary retVal = provEngineConn.DownloadBrandingConfig(type);
			string filepath = (string)retVal["value"];
			DownloadFileToClient( type, filepath );
		}

		/// <summary>
		/// Desc: Downloads the file depending on the type.
		/// </summary>
		private void DownloadAndSaveLogoFile(string type) 
		{
			IProvEngineConn provEngineConn = ConnectionManager.CurrentProvEngine();
			EDictionary retVal = provEngineConn.DownloadBrandingConfig(type);
			string filepath = (string) retVal["value"];

            string strName = "";

            // When the stored value begins with this six-character prefix, the prefix is dropped,
            // so "RI0549logo.gif" is offered as "logo.gif".
            if (filepath.StartsWith("RI0549"))
            {
                strName = filepath.Substring(6);
            }
            else
            {
                strName = filepath;
            }
			DownloadFileToClient(type, strName);
		}

		/// <summary>
		/// Desc: Call from the Parent to Save the File by the File Type as String
		/// </summary>
		/// <param name="type"></param>
		private void SaveFile(string type)
		{
			// Unknown values match no case and produce no output, leaving the normal page render.
			switch( type )
			{
				case "reseller_css":
					DownloadAndSave("ResellerCss");
					break;
				case "organization_css":
					DownloadAndSave("OrganizationCss");
					break;
				case "user_css":
					DownloadAndSave("UserCss");
					break;
				case "reseller_banner":
					DownloadAndSave("ResellerBanner");
					break;
				case "organization_banner":
					DownloadAndSave("OrganizationBanner");
					break;
				case "user_banner":
					DownloadAndSave("UserBanner");
					break;
				case "reseller_logo":
					DownloadAndSaveLogoFile("ResellerLogo");
					break;
				case "organization_logo":
					DownloadAndSaveLogoFile("OrganizationLogo");
					break;
				case "user_logo":
					DownloadAndSaveLogoFile("UserLogo");
					break;
			}
		}
 
		/// <summary>
		/// Desc: Downloads the file to the Client
		/// </summary>
		/// <param name="filepath"></param>
		private bool DownloadFileToClient( string blob, string filepath ) 
		{
			// An empty name means there is nothing to download; the method returns true in either
			// case.
			if( filepath != "" )
			{
				IProvEngineConn provEngineConn = ConnectionManager.CurrentProvEngine();
				byte[] filebuffer = provEngineConn.DownloadBrandingBlob( blob );
				// Clears the headers and body already buffered so that only the file bytes reach
				// the client. Response.End then stops the page from rendering after them.
				Page.Response.ClearHeaders();
				Page.Response.Clear();
				// Lets just turn off cachine for the page as a whole
				Response.Expires = -1;
				Response.Buffer = true ;
				Response.AddHeader("Pragma", "no-store");
				Page.Response.ContentType = "application/octet-stream";
				Page.Response.AddHeader( "Content-Disposition", "attachment; filename="+filepath );
				Page.Response.Flush();
				Page.Response.BinaryWrite( filebuffer );
				Page.Response.Flush();
				Page.Response.End();
			}
			return( true );
		}

		private void UploadFiles()
		{
			try 
			{					
				IDictionary retVal = Minonex.WVH.Skins.BrandingForm.GetInstance().GetForm().GetFormProperties();
				_results = new ArrayList();
			
				HttpPostedFile postedFile;
				string[] usertypes = GetUserList();
				string[] categories = new string[] {"Css", "Banner", "Logo"};
				string id = null;
				string fileid = null;

				//begin Logo File upload if the files have actually have name attached to it.
				bool uploaded = false;
				int count = 0;
				string LogoFileId, LogoFileLocation;

				for (int i = 0; i < usertypes.Length; ++i)
				{
					for (int j = 0; j < categories.Length; ++j)
					{
						// fileid is the form field key, such as "Organization_Banner", and id is
						// the blob name, such as "OrganizationBanner".
						fileid = usertypes[i] + "_" + categories[j];
						id = usertypes[i] + categories[j];
						postedFile = retVal[fileid] as HttpPostedFile;
						if (postedFile != null && postedFile.FileName != "")
						{
							if (categories[j].Equals("Logo"))
							{
								LogoFileId = usertypes[i] + "LogoLocation";
								// Logos also take a location from a form field such as
								// "UserLogoLocation", which is null if that field is absent.
								LogoFileLocation = retVal[LogoFileId] as string;
								Minonex.WVH.Skins.BrandingForm.GetInstance().UploadLogoFile( postedFile, ".gif ; .jpg", id, _results, LogoFileLocation );
							}
							else if (categories[j].Equals("Css"))
							{
								Minonex.WVH.Skins.BrandingForm.GetInstance().UploadBrandingFile(postedFile, ".css", id, _results);
							}
							else
							{
								Minonex.WVH.Skins.BrandingForm.GetInstance().UploadBrandingFile(postedFile, ".gif ; .jpg", id, _results);
							}
							uploaded = true;
						}
						else
						{
							// count tracks the empty fields. With three user types and three
							// categories it reaches 9 when none of the nine fields held a file.
							++count;
						}
					}
				}

				// Only in that case is the "nothing uploaded" message added.
				if (!uploaded && count == usertypes.Length * categories.Length)
				{
					_results.Add(String.Format(_("MSGID_622")));
				}
			} 
			catch(Exception ex) 
			{
				// Any exception ends the loop, so the fields after the failing one are not
				// processed.
				SetErrorMessage(ex);
			}
		}
	}
}
