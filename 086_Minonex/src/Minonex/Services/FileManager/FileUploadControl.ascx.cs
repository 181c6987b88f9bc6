/*
 * Web user control that accepts up to five files, each paired with a target name, and checks each
 * name against the session's current folder. Accepted files go to the remote file manager, and the
 * control reports a result for each slot. The constructor obtains the remote interface and the
 * size limit. Clicking Save runs SaveFile, which calls GetTargetFileName and WriteToFile for each
 * slot, collects error and success text, raises NewFileUploaded and re-checks the session. It then
 * redirects back to the hosting FMWeb page with the messages in the query string.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using Minonex.Remoting.FileManager;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.FileManager
{
	public class FileUploadControl : System.Web.UI.UserControl
	{
		/// <summary>
		/// If the remote lookup fails, MaxFileSize keeps its default of 0 and the error text is
		/// preset here; SaveFile clears that text before processing.
		/// </summary>
		public FileUploadControl()
		{
			try
			{
				mRemoteObject = FMWeb.GetRemoteInterface();
				MaxFileSize = mRemoteObject.GetMaximumAllowedSize();
			}
			catch (System.Exception e)
			{
				StatusBar_Message_Error = _("MSGID_WVH_201CC8CC");//"Connection to remote object failed, try again!";
			}

		}
		// Protected member variables
		protected HtmlInputFile filename1;
		protected HtmlInputFile filename2;
		protected HtmlInputFile filename3;
		protected HtmlInputFile filename4;
		protected HtmlInputFile filename5;

		protected HtmlInputText savename1;
		protected HtmlInputText savename2;
		protected HtmlInputText savename3;
		protected HtmlInputText savename4;
		protected HtmlInputText savename5;

		protected Button Save;

		protected Label Status1;
		protected Label Status2;
		protected Label Status3;
		protected Label Status4;
		protected Label Status5;

		protected string StatusBar_Code = "NULL";

		protected string StatusBar_Message_Error;
		protected string StatusBar_Message_Warning;

		protected Label Filetobeuploadedtitle;
		protected Label saveastitle1;

		protected string StatusBar_Message_Succes;

		//FileManager Remote reference object
		private FileManagerRemoteInterface mRemoteObject;
		private FMSessionStruct SID;
		private int MaxFileSize;
			
		/// <summary>
		/// Looks up the localized text for a message id through GlobalStrings; every user-facing
		/// message in this control passes through it.
		/// </summary>
		public static string _(string str)
		{
			return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
		}

		/// <summary>
		/// Wires the Save and Load handlers during Init, so they are attached before the page
		/// raises Load or postback events.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			Save.Click += new System.EventHandler(Save_Click);
			this.Load += new System.EventHandler(Page_Load);
		}

		private void Save_Click(object sender, System.EventArgs e)
		{
			SaveFile();
		}

		/// <summary>
		/// Handles the five file/name slot pairs in order. A slot with a posted file ends with
		/// either an error or a success line, and an empty slot only increments Nullcounter.
		/// </summary>
		private void SaveFile()
		{
			// The arrays let one loop index the slots as 0 to 4, which are shown to the user as 1
			// to 5.
			HtmlInputFile[] filenames = new HtmlInputFile[5];
			HtmlInputText[] savenames = new HtmlInputText[5];

			filenames[0] = filename1;
			savenames[0] = savename1;

			filenames[1] = filename2;
			savenames[1] = savename2;

			filenames[2] = filename3;
			savenames[2] = savename3;


			filenames[3] = filename4;
			savenames[3] = savename4;

			filenames[4] = filename5;
			savenames[4] = savename5;

			string FMFilepath = null;
			string Error_Message_expression_1 = null;
			StatusBar_Message_Error = null;
			StatusBar_Message_Warning = null;
			StatusBar_Message_Succes = null;
			int Nullcounter = 0;
			
			for (int I = 0; I < 5; I++)
			{
				FMFilepath = null;
				Error_Message_expression_1 = null;

				if ((filenames[I].PostedFile != null) && ("" != filenames[I].PostedFile.FileName))
				{

					string Filename = null;
					// A chosen file without a target name is an error, because no name is derived
					// from the uploaded file.
					if ((savenames[I] == null) || ("" == savenames[I].Value))
					{
						Error_Message_expression_1 = _("MSGID_WVH_310DF41E");//"EMPTY! Please fill a file's name!";
					}
					else
					{
						// Saving file
						// Test if bigger then 256
						if (savenames[I].Value.Length > 256)
						{
							// Names longer than 256 characters get an error for this slot, and
							// nothing is written.
							Error_Message_expression_1 = _("MSGID_WVH_1516E080"); //"Entered name is too long, truncated to 256 chars!";
						}
						else
						{
							// Trimming happens after the length check, so surrounding whitespace
							// counts toward the 256 limit.
							Filename = savenames[I].Value.Trim();
							try
							{
								FMFilepath = GetTargetFileName(Filename);
								// An existing file or folder at the target path is reported as an
								// error and left untouched.
								if (File.Exists(FMFilepath))
									Error_Message_expression_1 = String.Format(_("File \"{0}\" exists."), Filename);
								else if (Directory.Exists(FMFilepath))
									Error_Message_expression_1 = String.Format(_("Folder \"{0}\" exists."), Filename);
								else 
								{
									try
									{
										//writing to File accross the firewall
										int result = WriteToFile(FMFilepath, filenames[I].PostedFile);
										// WriteToFile signals an empty upload with -1 and a file
										// over MaxFileSize with -2; 0 means the remote write was
										// issued.
										if (result == -1)
											Error_Message_expression_1 = _("MSGID_WVH_DC673F3");// "File is empty";
										else if (result == -2)
										{
											string uploadFileSizeErrorMessage = _("MSGID_WVH_3859B894");//"The file uploaded is of size {0}KB, max upload allowed is {1}KB.";
											int maxFileSizeKB = (MaxFileSize / 1024);
											Error_Message_expression_1 = String.Format(uploadFileSizeErrorMessage, maxFileSizeKB.ToString());
										}
									}
									catch (QuotaExceededException e)//file size greater than max dud limit.
									{
										// QuotaExceededException carries the quota and used
										// values, and the third value inserted is the raw
										// ContentLength of this slot's upload.
										string errorMessage = _("MSGID_WVH_3B7B96FA"); //"Available Quota is {0} while used Quota is {1},the uploaded file with size {2}KB will increase your quota usage above the given Quota. Current Upload Rejected!";
										string quotaValue = e.quotavalue.ToString();
										string usedValue= e.usedvalue.ToString();
										int size = filenames[I].PostedFile.ContentLength; 
										Error_Message_expression_1 = String.Format(errorMessage,quotaValue,usedValue, size.ToString());
									}
									catch (Exception e)
									{
										Error_Message_expression_1 = _("MSGID_WVH_31E9BEE");//"File Save Failed, Error writing file";
									}
								}
							}
							catch (Exception e)
							{
								Error_Message_expression_1 = _("MSGID_WVH_31E9BEE");//"File Save Failed, Error writing file";
							}
						}
					}
					// Each error is formatted with the previous StatusBar_Message_Error as its
					// first argument, so messages from several slots build up in one string.
					if (Error_Message_expression_1 != null)
						StatusBar_Message_Error = String.Format(_("MSGID_WVH_3B1778FA"), StatusBar_Message_Error, (I + 1).ToString(), Error_Message_expression_1);
							
					else
						StatusBar_Message_Succes = StatusBar_Message_Succes + " (" + (I + 1) + ") " + savenames[I].Value.ToString() + " of size " + GetFileSize(filenames[I].PostedFile.ContentLength)  + " successfully uploaded";
				}
				else
				{
					Nullcounter++;
				}
				// The counter can reach 5 only on the last pass, and only when every slot was
				// empty.
				if (Nullcounter == 5)
				{
					StatusBar_Message_Error =_("MSGID_WVH_1555BDC1") ; //"No file has been uploaded";
				}
				// Target name boxes are cleared on every pass, whatever the slot's result.
				savenames[I].Value = "";
			}
			// Raised after the loop in every case, even when nothing was uploaded or every slot
			// failed.
			OnNewFileUploaded();
			// Find out if session has expired, use exception of getSession to redirect to timeoutpage() if needed !!
			try
			{
				// The lookup result is discarded; only a failure matters, and it sends the user to
				// the timeout page.
				mRemoteObject.getSession((string)Session["FMWebSID"]);
			}
			// Exception will trigger a redirect to Timeout Page       
			catch (Exception e)
			{
				Response.Redirect("timeout.aspx");
			}
			string dirpath = ((FMWeb)Page).SID.FMCurrDir;
			// Returns to the hosting FMWeb page, passing the current folder URL-encoded and
			// appending the status messages to the query string as they are.
			Response.Redirect(((FMWeb)Page).pagename
								+ "?SID=" + ((FMWeb)Page).session
								+ "&target=" + Server.UrlEncode(dirpath)
								+ "&FileManagerAction=" + Request.QueryString["FileManagerAction"]
								+ "&FolderOperations=" + Request.QueryString["FolderOperations"]
								+ "&FullPath=" + Request.QueryString["FullPath"]
								+ "&StatusBar_Code=" + ""
								+ "&StatusBar_Message_Error=" + StatusBar_Message_Error 
								+ "&StatusBar_Message_Warning=" + StatusBar_Message_Warning 
								+ "&StatusBar_Message_Succes=" + StatusBar_Message_Succes);
		}
			
		public event NewFileUploadedEventHandler NewFileUploaded;

		protected virtual void OnNewFileUploaded()
		{
			if (NewFileUploaded != null)
				NewFileUploaded();
		}


		private void Page_Load(object sender, System.EventArgs e)
		{
			InitL18NStrings();
		}
			
		public void InitL18NStrings()
		{
			Save.Text= _("MSGID_WVH_D88851D");//Upload Selected File(s);
		}

		/// <summary>
		/// Uses 1024 steps and cuts the ToString text to at most two decimals, truncating rather
		/// than rounding. For example, 1536 gives 1.5 and "1.5 KB", 1500 gives 1.46484375 and "1.46
		/// KB", and 2048 gives "2 KB".
		/// </summary>
		private string GetFileSize(int size)
		{
			string filesize = null;
			
			if (size < 1024)
				filesize = size.ToString() + " Bytes";
			else if (size < 1024*1024)
			{
				double size2 = size / 1024d;
				string s = size2.ToString();
				// Only '.' is searched for, so under a culture with another decimal separator the
				// full digit string is kept.
				int K = s.IndexOf('.');
				if (K != -1)
				{
					if (s.Length == K + 2)
						filesize = s + " KB";
					else
						filesize = s.Substring(0, K + 3) + " KB";
				}
				else
				{
					filesize = s + " KB";
				}
			}
			else if (size < 1024*1024*1024)
			{
				double size2 = size / (1024d * 1024d);
				string s = size2.ToString();
				int K = s.IndexOf('.');
				if (K != -1)
				{
					if (s.Length == K + 2)
						filesize = s + " MB";
					else
						filesize = s.Substring(0, K + 3) + " MB";
				}
				else
				{
					filesize = s + " MB";
				}
			}
			else
			{
				double size2 = size / (1024d * 1024d * 1024d);
				string s = size2.ToString();
				int K = s.IndexOf('.');
				if (K != -1)
				{
					if (s.Length == K + 2)
						filesize = s + " GB";
					else
						filesize = s.Substring(0, K + 3) + " GB";
				}
				else
				{
					filesize = s + " GB";
				}
			}

			return filesize;
		}

		/// <summary>
		/// Resolves f against the session's file system root plus the current folder, and rejects
		/// any result that does not lie inside that folder.
		/// </summary>
		private string GetTargetFileName(string f)
		{
			string finalpath = "";
			string FMCurrDir = ((FMWeb)Page).SID.FMCurrDir;
			if (FMCurrDir == null || "" == FMCurrDir)
				throw new Exception(_("MSGID_WVH_6D32941"));//"Error getting valid current directory value.");
			try
			{
				// Find out if session has expired, use SID to determine root path !!
				try
				{
					SID = mRemoteObject.getSession((string)Session["FMWebSID"]);
				}
				catch (Exception e)
				{
					Response.Redirect("timeout.aspx");
				}
				// The trailing separator makes the prefix test match whole folder names. With root
				// "C:\fs" and folder "\docs\", the base is "C:\fs\docs\", so "a.txt" resolves to
				// "C:\fs\docs\a.txt" and passes, while "C:\fs\docs2\x" would fail.
				string basepath = Path.GetFullPath(SID.FileSystemRoot + FMCurrDir);
				if (!basepath.EndsWith(Path.DirectorySeparatorChar.ToString()))
					basepath += Path.DirectorySeparatorChar;
				finalpath = Path.GetFullPath(SID.FileSystemRoot + FMCurrDir + f);
				// The length test rejects names that resolve to the folder itself, and names such
				// as "..\x" leave the folder and fail the prefix test.
				if (!finalpath.StartsWith(basepath, StringComparison.OrdinalIgnoreCase) || finalpath.Length <= basepath.Length)
					throw new Exception(String.Format(_("MSGID_WVH_186E4BF7"), f));
			}
			catch (Exception e)
			{
				// Any failure in the block, including the check above, reaches SaveFile as this
				// same invalid-path message.
				throw new Exception(String.Format(_("MSGID_WVH_186E4BF7"), f));//"Invalid Path: {0}");
			}

			return finalpath;
		}

		/// <summary>
		/// Returns -1 for an empty upload and -2 when the upload is larger than MaxFileSize.
		/// Otherwise it sends the buffer and session id to the remote write and returns 0; quota
		/// and remote errors propagate to SaveFile.
		/// </summary>
		private int WriteToFile(string fName, HttpPostedFile postedFile)
		{
			byte[] byteArray;
			try
			{
				// The buffer is sized from ContentLength before the empty and size checks, so a
				// failed allocation is reported as a read error.
				byteArray = new byte[postedFile.ContentLength];
			}
			catch (Exception)
			{
				throw new Exception(_("MSGID_WVH_693D4CA"));//"Error Reading file.");
			}

			int ContentLength = postedFile.ContentLength;
			// If content length is 0, don't even bother
			if (ContentLength <= 0)
				return -1;

			if (ContentLength <= MaxFileSize)
			{
				// Read up to content length from the input stream into the array
				postedFile.InputStream.Read(byteArray, 0, ContentLength);
				mRemoteObject.WriteByteArrayToFile(fName, byteArray, (string)Session["FMWebSID"]);
			}
			else
				return -2;
			
			return 0;
		}
	}
}
