/*
 * Form for adding or editing a skin: a name of 1 to 256 characters, one .css stylesheet and one
 * .zip of images. LoadData prefills the name for an edit. UploadFiles checks the uploads, stages
 * the zip in a skintemp folder under the application path, and checks that it holds only images
 * and that the name is accepted. It then saves the skin record and stores the files. If storing
 * fails during an add, the new record is removed. The temp folder is deleted in every outcome.
 */
using System;
using System.Collections;
using System.Web;
using System.Data;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;

using Minonex.WVH;

using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.SkinUploadFiles;

namespace Minonex.CP.ispadmin.Skins
{
	public class AddSkinForm : FormTable
	{
		protected TextBoxRow txt;
		/// <summary>
		/// Index 0 holds the stylesheet row and index 1 the images row. UploadFiles reads the
		/// posted files by these positions.
		/// </summary>
		protected InputFileRow[] RInputFileRow = new InputFileRow[2];

		protected override void OnInit(EventArgs e)
		{
			txt = new TextBoxRow( "skinname" , _("MSGID_175F4829") , FormTableFlags.Editable , true );
			txt.StringLenMax = 256;
			txt.StringLenMin = 1;
			txt.StringLenValidationRequired = true;
			Rows.Add( txt );
            RInputFileRow[0] = new InputFileRow("stylesheet", _("MSGID_233"), "", new string[] { ".css" });
			RInputFileRow[0].Required = true;
			Rows.Add(RInputFileRow[0]);
            RInputFileRow[1] = new InputFileRow("images", _("MSGID_155E96BB"), "", new string[] { ".zip" });
			RInputFileRow[1].Required = true;
			Rows.Add(RInputFileRow[1]);

			AddButton( "save" , _("MSGID_284ADCF9") , true );
			AddButton( "cancel" , _("MSGID_395") , false );
		}

		// Load the Grid with the properties of the skin
		public void LoadData( string pskinid )
		{
			// Expects pskinid to match a skin. With no match, Rows[0] throws. The file rows are
			// set to empty because a stored upload cannot be shown back in a file input.
			IProvEngineConn provEngine = Minonex.CP.ConnectionManager.CurrentProvEngine();
			DataTable dt = new DataTable();
			Hashtable htb = new Hashtable();
			SearchObject searchObject = new SearchObject();
			searchObject.AddComparison( "ID" , pskinid );

		    dt = provEngine.GetSkinsList(searchObject);

			// Stores the skin name in the hash table
			htb.Add( "skinname" , dt.Rows[0]["SkinName"].ToString() );

			// Stores an empty value in the hash table for stylesheet
			htb.Add( "stylesheet" , "" );
			
			// Stores an empty value in the hash table for images
			htb.Add( "images" , "" );


			SetFormProperties( htb );			
		}

		
		// Adds a skin with the given properties
		public void UploadFiles( string action , string pskinid )
		{
		 try
		 {
			try
			{
				IProvEngineConn provEngine = Minonex.CP.ConnectionManager.CurrentProvEngine();
				SkinsData skin = new SkinsData();
				DataTable dt = new DataTable();

				Minonex.CP.SkinUploadFiles.UploadFiles ul = new Minonex.CP.SkinUploadFiles.UploadFiles();

				IDictionary data = GetData();

				SearchObject searchObject = new SearchObject();
				// An edit keeps the stored record's OUID and SystemGenerated values. An add takes
				// the owner OU from the current login and marks the skin as not system generated.
				if( action == "edit" )
				{
					searchObject.AddComparison("ID", pskinid);
					dt = provEngine.GetSkinsList(searchObject);
					// int.Parse throws a FormatException for an id that is not numeric.
					skin.ID = new SkinsKey(int.Parse(pskinid.ToString()));
					skin.OUID = int.Parse(dt.Rows[0]["OUID"].ToString());
					skin.SystemGenerated = int.Parse(dt.Rows[0]["SystemGenerated"].ToString());
				}
				else
				{
					skin.OUID = provEngine.Login.OUID;
					skin.SystemGenerated = 0;
				}
				skin.SkinName = data["skinname"].ToString();

				// Retrieve the uploaded files.
				HttpPostedFile postedStyles = (HttpPostedFile) RInputFileRow[0].DataItem;
				HttpPostedFile postedImages = (HttpPostedFile) RInputFileRow[1].DataItem;

				// Check if the zip/css file was NOT specified.
				if (postedStyles.FileName.Length == 0)
				{
					throw new StyleSheetNotSpecifiedException("");
				}
				if (postedImages.FileName.Length == 0)
				{
					throw new ZipNotSpecifiedException("");
				}

				// Check the file type
				if (!postedStyles.FileName.EndsWith(".css"))
				{
					throw new SkinInvalidCSSFileException();
				}
				if (!postedImages.FileName.EndsWith(".zip"))
				{
					throw new SkinInvalidZipFileException();
				}

				// Create a temporary directory for the uploaded zip file
				System.IO.Directory.CreateDirectory( Globals.ExactApplicationPath + @"\skintemp" );
				
				// The archive is always saved under the same name, images.zip, so it overwrites an
				// earlier copy still in the folder.
				postedImages.SaveAs(Globals.ExactApplicationPath + @"\skintemp\images.zip");

				SkinFilesValidator val = new SkinFilesValidator();
				// Check the contents of the zip file
				if( !val.ZipContainsOnlyImages( Globals.ExactApplicationPath + @"\skintemp\images.zip" ) )
				{
					throw new SkinInvalidZipContentsException();
				}

				// Check for duplicate skins
				if( provEngine.ValidateSkinName( skin ) )
				{
					try
					{
						// For an add, the returned value becomes the new skin's id. For an edit,
						// the id is taken from the record's key below.
						pskinid = provEngine.EditSkin( skin , action  ).ToString() ;
					}
					catch( Exception ex )
					{
						throw ex;
					}

					if( action == "edit" )
					{
						pskinid = skin.ID.ID.ToString();
					}

					// Store the zip and css files
					try
					{
						ul.SaveFile( postedStyles , pskinid.ToString() );
						ul.ExtractArchive( Globals.ExactApplicationPath + @"\skintemp\images.zip" , pskinid.ToString() );
					}
					catch( Exception ex )
					{
						try
						{
							// Only an add is rolled back and rethrown. With "edit", the catch
							// finishes and control reaches the return.
							if( action == "add" )
							{
								provEngine.DeleteSkin( pskinid.ToString() );
								ul.DeleteDir( pskinid.ToString() );
								throw ex;
							}
						}
						catch( Exception ex1)
						{
							throw ex1;
						}
					}
					return;
				}
				throw new SkinWithSameNameException();
			}
			catch( Exception ex )
			{
				throw ex;
			}
		 }
		 finally
		 {
			//Delete the skin temp folder
			try 
			{ 
				// Deletes the folder recursively and ignores errors. An error occurs, for example,
				// when validation threw before the folder was created.
				System.IO.Directory.Delete( Globals.ExactApplicationPath + @"\skintemp" , true );
			}
			catch( Exception )
			{
			}
		 }
		}
		public IDictionary GetData()
		{
			// Values are keyed by row name, such as "skinname".
			IDictionary data = GetFormProperties();
			return data;
		}
	}
}
