/*
 * Creates, renames and deletes skins for the organizational unit of the logged-in user through
 * Backend.ProvEngine. The three working entry points each log in with the AD, RD and CD roles and
 * then pass Backend.login.OUID to a private worker, so the login must come first. Workers check
 * that their property values are present, find an existing skin by name and that OUID, and leave
 * skins whose SystemGenerated flag is 1 untouched. Skin images come from a zip checked by
 * SkinFilesValidator and are copied, together with a CSS file, under the skin's ID. Errors inside
 * a worker are printed, not rethrown.
 */
using System;
using System.Web.Services;

using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.Client;
using Minonex.WVH;
using Minonex.Utils.Net;

namespace Minonex.WinPro.CLI
{
	public class SkinObject : IObjectOperations
	{
		public SkinObject()
		{
		}

		public void Provision(EXMLNode root)
		{
			LocalLog.Log("Inside Add Skin");
			string user = Operation.UserName;
			string pass = Operation.UserPass;
			LoginRole[] RequiredRoles = new LoginRole[] {LoginRole.AD,LoginRole.RD,LoginRole.CD};
			Backend.LogIn(user,pass,RequiredRoles);
			LocalLog.Log("login done");
			CreateSkin(root,Backend.login.OUID);
		}

		public void Destroy(EXMLNode root)
		{
			LocalLog.Log("Inside Delete Skin");
			string user = Operation.UserName;
			string pass = Operation.UserPass;
			LoginRole[] RequiredRoles = new LoginRole[] {LoginRole.AD,LoginRole.RD,LoginRole.CD};
			Backend.LogIn(user,pass,RequiredRoles);
			LocalLog.Log("login done");
			DeleteSkin(root,Backend.login.OUID);
		}

		public void UpdateItems(EXMLNode root)
		{
			LocalLog.Log("Inside Update Skin");
			string user = Operation.UserName;
			string pass = Operation.UserPass;
			LoginRole[] RequiredRoles = new LoginRole[] {LoginRole.AD,LoginRole.RD,LoginRole.CD};
			Backend.LogIn(user,pass,RequiredRoles);
			LocalLog.Log("login done");
			UpdateSkin(root,Backend.login.OUID);
		}

		/// <summary>
		/// GetInfo, Export and Import do nothing for skins.
		/// </summary>
		public void GetInfo(EXMLNode root)
		{
			
		}

		public void Export(EXMLNode root)
		{
		}

		public void Import(EXMLNode root)
		{
		}

