using System;
using System.IO;
using Minonex.Remoting.FileManager;

namespace Minonex.Services.FileManager
{
	// The text editor control's save handler (the other half of the partial class): writes the edited
	// text over the open file through the file manager service and shows the folder again.
	public partial class FileContentTextControl
	{
		private void SaveButton_Click(object sender, System.EventArgs e)
		{
			string file = ((FMWeb) this.Page).SID.FMCurrFile;
			string fileName = Path.GetFileName(file);
			try
			{
				this.mRemoteObject.WriteTextToFile(file, this.FileContent.Text, (string) this.Session["FMWebSID"], "EDIT");
				this.StatusBar_Message_Succes = string.Format(_("File \"{0}\""), fileName);
			}
			catch (QuotaExceededException quotaEx)
			{
				this.StatusBar_Message_Error = string.Format(_("MSGID_WVH_1886FA0F"), quotaEx.quotavalue.ToString(), quotaEx.usedvalue.ToString());
			}
			catch (Exception)
			{
				this.StatusBar_Message_Error = string.Format(_("MSGID_WVH_1F5FB9D"), fileName);
			}
			this.OnFileEdited();

			this.Response.Redirect(((FMWeb) this.Page).pagename + "?SID=" + ((FMWeb) this.Page).session +
				"&target=" + Server.UrlEncode(GetCurrentDirectory()) +
				"&FileManagerAction=" + Request.QueryString["FileManagerAction"] +
				"&FolderOperations=" + Request.QueryString["FolderOperations"] +
				"&FullPath=" + Request.QueryString["FullPath"] +
				"&StatusBar_Message_Error=" + StatusBar_Message_Error +
				"&StatusBar_Message_Warning=" + StatusBar_Message_Warning +
				"&StatusBar_Message_Succes=" + StatusBar_Message_Succes);
		}
	}
}
