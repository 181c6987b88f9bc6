using System;
using Minonex.Remoting.FileManager;

namespace Minonex.Services.FileManager
{
	// The folder operations control's handlers (the other half of the partial class): each link chooses
	// an operation, which the page shows through the matching control.
	public partial class FolderOperationsControl
	{
		/// <summary>
		/// Shows the control of the chosen operation (FolderOperations in the address, else the session's
		/// last operation) and hides the others.
		/// </summary>
		private void HandlePageLoad()
		{
			string operation = Request.QueryString["FolderOperations"];
			if (operation == null || operation == "")
				operation = ((FMWeb) this.Page).SID.FolderOperation.ToString();

			this.UploadControl.Visible = operation == FolderOperations.UPLOAD.ToString();
			this.NewFileContent.Visible = operation == FolderOperations.NEWFILE.ToString();
			this.NewFolderControl.Visible = operation == FolderOperations.NEWFOLDER.ToString();
			this.DeleteFileFolderControl.Visible = operation == FolderOperations.DELETE.ToString();
			this.RenameFileFolderControl.Visible = operation == FolderOperations.RENAME.ToString();
			this.FileContents.Visible = operation == FolderOperations.EDIT.ToString();
		}

		/// <summary>Stores the chosen operation in the session and shows the page with it, in the current folder.</summary>
		private void ChooseOperation(FolderOperations operation)
		{
			FMWeb page = (FMWeb) this.Page;
			try
			{
				page.mRemoteObject.SetFolderOperation((string) this.Session["FMWebSID"], operation);
				page.SID = page.mRemoteObject.getSession((string) this.Session["FMWebSID"]);
			}
			catch (Exception)
			{
				Response.Redirect("timeout.aspx");
			}
			Response.Redirect(page.pagename + "?SID=" + page.session +
				"&target=" + Server.UrlEncode(page.SID.FMCurrDir) +
				"&FileManagerAction=FOLDEROP" +
				"&FolderOperations=" + operation.ToString() +
				"&FullPath=" + Request.QueryString["FullPath"]);
		}

		private void Upload_Click(object sender, System.EventArgs e)
		{
			ChooseOperation(FolderOperations.UPLOAD);
		}

		private void NewFile_Click(object sender, System.EventArgs e)
		{
			ChooseOperation(FolderOperations.NEWFILE);
		}

		private void NewFolder_Click(object sender, System.EventArgs e)
		{
			ChooseOperation(FolderOperations.NEWFOLDER);
		}

		private void Delete_Click(object sender, System.EventArgs e)
		{
			ChooseOperation(FolderOperations.DELETE);
		}

		private void Rename_Click(object sender, System.EventArgs e)
		{
			ChooseOperation(FolderOperations.RENAME);
		}

		private void Edit_Click(object sender, System.EventArgs e)
		{
			ChooseOperation(FolderOperations.EDIT);
		}
	}
}