		private void CreateSkin(EXMLNode root, int ouid)
		{
			try
			{
				string skinName, cssFilePath,zipFilePath;
				try
				{
					skinName = Operation.GetPropertyValue(root,"skinname");
					cssFilePath = Operation.GetPropertyValue(root,"cssfilepath");
					zipFilePath = Operation.GetPropertyValue(root,"zipfilepath");
					// The non-short-circuit | tests all three values. Any null is turned into one
					// generic message by the catch below.
					if( (skinName == null) | (cssFilePath == null) | (zipFilePath == null)){
						throw new Exception();
					}
				}
				catch(Exception){
					throw new Exception("Please enter valid input parameters.");
				}
				// Stays 0 until EditSkin returns, and the catch below uses this to tell a failed
				// create from a failed file copy.
				int skin_id =0;

				SkinsData Skin = new SkinsData();
				Skin.SkinName = skinName;
				Skin.OUID = ouid;
				Skin.SystemGenerated = 0;
				try
				{
                    SkinFilesValidator skinFilesValidator = new SkinFilesValidator();
                    // The zip is checked before the record is added, so an invalid zip creates
                    // nothing.
                    if (!skinFilesValidator.ZipContainsOnlyImages(zipFilePath))
                        throw new Exception("Zip file contains invalid files. Supported files are [jpg, jpeg, gif]");
					skin_id = Backend.ProvEngine.EditSkin(Skin,"add");
					LocalLog.Log(skinName + " Skin created.");
					LocalLog.Log("Copying skin files");
					string skinDescName = skin_id.ToString();
					// The new skin's ID, as text, names the destination of the copied files. A
					// return of 1 is logged as success; any other value is silent.
					int retCode = Backend.ProvEngine.CopySkinFiles(cssFilePath,zipFilePath,skinDescName);
					if(retCode == 1) {LocalLog.Log("Skin files copied successfully");}
				}
				catch(Exception e1)
				{
					// Before the record exists, the error is rethrown and printed as a failed add.
					// Once the skin is created, a copy error is only logged and the skin record
					// remains.
					if(skin_id ==0) throw;
					LocalLog.Log("Error " + e1.Message);
				}
			}
			catch(Exception e){
				Console.WriteLine("Could not add skin." + e.Message);
			}
		}
		private void DeleteSkin(EXMLNode root, int ouid)
		{
			try
			{
				string skinName;
				try
				{
					skinName = Operation.GetPropertyValue(root, "skinname");
					if (skinName == null)
					{
						throw new Exception();
					}
				}
				catch(Exception)
				{
					throw new Exception("Please enter valid input parameters.");
				}

                SearchObject sc = new SearchObject();
                sc.AddComparison("SkinName", skinName);
                // Matching on OUID as well as name limits the lookup to skins of the logged-in
                // user's unit.
                sc.AddComparison("OUID", ouid);

				SkinsData[] existSkin = Backend.ProvEngine.GetSkinsListForCLI(sc);
							
				if((existSkin != null) && (existSkin.Length>0))
				{
					if(existSkin[0].SystemGenerated==1)
					{
						Console.WriteLine("Cannot delete system generated skins.");
					}
					else
					{
                        Backend.ProvEngine.DeleteSkin(existSkin[0].ID.ID.ToString());
                        LocalLog.Log("Skin deleted and skin files removed.");
					}
				}
				else
				{
					Console.WriteLine("Specified skin does not exist.");
				}
			}
			catch(SkinIsDefaultException e1){
				Console.WriteLine(e1.Message);
			}
			catch(SkinOwnersCanEditException e2){
				Console.WriteLine(e2.Message);
			}
			catch(Exception e){
				Console.WriteLine("Could not delete skin." + e.Message);
			}
		}

		private void UpdateSkin(EXMLNode root,int ouid)
		{
			try
			{
				string oldSkinName, newSkinName, cssFilePath,zipFilePath;
				try
				{
					oldSkinName = Operation.GetPropertyValue(root,"oldskinname");
					newSkinName = Operation.GetPropertyValue(root,"newskinname");
					cssFilePath = Operation.GetPropertyValue(root,"cssfilepath");
					zipFilePath = Operation.GetPropertyValue(root,"zipfilepath");
					if( (oldSkinName == null) | (newSkinName == null) | (cssFilePath == null) | (zipFilePath == null)){
						throw new Exception();
					}
				}
				catch(Exception){
					throw new Exception("Please enter valid input parameters.");
				}

                SearchObject sc = new SearchObject();
                sc.AddComparison("SkinName", oldSkinName);
                sc.AddComparison("OUID", ouid);

                // The skin is found by its old name, and the new name is then applied to that
                // record.
                SkinsData[] existSkin = Backend.ProvEngine.GetSkinsListForCLI(sc);
				if((existSkin != null) && (existSkin.Length>0))
				{
					if(existSkin[0].SystemGenerated==1)
					{
						Console.WriteLine("Cannot edit system generated skins.");
					}
					else
					{
                        SkinFilesValidator skinFilesValidator = new SkinFilesValidator();
                        // Validation happens before EditSkin, so a bad zip leaves the record and
                        // its name unchanged.
                        if (!skinFilesValidator.ZipContainsOnlyImages(zipFilePath))
                            throw new Exception("Zip file contains invalid files. Supported files are [jpg, jpeg, gif]");
						existSkin[0].SkinName = newSkinName;
						Backend.ProvEngine.EditSkin(existSkin[0],"edit");
						LocalLog.Log(newSkinName + " Skin updated.");
						LocalLog.Log("Copying skin files");
						// Files are copied under the existing skin ID, so renaming does not change
						// their destination name.
						if(Backend.ProvEngine.CopySkinFiles(cssFilePath,zipFilePath,existSkin[0].ID.ID.ToString())==1) {LocalLog.Log("Skin files copied successfully");}
					}
				}
				else{
					Console.WriteLine("Specified skin does not exist.");
				}
			}
			catch(Exception e){
				Console.WriteLine("Could not Edit skin." + e.Message);
			}
		}

	}
}
