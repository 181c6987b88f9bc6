/*
 * Collects a skin name, one .css stylesheet and one .zip of images, and stores them as a skin
 * through the provisioning engine. OnInit builds the rows and buttons, and it must run before
 * LoadData or UploadFiles because both work on those rows. LoadData fills the name of an existing
 * skin. UploadFiles checks both posted files and unpacks the zip into a shared "skintemp" folder
 * to check it. Only then does it write the skin record and copy the files into storage keyed by
 * the skin ID. The temporary folder is removed in every case.
 */
namespace Minonex.CP.siteadmin.Skins
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.IO;
    using System.Web.UI.WebControls;
    using Minonex.CP.Lib;
    using Minonex.CP.SkinUploadFiles;
	using Minonex.WVH;
	using Minonex.Lib.WVH;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.DataBase;
    using Minonex.CP.Lib.UI;
    using System.Collections;

	public class AddSkinForm : FormTable
	{
		/// <summary>
		/// Required skin name row, limited to 1 to 256 characters.
		/// </summary>
		protected TextBoxRow txt;

		/// <summary>
		/// Slot 0 holds the stylesheet row and slot 1 the images row; UploadFiles reads the posted
		/// files by these indices, so the order matters.
		/// </summary>
		protected InputFileRow[] RInputFileRow = new InputFileRow[2];
		
		protected override void OnInit(EventArgs e)
		{
        
			txt = new TextBoxRow("skinname",_("MSGID_175F4829"),FormTableFlags.Required, true);
			txt.StringLenMax = 256;
			txt.StringLenMin = 1;
			txt.StringLenValidationRequired = true;
			Rows.Add(txt);
				
			// Only the ".css" extension is offered; the image row below offers only ".zip".
			RInputFileRow[0] = new InputFileRow("stylesheet",_("MSGID_233"), "",new String[] {".css"} );
			RInputFileRow[0].Required = true;
			Rows.Add(RInputFileRow[0]);
            
			RInputFileRow[1] = new InputFileRow("images",_("MSGID_155E96BB"), "", new String[] {".zip"});
			RInputFileRow[1].Required = true;
			Rows.Add(RInputFileRow[1]);
            
			AddButton("save", _("MSGID_284ADCF9"), true);
			AddButton("cancel", _("MSGID_395"), false);
		}

		/// <summary>
		/// Searches skins by ID and copies the first row's SkinName into the form; an empty result
		/// throws at Rows[0]. The file rows are set to empty strings.
		/// </summary>
		public void LoadData(string pskinid)
		{
			IProvEngineConn pec = ConnectionManager.CurrentProvEngine();
			DataTable dt = new DataTable();
			Hashtable ht = new Hashtable();
			SearchObject search = new SearchObject();
			
			search.AddComparison("ID",pskinid);
			dt = pec.GetSkinsList(search); 
			
			ht.Add("skinname",dt.Rows[0]["SkinName"].ToString());
			ht.Add("stylesheet","");
			ht.Add("images","");
			SetFormProperties(ht);

		}
		/// <summary>
		/// An action of "edit" updates skin pskinid; any other value is handled as a new skin owned
		/// by the logged-in OU.
		/// </summary>
		public void UploadFiles(string action, string pskinid)
		{
			try
			{
				IProvEngineConn pec = ConnectionManager.CurrentProvEngine();
				SkinsData sd = new Minonex.WVH.SkinsData();
				DataTable dtskinlist = new DataTable();
				UploadFiles uploadFiles = new UploadFiles();
				IDictionary properties = GetData();
				SearchObject s = new SearchObject();
			
				if (action == "edit") 
				{
					// Owner OU and SystemGenerated are kept from the stored skin row; Int32.Parse
					// throws if pskinid is not numeric.
					s.AddComparison("ID",pskinid);
					
					dtskinlist = pec.GetSkinsList(s);

					sd.ID = new SkinsKey(Int32.Parse(pskinid.ToString()));
						
					sd.OUID = Int32.Parse(dtskinlist.Rows[0]["OUID"].ToString());
					sd.SystemGenerated = Int32.Parse(dtskinlist.Rows[0]["SystemGenerated"].ToString());
				}
				else
				{
					sd.OUID = pec.Login.OUID;
					sd.SystemGenerated = 0;
				}

				sd.SkinName = properties["skinname"].ToString();
			
				InputFileRow styleSheet = this.RInputFileRow[0];
				HttpPostedFile styleFile = (HttpPostedFile) styleSheet.DataItem;
			
				InputFileRow imgSheet = this.RInputFileRow[1];
				HttpPostedFile imgFile = (HttpPostedFile) imgSheet.DataItem;

				//if no files are supplied
				if (styleFile.FileName.Length == 0)
				{
					// An empty FileName means no file was chosen in that input.
					throw new StyleSheetNotSpecifiedException("");
				}
				
				if (imgFile.FileName.Length == 0)
				{
					throw new ZipNotSpecifiedException("");
				}

				// EndsWith here is case-sensitive, so "site.CSS" is rejected.
				if (! styleFile.FileName.EndsWith(".css"))
				{
					throw new  SkinInvalidCSSFileException();
				}

				if (! imgFile.FileName.EndsWith(".zip"))
				{
					throw new SkinInvalidZipFileException();
				}

                // CreateDirectory does nothing if the folder already exists; the zip is always
                // saved under the fixed name images.zip.
                System.IO.Directory.CreateDirectory(Globals.ExactApplicationPath + "\\" + "skintemp");

                imgFile.SaveAs(Globals.ExactApplicationPath + "\\" + "skintemp" + "\\" + "images.zip");

				SkinFilesValidator sfv = new SkinFilesValidator();
				// The archive is checked before the name check and EditSkin, so a bad zip leaves
				// no skin record behind.
				if (! sfv.ZipContainsOnlyImages(Globals.ExactApplicationPath + "\\" + "skintemp" + "\\" + "images.zip"))
				{
					throw new SkinInvalidZipContentsException();
				}
				if (pec.ValidateSkinName(sd))
				{
					try 
					{
						// EditSkin returns the new skin's ID; for an edit, the existing ID is used
						// again below.
						pskinid = pec.EditSkin(sd,action).ToString();
					}	
					catch (Exception ee)
					{
						throw ee;
					}

					if (action == "edit")
					{
						pskinid = sd.ID.ID.ToString();  
					}
				
					//if everything is fine upload zip file
					try
					{
						uploadFiles.SaveFile(styleFile,pskinid.ToString());

						uploadFiles.ExtractArchive(Globals.ExactApplicationPath + "\\" +"skintemp" + "\\" + "images.zip", pskinid.ToString());
					}
					catch(Exception e1)
					{
						try
						{
							// When a new skin's files cannot be stored, its record and directory
							// are deleted and the original exception is thrown again.
							if (action == "add")
							{
								pec.DeleteSkin(pskinid.ToString());
								uploadFiles.DeleteDir(pskinid.ToString());
								throw e1;
							}
						}
						catch(Exception e)
						{
							throw e;
						}
					}

				}
				else 
				{
					throw new SkinWithSameNameException();				
				}

			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				try
				{
					// Removes the temporary folder recursively; errors here are ignored so they
					// cannot replace the result of the upload.
					Directory.Delete(Globals.ExactApplicationPath + "\\" + "skintemp", true);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Keys match the row names given in OnInit, for example "skinname".
		/// </summary>
		public IDictionary GetData()
		{
			IDictionary formData = GetFormProperties();				
			return formData;
		}
			
	}
}
