/*
 * Form with a file-upload row per branding file, plus the logic that checks and reads the uploads.
 * OnInit adds the rows, and the subclasses replace them with their own. UploadAllFiles walks the
 * first nFileRows rows and checks each posted file for being empty, larger than 47104 bytes (46
 * KB) or having a wrong extension. It reads accepted files into byte arrays in vectors and builds
 * a status string, and err reports whether anything went wrong. UploadBrandingFiles hands vectors
 * to the caller, so its result is filled only after UploadAllFiles.
 */
using System;
using System.IO;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.DataBase;
using Minonex.WVH;

using Connection = Minonex.CP.ConnectionManager;

namespace Minonex.CP.ispadmin.branding
{
	public class BrandingForm : FormTable
	{
		/// <summary>
		/// Number of RInputFileRow slots filled by OnInit: 3 when the reseller row is shown,
		/// otherwise 2; only these slots are read during upload.
		/// </summary>
		protected int nFileRows = 0;
		/// <summary>
		/// Set by UploadFiles once a non-empty file has been read; it controls the success message
		/// and the "No File(s)" message.
		/// </summary>
		private bool fileuploaded = false;
		private string StatusMessage;
		protected bool EnableSubResellers;
		/// <summary>
		/// Four slots, of which OnInit fills at most three.
		/// </summary>
		protected InputFileRow[] RInputFileRow = new InputFileRow[4];
		protected ArrayList vectors;
		public bool err = false;

		public BrandingForm(bool EnableSubResellers)
		{
			this.EnableSubResellers = EnableSubResellers;
		}
		
		protected override void OnInit(EventArgs e)
		{
			int i = 0;
			vectors = new ArrayList(4);
			Rows.Add(new SubtitleRow(_("MSGID_954")));

			// The reseller row exists only for ISP pages, or Operations pages with sub-resellers
			// enabled; when it is skipped, the site row takes slot 0.
			if (Globals.IsISP || (Globals.IsOperations && EnableSubResellers))
			{
				RInputFileRow[i] = new InputFileRow("resellercssfile", _("MSGID_810"), "Branding/ResellerCssFile", new string[] {".css"});
				Rows.Add((FormTableRow)RInputFileRow[i++]);
			}

			RInputFileRow[i] = new InputFileRow("sitecssfile", _("MSGID_155"), "Branding/SiteCssFile", new string[] {".css"});
			Rows.Add(RInputFileRow[i++]);

			RInputFileRow[i] = new InputFileRow("usercssfile", _("MSGID_707"), "Branding/UserCssFile", new string[] {".css"});
			Rows.Add(RInputFileRow[i++]);

			nFileRows = i;
		}

		public ArrayList UploadBrandingFiles()
		{
			return vectors;
		}

