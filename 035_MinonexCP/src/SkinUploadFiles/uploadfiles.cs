/*
 * Stores skin stylesheets and archives under the application's common\css\styles folder, one
 * directory per skin name. SaveFile makes sure the skin directory exists and writes the uploaded
 * bytes to it as styles.css through WriteToFile and WriteByteArrayToFile. ExtractArchive unpacks a
 * .zip into the same directory by running the external unzip program, and DeleteDir removes that
 * directory with its contents. Every path is built by SkinPath, which rejects names that have a
 * segment made only of dots and spaces and containing "..". Failures are rethrown as new
 * Exceptions whose message starts with a localized text.
 */
using System;
using Minonex.CP.Lib;
using System.IO;
using Minonex.Lib.Backend;
using Minonex.Lib;
using Minonex.Lib.UI.I18N;


namespace Minonex.CP.SkinUploadFiles
{
  public class UploadFiles
   {
	    public UploadFiles()
	    {
	    }


			// This method  writes a  file
			// filename = the posted file
			public void SaveFile(System.Web.HttpPostedFile filename, string directoryname)
			{
				string strWriteToPath = null;
				string strErrorMessage = null;

				// store the path for the file
				try
				{
						String strExtension = Path.GetExtension(filename.FileName);
						// SkinPath can throw here for a name such as "../x"; the outer catch then
						// rethrows it with the localized prefix.
						string strSkinDir = SkinPath(directoryname);
						if (! Directory.Exists(strSkinDir))
						{
						    Directory.CreateDirectory(strSkinDir);
						}

					// The uploaded file's own name and extension are ignored; the content always
					// lands in styles.css and replaces any earlier one.
					strWriteToPath = strSkinDir + "\\styles.css";

					//  write the file
				  try
					{
						// WriteToFile returns -1 when ContentLength is zero.
						int iRet =  WriteToFile(strWriteToPath, filename);
						if (iRet == -1)
						{
											// uploaded file is empty
			                strErrorMessage = _("MSGID_WVH_DC673F3");
											throw (new Exception(strErrorMessage));
						}
						else
						{
						    if (iRet == -2)
							{
													// the file already exists
			                    strErrorMessage = string.Format(_("MSGID_WVH_3859B894"));
													throw (new Exception(strErrorMessage));
							}
						}

					}
				  catch(Exception ex)
					{
						// Exceptions thrown just above in this try are caught here too, so their
						// localized text ends up after this prefix, and the outer catch prefixes
						// it once more.
						strErrorMessage = _("MSGID_WVH_31E9BEE");
									throw new Exception(strErrorMessage + ex.Message);
					}
				}
				catch(Exception ex)
				{
            strErrorMessage =_("MSGID_WVH_31E9BEE") + ex.Message;
			   throw new Exception(strErrorMessage);
				}

			}


			// This method  deletes the style directory of a skin
			public void DeleteDir(string sdir)
			{
				try
				{
					string strSkinDir = SkinPath(sdir);
					// A skin without a directory is not an error; nothing is deleted.
					if (Directory.Exists(strSkinDir))

						Directory.Delete(strSkinDir, true);
				}
				catch(Exception ex)
				{
							throw new Exception(ex.Message);
				}
			}

			// a simple wrapper to not wrtie long code.
			public static string _(string str)
			{
				// Looks up the localized text for a message id in GlobalStrings.
				return GlobalStrings.GetString(str);
			}

			// builds the path of a skin directory below the styles folder
			private static string SkinPath(string name)
			{
				if (name != null)
				{
					// Splitting on both separators checks every path segment; for "a/../b" the
					// segment ".." trims to length 0 and contains "..", so it throws. A null name
					// skips the check, and the path is then the styles folder itself.
					foreach (string part in name.Split('\\', '/'))
					{
						if (part.Trim(' ', '.').Length == 0 && part.IndexOf("..") >= 0)
						{
							throw new ArgumentException("Invalid skin name: " + name);
						}
					}
				}
				return Globals.ExactApplicationPath + "\\common\\css\\styles\\" + name;
			}
			// writes a file to a specified path
			// output:  0 success
			//          -1 the sent file is empty
			private int WriteToFile(string fName, System.Web.HttpPostedFile postedFile)
			{
				byte [] content;
				try
				{
				// The buffer is sized before the length check, so a negative ContentLength fails
				// here with the localized error, and -1 below is returned only for zero length.
				content = new byte [postedFile.ContentLength];
				}
				catch (Exception)
				{
						throw (new Exception(_("MSGID_WVH_693D4CA")));
				}

				if (postedFile.ContentLength <= 0 )
				{
				return -1;
				}
				// A single Read call copies the request stream into the buffer, which is then
				// written out whole.
				postedFile.InputStream.Read(content, 0, postedFile.ContentLength);
				WriteByteArrayToFile(fName, content);

				return 0;
			}

			public void WriteByteArrayToFile(string filePath, byte [] content)
			{
			   try
			   {
				   System.IO.FileStream fileStream;
				   // FileMode.Create truncates an existing file, so new content never mixes with
				   // old bytes; CreateNew is used when no file is there yet.
				   if (File.Exists(filePath))
				   {
					   fileStream = new FileStream(filePath, FileMode.Create);
				   }
				   else
				   {
					   fileStream = new FileStream(filePath, FileMode.CreateNew);
				   }

				   BinaryWriter binWriter = new BinaryWriter(fileStream);
				   binWriter.Seek(0,SeekOrigin.Begin);
				   binWriter.Write(content);
				   // Closing the BinaryWriter also closes the FileStream it wraps.
				   binWriter.Close();
			   }
			   catch(Exception e)
			   {
				   throw e;
			   }
			}

      public void ExtractArchive(string filename, string strSkinName)
      {
        try
        {
          string strExtension = Path.GetExtension(filename);
          // The comparison is case-sensitive, so "skin.ZIP" is rejected just like "skin.tar".
          if (strExtension != ".zip")
          {
            throw new Exception(String.Format(_("MSGID_1011"), filename, ".zip"));
          }
          else
          {
            // Double quotes are refused because both names are wrapped in double quotes in the
            // unzip argument string below.
            if (filename.IndexOf('"') >= 0
              || (strSkinName != null && strSkinName.IndexOf('"') >= 0))
            {
              throw new Exception("Invalid archive or skin name");
            }
            string extract_dir = SkinPath(strSkinName);
            // add -o so that existing files are overwritten
            // with no questions asked
            string args = String.Format(" -o -qq \"{0}\" -d \"{1}\""
              , filename, extract_dir);
            Util.Run("unzip", args, 0);
          }
        }
        catch (Exception e)
        {
          string err = String.Format("Failed to unpack archive: '{0}': {1}"
            , filename, e.Message);
          // The original exception is kept as the inner exception.
          throw new Exception(err, e);
        }
      }


   }
}
