using System;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.Lib
{
	/// <summary>
	/// A form with file rows (InputFileRow): when it is sent with "add" or "save", each posted file of an
	/// allowed kind is read and handed to SaveFile before the page's Command handlers run; a file
	/// SaveFile refuses stops the command.
	/// </summary>
	public abstract class GenericUploadForm : FormTable
	{
		/// <summary>Keeps one uploaded file (its name without the client's folders, and its content); false refuses it.</summary>
		protected abstract bool SaveFile(string filename, byte[] data);

		protected override void OnPreRender(EventArgs e)
		{
			// Files are only sent by a multipart form.
			if (Page != null && Page.Form != null)
				Page.Form.Enctype = "multipart/form-data";
			base.OnPreRender(e);
		}

		protected override void OnCommand(CommandEventArgs e)
		{
			if (e.CommandName == "add" || e.CommandName == "save")
			{
				foreach (FormTableRow row in Rows)
				{
					InputFileRow fileRow = row as InputFileRow;
					HttpPostedFile file = fileRow == null ? null : fileRow.DataItem as HttpPostedFile;
					if (file == null || file.ContentLength <= 0)
						continue;
					string name = Path.GetFileName(file.FileName);
					if (!fileRow.IsAllowed(name))
						continue;
					byte[] data = new byte[file.ContentLength];
					int read = 0;
					while (read < data.Length)
					{
						int n = file.InputStream.Read(data, read, data.Length - read);
						if (n <= 0)
							break;
						read += n;
					}
					if (!SaveFile(name, data))
						return;
				}
			}
			base.OnCommand(e);
		}
	}
}
