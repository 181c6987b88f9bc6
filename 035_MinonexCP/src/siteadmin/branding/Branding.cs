/*
 * Uploads, downloads and default selection for the "User" role's branding files (stylesheet,
 * banner, logo), with form rendering and most storage work handed to the BrandingForm singleton.
 * Commands arrive through Action_Handler. Uploads and set-default collect outcome messages in
 * _results, which OnPreRender passes to BrandingForm for display. Downloads come either as a
 * "download" command naming UserCss, UserBanner or UserLogo, or as a download request value that
 * Page_Load sends to SaveFile, which first looks up the stored file name. Both paths end in
 * DownloadFileToClient, which writes the stored blob as an attachment and ends the response.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using Microsoft.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.WVH.Skins;
using Minonex.DataAccessEx;
using Minonex.ApplicationServices;


namespace Minonex.CP.siteadmin.branding
{
	public class Branding : SiteAdminPage
	{       
        /// <summary>
        /// This stays null unless an add or setDefault command ran in this request, so
        /// PrepPreRender receives null otherwise.
        /// </summary>
        private ArrayList _results;
        public override void Action_Handler(object sender, CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "cancel":
                    Response.Redirect(Globals.OrgAdminPath);
                    break;
                case "add":
                    UploadFiles();
                    break;

                case "download":
                    HandleDownload(e.CommandArgument as string);
                    break;

                case "setDefault":
                    _results = new ArrayList();
                    BrandingForm.GetInstance().HandleSetDefault(e.CommandArgument as string, this, _results);
                    break;
            }
        }

        public override void RenderForm()
        {
            // The form renders only for the roles in this flag mask; for any other role nothing is
            // rendered here.
            if(RequireRole(SecondaryLoginRole.POWERED_SUBSCRIBER | SecondaryLoginRole.POWERED_RESELLER))
            {
                HelpId = "upload_branding_files_page";
                BrandingForm.GetInstance().RenderForm(this);
            }
        }

        /// <summary>
        /// These are the role prefixes UploadFiles uses to build form field names, and each entry
        /// yields three fields.
        /// </summary>
        public override string[] GetUserList()
        {
            return new string[] { "User" } ;
        }


        protected override void OnPreRender(EventArgs e)
       {
           BrandingForm.GetInstance().PrepPreRender(_results);
           base.OnPreRender(e);
       }


        private void HandleDownload(string type)
        {
            string filepath="";
            switch(type)
            {
                case "UserCss":
                    // The stylesheet download uses a fixed file name, while banner and logo use
                    // the name looked up through BrandingHelper.
                    DownloadFileToClient( "UserCss", "UserCssFile.css" );
                    break;
                case "UserBanner":
                    filepath=BrandingHelper.getInstance().getuploadedFileName("UserBanner");
                    DownloadFileToClient( "UserBanner", filepath );
                    break;
                case "UserLogo":
                    filepath=BrandingHelper.getInstance().getuploadedFileName("UserLogo");
                    DownloadFileToClient( "UserLogo", filepath );
                    break;
            }

        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Request[...] searches the query string, form, cookies and server variables, so any
            // of these can trigger a download. Only the three values handled in SaveFile do
            // anything.
            string downloadType=Request["download"];
            if( downloadType != null)
            {
                SaveFile( downloadType );
            }
        }

        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new EventHandler(this.Page_Load);
        }

        private void SaveFile(string type)
        {
            string filepath="";
            IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
            EDictionary fileinfo = new EDictionary();
            switch(type)
            {
                case "user_css":
                    // Each branch fetches the blob's configuration to learn its stored file name
                    // under the "value" key, then sends the blob under that name.
                    fileinfo = conn.DownloadBrandingConfig("UserCss");
                    filepath = (string)fileinfo["value"];
                    DownloadFileToClient( "UserCss", filepath );
                    break;
                case "user_banner":
                    fileinfo = conn.DownloadBrandingConfig("UserBanner");
                    filepath = (string)fileinfo["value"];
                    DownloadFileToClient( "UserBanner", filepath );
                    break;
                case "user_logo":
                    string tempFilePath = "";
                    fileinfo = conn.DownloadBrandingConfig("UserLogo");
                    tempFilePath = (string)fileinfo["value"];
                    // A stored logo name may carry the six-character prefix "RI0549", which is cut
                    // off before the name goes to the browser; for example, "RI0549logo.gif"
                    // becomes "logo.gif".
                    if ( tempFilePath.StartsWith("RI0549") ) 
                    {
                       filepath = tempFilePath.Substring(6);
                    }
                    else
                    {
                       filepath = tempFilePath;
                    }
                    DownloadFileToClient( "UserLogo", filepath );
                    break;
            }

        }
		
        private bool DownloadFileToClient(string blob, string filepath)
        {
           // An empty name means nothing is sent. The method returns true either way, and none of
           // its callers reads the result.
           if(filepath != "")
           {
               IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
               byte[] info = conn.DownloadBrandingBlob( blob );
               this.Page.Response.ClearHeaders();
               this.Page.Response.Clear();
               this.Page.Response.Expires = -1;
               this.Page.Response.Buffer = true;
               this.Page.Response.AddHeader("Pragma", "no-store");
               this.Page.Response.ContentType = "application/octet-stream";
               this.Page.Response.AddHeader("Content-Disposition", "attachment; filename=" + filepath);
               this.Page.Response.Flush();
               this.Page.Response.BinaryWrite(info);
               this.Page.Response.Flush();
               // End stops page processing by throwing ThreadAbortException, so nothing after a
               // successful download runs.
               this.Page.Response.End();
           }
           return true;
        }

        private void UploadFiles()
        {
            try
            {
                IDictionary data = BrandingForm.GetInstance().GetForm().GetFormProperties();
                _results = new ArrayList();
                HttpPostedFile file;
                string[] roles = GetUserList();
                string[] fileparams = new string[] { "Css", "Banner", "Logo" };
                string arg = null;
                string param = null;
                bool isAnyFileUploaded = false;
                int emptyFilesCount = 0;
                 for (int j = 0; j < roles.Length; j++)
                 {
                     for (int i = 0 ; i < fileparams.Length; i++)
                     {
                         // The form field name and the upload argument differ only by an
                         // underscore. For role "User" and "Logo", param is "User_Logo" and arg is
                         // "UserLogo", which match the blob names used by downloads.
                         param = roles[j] + "_" + fileparams[i];
                         arg = roles[j] + fileparams[i];
                         file = data[param] as HttpPostedFile;
                         if (file != null && file.FileName != "")
                         {
                             if(fileparams[i].Equals("Logo"))
                             {
                                string logoLocation=roles[j]+"LogoLocation";
                                // The logo location comes from a sibling field such as
                                // "UserLogoLocation" and is passed on as given, possibly null.
                                string enumLogoLocation=  data[logoLocation] as string;
                                BrandingForm.GetInstance().UploadLogoFile(file, ".gif ; .jpg", arg, _results, enumLogoLocation);
                             }
                             else if(fileparams[i].Equals("Css"))
                             {    
                                BrandingForm.GetInstance().UploadBrandingFile(file, ".css", arg, _results);
                             }                                 
                             else
                             {
                                // The banner lands here and accepts .gif or .jpg like the logo,
                                // while the stylesheet accepts only .css.
                                BrandingForm.GetInstance().UploadBrandingFile(file, ".gif ; .jpg", arg, _results);
                             }
                             isAnyFileUploaded = true;
                         }
                         else
                         {
                             // A missing field and a field posted with no file name both count as
                             // empty.
                             emptyFilesCount++;
                         }
                     }
                 }

                if (!isAnyFileUploaded)
                {
                    // With one role and three file kinds, the "nothing uploaded" message is added
                    // only when all 3 fields were empty.
                    if (emptyFilesCount == (roles.Length * fileparams.Length))
                    {
                        _results.Add(String.Format(_("MSGID_622")));
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception after _results was created leaves any messages already gathered,
                // which OnPreRender still passes to BrandingForm.
                SetErrorMessage(ex);
            }
        }

    }
}