		public string UploadAllFiles()
		{
			string fileName = "";
			string improper = "";
			string fileNames ="File(s)";
			int i;
			for (i = 0; i < nFileRows; i++) 
			{
				InputFileRow ifrow = RInputFileRow[i];
				// DataItem holds the posted file for this row, or null when none was posted.
				HttpPostedFile uploadedFile = (HttpPostedFile)ifrow.DataItem;
					
				if (uploadedFile != null && !uploadedFile.FileName.Equals(""))
				{
					// Zero-length files go to the improper list, and an empty byte array is
					// recorded for the row.
					if (uploadedFile.ContentLength == 0)
					{
						improper = improper + uploadedFile.FileName + "( NonExistent or Zero Byte ),";
						byte[] temp = new Byte[0];
						vectors.Insert(i,temp);					
						err = true;							
					}
					else if (uploadedFile.ContentLength > 47104)
					{
						// Files over 47104 bytes (46 × 1024) are listed separately for the size
						// message.
						fileName = fileName + uploadedFile.FileName + ",";
						byte[] temp = new Byte[0];
						vectors.Insert(i,temp);					
						err = true;
					}
					else
					{
						String ext = "";
						if (ifrow.Extensions != null)
						{
							// A name without a dot has no extension and is rejected. Otherwise the
							// text from the last dot is compared, ignoring case, with each allowed
							// extension; j reaching Extensions.Length means nothing matched.
							if(uploadedFile.FileName.LastIndexOf(".") == -1) 
							{
								improper = improper + uploadedFile.FileName + ",";
								err = true;
							}
							else 
							{
							ext = uploadedFile.FileName.Substring(uploadedFile.FileName.LastIndexOf("."));
							int j = 0;
							for (j = 0; j < ifrow.Extensions.Length; j++)
							{   
								if (ext.ToLower().Equals(ifrow.Extensions[j].ToLower()))	
									break; 
							}
							if (j >= ifrow.Extensions.Length)
							{
								improper = improper + uploadedFile.FileName + ",";
								err = true;
							}
						}
						}

						if(!err)
						{
							// With no fixed target name, the client path is cut after its last '/'
							// and then after its last '\', so "C:\css\site.css" becomes
							// "site.css".
							if (ifrow.FileName.Equals(""))
							{
								string[] seperators = { "/", "\\" };
								string[] parsed = seperators;
								string upFile = uploadedFile.FileName;
								int j = 0;
								for (j = 0; j < parsed.Length; j++)
								{
									if (upFile.LastIndexOf(parsed[j]) != -1)
									{
										upFile = upFile.Substring(upFile.LastIndexOf(parsed[j])+1);
									}
								}
								vectors.Insert(i,UploadFiles(uploadedFile,upFile+ext));
							}
							else
							{
								vectors.Insert(i,UploadFiles(uploadedFile,ifrow.FileName+ext));
							}
						}
					}
				}
				else
				{
					// When no file was posted, the row still gets an empty byte array.
					byte[] temp = new Byte[0];
					vectors.Insert(i,temp);					
				}
				// A row in error adds its name to fileNames, so the success text appears only when
				// no name was added.
				if (err && uploadedFile != null)
				{
					fileNames =  fileNames + " " + uploadedFile.FileName + ",";
					byte[] temp = new Byte[0];
					vectors.Insert(i,temp);					
				}
				else if (err && !ifrow.FileName.Equals(""))
				{
					fileNames =  fileNames + " " + ifrow.FileName + ",";
					byte[] temp = new Byte[0];
					vectors.Insert(i,temp);
				}
			}
			// Drops the trailing comma from the name list.
			if (fileNames.EndsWith(","))
				fileNames = fileNames.Substring(0,fileNames.Length-1);

			// The success text needs an empty name list and at least one file read.
			if (fileNames.Equals("File(s)") && fileuploaded)
			{
				fileNames = fileNames + " Uploaded Successfully";
				StatusMessage = fileNames;
			}

			if (fileName != "")
			{	
				// The oversize message replaces any earlier status text, and the improper-file
				// text is then appended after it.
				StatusMessage = "File size is higher than allowed size for File(s) - (Max size - 46 KB) " 
					+ fileName.Substring(0,fileName.Length-1) + " ";
			}
			if (improper != "")
			{
				StatusMessage = StatusMessage + " File(s) " + 
					improper.Substring(0,improper.Length-1) + " Improper File(s) ";
			}
			// An oversized or improper file, or no file read at all, appends the no-upload notice
			// and sets err.
			if (fileName != "" || improper != "" || !fileuploaded)
			{
				StatusMessage = StatusMessage + " No File(s) to be\tUploaded";
				err = true;
			}

			return StatusMessage;
               
		}
               
		private byte[] UploadFiles(HttpPostedFile file,string filename)
		{
			try
			{
				byte[] fileBytes;
				// Reads the whole posted body into an array sized to ContentLength; any failure
				// surfaces as InternalErrorException with a localised message.
				if(file.ContentLength == 0)
					fileBytes = new Byte[0];
				else 
				{
					fileBytes = new Byte[file.ContentLength];
					file.InputStream.Read(fileBytes, 0, file.ContentLength);
					fileuploaded = true;
				}
				return fileBytes;
			}
			catch(Exception)
			{
				throw new InternalErrorException(_("MSGID_4C5E52"));
			}                       
		}
	}
}
