using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Collections;
using System.DirectoryServices;
using MinonexBackendLib;
using Microsoft.Win32;
using Minonex.Remoting.FileManager;
using Minonex.WVH;
using DiskQuotaTypeLibrary;

namespace Minonex.Services.FileManager
{
   public class FileManagerRemoteService: MarshalByRefObject, FileManagerRemoteInterface
   {
  	private static System.Collections.Hashtable FMSessionHt = new System.Collections.Hashtable();
  	private MinonexServiceBackend m_eblib;

 	public FileManagerRemoteService()
  		{
  			m_eblib = new MinonexServiceBackend();
  		}
	
  		//<summary>
  		//Used during Extraction of static string literals. The string literals need to be replaced with calls to this method
  		//After done with the string operations, the string has to be placed in the resource file
		//</summary>
		public static string _ (string str)
		{
			return str;
		}

  		//Provisioning of the component for a SubDomain.
  		public void Provision(int IISIndex)
  		{
  			//W3SVCIndex is something you get when you create a WEB site. This has to be passed to this method. 
  			if (IISIndex < 1)
			{
  				throw new Exception(string.Format(_("MSGID_WVH_150AC50"), IISIndex.ToString()));
			}

  			try
  			{
  				CreateFMVirtualDirectory(IISIndex);
  			}
  			catch (Exception e)
  			{
  				throw new Exception(string.Format(_("MSGID_651"), e.Message));
  			}
  		}

  		//Destryoing a subscription
  		public void Destroy(int IISIndex)
  		{
  			if (IISIndex < 1)
			{
  				throw new Exception(string.Format(_("MSGID_WVH_150AC50"), IISIndex.ToString()));
			}

  			try
  			{
  				DeleteFMVirtualDirectory(IISIndex);
  			}
  			catch (Exception e)
  			{
  				throw new Exception(string.Format(_("MSGID_651"), e.Message));
  			}
  		}
		
		public int GetMaximumAllowedSize() 
		{
			int defaultsize = 7 * 1024 * 1024; //7 MB. Default added to keep Websense happy. If upload is more than 8 MB, for some reason Websense intercepts the socket connection

			int tmpFsize = 0;

			try {
				string keyName = "SOFTWARE\\Minonex\\Minonex Unify\\ServiceComponents\\FileManager";
				RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName, false);
				string[] values = key.GetValueNames();
				bool found = false;
				if (values.Length>0)
				{
					//look up for maxfilesize.key
					for (int i=0; i<values.Length; i++)
					{
						if (values[i].ToUpper() == "MaxFileUploadSizeKB".ToUpper())
						{
							found = true;
							string value = key.GetValue("MaxFileUploadSizeKB").ToString();
							try {
								tmpFsize = 1024 * Convert.ToInt32(value);
								break;
							}
							catch (Exception) {
								tmpFsize = defaultsize;
								break;
							}
						}
					}
					if (!found) {
						tmpFsize = defaultsize;
					}
				}
			}
			catch (Exception) {
				tmpFsize = defaultsize;
			}

			return tmpFsize;
		}

		//Get the size of the directory. 
		//Note: No IO Permissions check
		public long GetSize(string fullpath, string sid) 
		{
			long diffValue = -1;
			if (fullpath == null || fullpath =="")
				return -1;
			
			string str = Path.GetFullPath(fullpath); 
  
			if (IsWithinFileSystem(str, sid) != 0)
				throw new OutOfFileSystemException(str);
			
			if (Directory.Exists(fullpath))
			{
				return GetDirectorySizeRecursively(fullpath, 0);
			}
			else if (File.Exists(fullpath))
			{
				return GetFileSize(fullpath);
			}
				
			return diffValue;
		}

		//Get Directory details
		//Note: No IO permission check.
		public DirectoryInfo GetDirectory(string fullPath)
		{
			string str = Path.GetFullPath(fullPath);
			string newPath = (str.EndsWith("\\") ? str.TrimEnd('\\') : str);
			//return the DirectoryInfo object
			return (new DirectoryInfo(newPath));
		}

		//Get the Parent of the given directory
		//Note: No IO permission check.
		public string GetParent(string fullPath)
		{
			string str = Path.GetFullPath(fullPath);
            string newPath = (str.EndsWith("\\") ? str.TrimEnd('\\') : str);
			DirectoryInfo diObj = new DirectoryInfo(newPath);
			DirectoryInfo parent = diObj.Parent;
			return parent.FullName;
		}

		public FMDirectoryInfo [] GetDirectories(string fullPath)
		{
			FMDirectoryInfo diObj = new FMDirectoryInfo(fullPath);
			return diObj.GetDirectories();
		}

		public FMFileInfo [] GetFiles(string fullPath)
		{
			FMDirectoryInfo diObj = new FMDirectoryInfo(fullPath);
			return diObj.GetFiles();
		}

		public string GetValidParent(string FullName, string sid)
		{
			string tmp = null;
			FMSessionStruct session = this.getSession(sid);
			if(FullName == null || FullName == "")
				return session.FileSystemRoot;
			
			if(-1 == this.IsWithinFileSystem(FullName, sid))
				return session.FileSystemRoot;

			bool bValid = false;
			int i = 1000;

			tmp = FullName;
			while(!bValid)
			{
				if(i < 0)
				{
					tmp = session.FileSystemRoot;
					bValid = true;
				}
				else
					i--;

				//	If tmp is a valid directory, then break out of here.
				//  Else, set tmp to be it's "directory name"
				try
				{
					if(Directory.Exists(tmp))
						bValid = true;
					else
						tmp = FullName.Substring(0, tmp.LastIndexOf("\\"));
				}
				//	If the setting tmp to directory name fails, we know it's a File name without back slash at the end
				//	To deal with this case, we need to handle it seprately.
				catch (Exception)
				{
					tmp = tmp.Substring(0, tmp.LastIndexOf("\\"));
				}
			}

			if(-1 != this.IsWithinFileSystem(tmp, sid))
				return tmp;

			return session.FileSystemRoot;
		}

		//Rename a file or folder. Also used to move files or folders.
		public int RenameFileFolder(string orig, string renameto, string sid)
		{
			//  1====>The destinaiton exists
			//  0====>Rename Successfully.
			//  -1====>Failed to rename. i.e IO permission denied, etc	
			int result = 0;

			string str = Path.GetFullPath(orig);
			if (IsWithinFileSystem(str, sid) != 0)
				throw new OutOfFileSystemException(str);

			string dest = Path.GetFullPath(renameto);			
			if (IsWithinFileSystem(dest, sid) != 0)
				throw new OutOfFileSystemException(dest);

			try
			{	
				if (File.Exists(dest) || Directory.Exists(dest))
				{
					result = 1;
				}
				else
				{						
					if (File.Exists(str))
					{
						File.Move(str, dest);
					}
					else
					{
						if (Directory.Exists(str))
						{
							//		File.Move()	works for File only. For dir, use Directory.Move()
							Directory.Move(str, dest);
						}
					}	
					result = 0;
				}
			}
			catch(Exception)
			{ 
				result = -1;
			}
			return result;
		}

		//Create a directory
		public int CreateFolder(string folder, string sid)
		{
			//1=Already exists
			//0=Created Successfully
			//-1=Unsucessful Operation
			
			int result = 0;
			string str = Path.GetFullPath(folder);
			if (IsWithinFileSystem(str, sid) != 0)
				throw new OutOfFileSystemException(str);

			try
			{
				if(Directory.Exists(str))
				{
					result = 1;
				}
				else
				{
					Directory.CreateDirectory(str);
					result = 0;
				}
			}
			catch(Exception)
			{
				result = -1;
			}
			return result;
		}

		//Delete Files or Folders. '+' result in deleting a bunch of folders and not deleting a file.
		//This method throws exception in any case of failing
		public void DeleteFileFolder(string filefolder, bool recurse, string sid)
		{	
			string str = Path.GetFullPath(filefolder);
			if (IsWithinFileSystem(str, sid) != 0)
				throw new OutOfFileSystemException(str);

			try
			{
				//Delete part
				if (File.Exists(str))
				{
					File.Delete(str);
				}
				else 
				{
					if(Directory.Exists(str))
					{
						//	Directory.Delete() raises exception
						//	if the folder to be deleted is not empty
						//	therefore, I need to grab something off
						//	this method to check whether the directory is empty
						//	then decide if I need to recurse though 
						//	this method again

						if (Directory.GetFileSystemEntries(str).Length > 0 && !recurse)
						{
							throw new NonEmptyFolderException(filefolder);
						}
						else
						{
							//	if the file or folder is being deleted, remove the last '\' so as
							//	it can be deleted

							Directory.Delete(str.TrimEnd('\\'), recurse);
						}
					}
				}
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		//Method to Read text from file
		//used by data view as well as editor in the Graphic view
		public byte [] ReadBytesFromFile(string filePath, string sid, long startpoint, int count) 
		{
			string str = Path.GetFullPath(filePath); 

			if (IsWithinFileSystem(str, sid) != 0)
				throw new OutOfFileSystemException(str);

			FileStream fStream = null;
			fStream = new FileStream(str, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

			BinaryReader br = new BinaryReader(fStream);
			br.BaseStream.Seek(startpoint,SeekOrigin.Begin);
			byte[] bytes = br.ReadBytes(count);
			br.Close();
			return bytes;			
		}
			
		public string ReadTextFromFile(string filePath, string sid)
		{
			string str = Path.GetFullPath(filePath); 

			if (IsWithinFileSystem(str, sid) != 0)
				throw new OutOfFileSystemException(str);

			string contents = null;
			try
			{
				FileStream fStream = null;
				fStream = new FileStream(str, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

				StreamReader sr = new StreamReader(fStream);
				sr.BaseStream.Seek(0, SeekOrigin.Begin);
				contents = sr.ReadToEnd();
				sr.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			return contents;
		}

		//Method to Write to a file
		public void WriteByteArrayToFile(string filePath, byte[] content, string sid) 
		{
			string str = Path.GetFullPath(filePath);

			if (IsWithinFileSystem(str, sid) != 0)
				throw new OutOfFileSystemException(str);

			long fSTSize = GetFSTSize(sid);
			long existingfileSize = GetFileSize(str);
			long newFeat = fSTSize - existingfileSize + content.Length;
			long diskQuota;
			try
			{
				 diskQuota = GetDiskQuota(sid);
			}
			catch (Exception)
			{
				diskQuota = -1; // cannot get disk quota exception from QuotaControl obj.
			}

			if(diskQuota > -1 && newFeat > diskQuota)
				throw new QuotaExceededException(diskQuota, fSTSize);

			try
			{
				FileStream fStream = null;
				fStream = new FileStream(str, FileMode.CreateNew);

				BinaryWriter bw = new BinaryWriter(fStream);
				bw.Seek(0, SeekOrigin.Begin);
				bw.Write(content);
				bw.Close();
			}
			catch (Exception e)
			{
				throw e;
            }
		}

		//Method to Write to a file
		public void WriteTextToFile(string filePath, string newContent, string sid, string Operation)
		{
			string str = Path.GetFullPath(filePath);

			if (IsWithinFileSystem(str, sid) != 0)
			{
				throw new OutOfFileSystemException(str);
			}

			long fSTSize = GetFSTSize(sid);
			long existingfileSize = GetFileSize(str);
			long newFeat = fSTSize - existingfileSize + newContent.Length;

			long diskQuota;
			try
			{
				 diskQuota = GetDiskQuota(sid);
			}
			catch (Exception)
			{
				diskQuota = -1; // cannot get disk quota exception from QuotaControl obj.
			}

			if(diskQuota > -1 && newFeat > diskQuota)
			{
				throw new QuotaExceededException(diskQuota, fSTSize);
			}

			FileStream fStream = null;

			try
			{
				switch (Operation)
				{
					case ("EDIT"):
					fStream = new FileStream(str, FileMode.Create);	
					break;

					case ("NEW"):
					fStream = new FileStream(str, FileMode.CreateNew);	
					break;
					
					default:
					fStream = new FileStream(str, FileMode.Create);	
					break;
				}

				StreamWriter sw = new StreamWriter(fStream);	
				sw.BaseStream.Seek(0,SeekOrigin.Begin);
				sw.Write(newContent);
				sw.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		public void SetOrgAdmin(string sessionId, string orgadmin)
		{
			if (FMSessionHt.Contains(sessionId))
			{
				FMSessionStruct stObj = (FMSessionStruct) FMSessionHt[sessionId];
				stObj.OrgAdmin = orgadmin;
				FMSessionHt[sessionId]=stObj;
			}
		}

		public void SetCssFile(string sessionId, string Filename)
		{
			if (FMSessionHt.Contains(sessionId))
			{
				FMSessionStruct stObj = (FMSessionStruct) FMSessionHt[sessionId];
				stObj.CSSFile = Filename;
				FMSessionHt[sessionId]=stObj;
			}
		}

		public void SetHistoryTrail(string sessionId, string url)
		{
			if (FMSessionHt.Contains(sessionId))
			{
				FMSessionStruct stObj = (FMSessionStruct) FMSessionHt[sessionId];
				stObj.HistoryTrail = url;
				FMSessionHt[sessionId]=stObj;
			}
		}

		public void SetFolderOperation(string sessionId, FolderOperations fo)
		{
			if (FMSessionHt.Contains(sessionId))
			{
				FMSessionStruct stObj = (FMSessionStruct) FMSessionHt[sessionId];
				stObj.FolderOperation = fo;
				FMSessionHt[sessionId]=stObj;
			}
		}

		public void SetHelpUrl(string sessionId, string url)
		{
			if (FMSessionHt.Contains(sessionId))
			{
				FMSessionStruct stObj = (FMSessionStruct) FMSessionHt[sessionId];
				stObj.HelpUrlHost = url;
				FMSessionHt[sessionId]=stObj;
			}
		}

		public void SetFMAction(string sessionId, FileManagerAction act)
		{
			if (FMSessionHt.Contains(sessionId))
			{
				FMSessionStruct stObj = (FMSessionStruct) FMSessionHt[sessionId];
				stObj.FMAction = act;
				FMSessionHt[sessionId]=stObj;
			}
		}

		public void SetFMCurrDir(string sessionId,string dir)
		{
			if (FMSessionHt.Contains(sessionId))
			{
				FMSessionStruct stObj = (FMSessionStruct) FMSessionHt[sessionId];
				stObj.FMCurrDir = dir;
				FMSessionHt[sessionId]=stObj;
			}
		}

		public void SetFMCurrFile(string sessionId,string file)
		{
			if (FMSessionHt.Contains(sessionId))
			{
				FMSessionStruct stObj = (FMSessionStruct) FMSessionHt[sessionId];
				stObj.FMCurrFile = file;
				FMSessionHt[sessionId]=stObj;
			}
		}

		// Creates a file manager URL.				
		public string CreateURL(string CPSessionId, string ADPath, string fstRoot, int W3SVCIndex, int FTPIndex)
		{
			int[] arrSite = { W3SVCIndex};
			bool bCreated = true;

			if(Constants.UNIFY_MODE)
				bCreated = CreateSID(CPSessionId, ADPath, fstRoot, arrSite, FTPIndex);

			if(bCreated)
			{
				string uri = GetWebUrl(1);
				string fmUrl = uri +  "/FMWeb/FileManager.aspx?SID=" + CPSessionId;
				if(Constants.UNIFY_MODE)
				{	
					return "http://" + this.GetIPAddress() + "/FMWeb/FileManager.aspx?SID=" + CPSessionId;
				}

				fmUrl = fmUrl + "&ADPath=" + ADPath;	
				fmUrl = fmUrl + "&FSTRoot=" + fstRoot;
				fmUrl = fmUrl + "&w3svc=" + W3SVCIndex;
				fmUrl = fmUrl + "&ftp=" + FTPIndex;

				return fmUrl;
			}
			else
			{
				return null;
			}
		}

		// Create a session
		public bool CreateSID(string CPSessionId, string ADPath, string fstRoot, int W3SVCIndex, int FTPIndex)
		{
			int[] arrSite = { W3SVCIndex};
			return CreateSID(CPSessionId, ADPath, fstRoot, arrSite, FTPIndex);
		}

		// Create a session
		public bool CreateSID(string CPSessionId, string ADPath, string fstRoot, int[] W3SVCIndex, int FTPIndex)
		{
			bool bCreated = true;

			if (fstRoot == null || fstRoot == "")
			{
				return false;
			}

			fstRoot = fstRoot.TrimEnd('\\');
			
			try
			{
				FMSessionStruct fmObj = new FMSessionStruct(ADPath, fstRoot, DateTime.Now, W3SVCIndex, FTPIndex);

				ArrayList alist = new ArrayList(FileManagerRemoteService.FMSessionHt.Count);

				// Get all the elements in the Hashtable.
				foreach (object key in FileManagerRemoteService.FMSessionHt.Keys)
				{
					FMSessionStruct sessionTemp = (FMSessionStruct) FMSessionHt[key];
					if ((sessionTemp.ModificationTime.Minute - DateTime.Now.Minute) > 20)
						alist.Add(key);
				}

				// Do the actual removal.
				foreach (object key in alist)
				{
					FileManagerRemoteService.FMSessionHt.Remove(key);
				}

				FileManagerRemoteService.FMSessionHt.Add(CPSessionId, fmObj);
				bCreated = true;
			}
			catch (Exception)
			{
				bCreated = false;
			}
			return bCreated;
		}

		public void DeleteSID(string CPSessionId)
		{
			try
			{
				FileManagerRemoteService.FMSessionHt.Remove(CPSessionId);
			}
			catch (Exception)
			{
				// Do Nothing
			}
		}

		// Gets the session details. 
		public FMSessionStruct getSession(string id)
		{
			FMSessionStruct stRet = new FMSessionStruct();
			if (id == null || id =="")
				throw new Exception(_("MSGID_WVH_20C89D06"));
			if (FileManagerRemoteService.FMSessionHt.ContainsKey(id))
			{
				//get timestamp
				stRet = (FMSessionStruct)FileManagerRemoteService.FMSessionHt[id];
				if (stRet.ModificationTime.Minute + 20 < DateTime.Now.Minute)
				{
					FileManagerRemoteService.FMSessionHt.Remove(id);
					throw new Exception(_("MSGID_WVH_93AC3EF"));
				}
				//update timestamp
				stRet.ModificationTime = DateTime.Now;
			}
			else
			{
				throw new Exception(_("MSGID_WVH_20C89D06"));
			}
			return stRet;
		}

		//Method to get FTPAnonymous user
		public string getFTPAnonUser(string sid)
		{
			string user=null;
			try
			{	
				FMSessionStruct session = getSession(sid);
				if (session.FTPIndex < 1 )
				{
					return null;
				}
				user = GetFTPVisitor(session.FTPIndex);
			}
			catch (Exception)
			{
				user=null;
			}
			return user;
		}
		
		//Method to get WebAnonymous user
		public string getWebAnonUser(string sid)
		{
			string user=null;
			try
			{	
				FMSessionStruct session = getSession(sid);
				if (session.IISIndex < 1 )
				{
					return null;
				}
				user = GetWEBVisitor(session.IISIndex);
			}
			catch (Exception)
			{
				user=null;
			}
			return user;
		}

		//Method to get all AD Users for UI
		public string[] getADUsers(string sid) 
		{
			string[]  strUsers = null;
			FMSessionStruct session;
			try
			{	
				session = getSession(sid);
			}
			catch (Exception)
			{
				throw new Exception(_("MSGID_WVH_29271EF7"));
			}

			if (session.ADPath == null)
			{
				throw new Exception(_("MSGID_WVH_29271EF7"));
			}
			
			try 
			{
				//Open DirectoryEntry with ADPath 
				DirectoryEntry entry = new DirectoryEntry(session.ADPath);
				//Users
				DirectorySearcher mySearcher = new DirectorySearcher(entry, "(objectclass=user)");
				SearchResultCollection users = mySearcher.FindAll();
				strUsers = new String[users.Count];
				for (int i = 0; i < users.Count; i++) 
				{
					DirectoryEntry de = users[i].GetDirectoryEntry();
					strUsers[i] = (string)de.Properties["userPrincipalName"].Value;
				} 
			}
			catch (Exception)
			{
				strUsers=null;
			}

			return strUsers;
		}

		//Method to get all Organization Users
		public string[]  getOrgUsers(string sid) 
		{
			string[]  strUsers = null;
			FMSessionStruct session;
			string strUserOut = "";
			try
			{	
				session = getSession(sid);
			}
			catch (Exception)
			{
				throw new Exception("Invalid session");
			}
			
			string strDomain;
			strDomain = "Allusers@"+session.ADPath;
			string strComputer = System.Environment.MachineName;
			try 
			{
				//Open DirectoryEntry with ADPath 
				DirectoryEntry de = new DirectoryEntry("WinNT://" + strComputer + "/" + strDomain); 

				System.Collections.IEnumerable members = (System.Collections.IEnumerable)(de.Invoke("Members", null));
				foreach (object member in members)
				{
					DirectoryEntry grp = new DirectoryEntry(member);
					string str = grp.Name;
					if(strUserOut == "")
						strUserOut+=str;
					else
						strUserOut = strUserOut + "/" + str;
				}
				strUsers = strUserOut.Split('/');
			}
			catch (Exception)
			{
				strUsers=null;
			}

			return strUsers;
		}
		//Method to get all AD Groups for UI
		public string[]  getADGroups(string sid) 
		{
			string[] strGroups = {"admins@domain", "users@domain"};
			return	strGroups;
		}

		/*******************************************************************************
		'Method		: getACE
		'Argument	: trusteeUserName		
		'Argument	: trusteeDisplayName	
		'Argument	: local (bool)			
		'Argument	: FullName				
		'Argument	: sessionId
		'Return		: array of ACE			
		'Exception	: None
		'Description: Returns an array of Access Control Entries (ACE) for a given file.
		'***Note**** : we don't care if IIS and Minonex Admin has permissions
		'				only those for trusteeName that is passed in need to merged with IIS and Minonex Admin
		******************************************************************************/
		private string MapMaskToString(AccessMask accessmask)
		{
			string strret = "";
			switch(accessmask)
			{
				case AccessMask.READ:
					strret = "R";
					break;
				case AccessMask.WRITE:
					strret = "W";
					break;
				case AccessMask.EXECUTE:
					strret = "X";
					break;

				case AccessMask.READ_WRITE:
					strret = "RW";
					break;

				case AccessMask.READ_EXEC:
					strret = "RX";
					break;

				case AccessMask.READ_WRITE_EXEC:
					strret = "RWX";
					break;

				case AccessMask.WRITE_EXEC:
					strret = "WX";
					break;

				case AccessMask.FULLCONTROL:
					strret = "F";
					break;

				default:
					strret = "";
					break;
			}
			return strret;
		}

		public FMACEStruct getACE(string trusteeUserName, string trusteeDisplayName, bool local, string fullPath, string sid)
		{
			string strConsoleOutput="";

			string str = Path.GetFullPath(fullPath);

			if (-1 == IsWithinFileSystem(str, sid))
				throw new OutOfFileSystemException(fullPath);

			FSPermissions backend = new FSPermissions();
			PermissionsInfo[] permsinfo = backend.GetFSPermissions(str.TrimEnd('\\'));
			foreach (PermissionsInfo pinfo in permsinfo)
			{
				if (pinfo.issupported)
				{
					if (pinfo.trusteename == trusteeUserName)
					{
						strConsoleOutput = MapMaskToString(pinfo.accessmask);
					}
				}
			}

			return new FMACEStruct(trusteeUserName, trusteeDisplayName, strConsoleOutput);
		}

		/*******************************************************************************
		'Method		: setACE
		'Argument	: ACE[]		
		'Argument	: local (bool)			
		'Argument	: FullName
		'Argument	: sessionId
		'Return		: void			
		'Exception	: None
		'Description: Sets an array of Access Control Entries (ACE) for a given file.
		'*ALWAYS SET
		******************************************************************************/	
		public void setACE(FMACEStruct ace, bool local, string fullPath, string sid)
		{
			FSPermissions backend = new FSPermissions();
			AccessMask accessmask;

			if (ace.FullControl)
			{
				accessmask = AccessMask.FULLCONTROL;
			}
			else
			{
				accessmask = 0;
				if (ace.Read)
					accessmask = accessmask | AccessMask.READ;
				if (ace.Write)
					accessmask = accessmask | AccessMask.WRITE;
				if (ace.Execute)
					accessmask = accessmask | AccessMask.EXECUTE;
			}
			PermissionsInfo[] perminfo = new PermissionsInfo[1] {new PermissionsInfo(ace.TrusteeUserName, accessmask)};

			string str = Path.GetFullPath(fullPath);

			if (-1 == IsWithinFileSystem(str, sid))
				throw new OutOfFileSystemException(fullPath);
			if (File.Exists(str))
			{
				backend.RemoveFSPermissions(str,false,perminfo);
				backend.AddFSPermissions(str,false,perminfo);
			}
			else
			{
				backend.RemoveFSPermissions(str,true,perminfo);
				backend.AddFSPermissions(str,true,perminfo);
			}
		}
		
		//Method to set permissions for Minonex defaults on Domain/User FST
		//Grant the give admin group F, IISUSER URD, FTPUSER URD
		//Return true/false
		public bool SetMinonexDefaultsOnDomainFS(string root, string AdminGroup, string orgadmin, int w3cindex, int ftpindex)
		{
			//construct the commands to be executed.
			string windir = Environment.GetEnvironmentVariable("windir");
			string xcaclsbin = windir + "\\System32\\xcacls.exe";
			string setaclbin = windir + "\\System32\\setacl.exe";
			string strConsoleOutput = null;
			string strErrorOutput;
			int returnCode;
			bool filestatus = true;

			//Grant the give admin group and the org admin Full control on the User FST
			try 
			{
				m_eblib.ExecuteCommand(xcaclsbin,"\""+StripQuotes(root)+"\" /T /P administrators:F system:F "+StripQuotes(AdminGroup)+":F "+StripQuotes(orgadmin)+":F /Y",out returnCode,out strConsoleOutput,out strErrorOutput);
			}
			catch (Exception)
			{
				filestatus=false;
			}

			//If its a hosting subscriptiion, set the given iisuser and ftpuser as Readonly
			
			//WEB - Grant the IISUSER to RX and CI on FM.WEB and OI on FM contents. Read Execute permissions
			if (w3cindex >=1)
			{
				try
				{
					string iisuser = GetWEBVisitor(w3cindex);
					
					// We have to assume that the permissions will be set on the root
					// of the Virtual site and all the permissions will be inherited by
					// the FM.web web service. 
					string webfolder = GetWebFolder(w3cindex); 

					m_eblib.ExecuteCommand(setaclbin, "\"" +StripQuotes(webfolder)+ "\" " + StripQuotes(iisuser) + " -grant RX CO -r",out returnCode,out strConsoleOutput,out strErrorOutput);
				}
				catch (Exception)
				{
					filestatus=false;
				}
			}

			//FTP - Grant the FTPUSER to RX and CI on FTP base dir and CI on ANONYMOUS dir for SubDomain FST. And URD on FM.WEB
			if (ftpindex >=1)
			{
				try
				{
					string ftpuser = GetFTPVisitor(ftpindex);
					string basedir = GetFTPFolder(ftpindex);
					string anonymousdir = basedir + "\\anonymous";
					//FTP folder
					m_eblib.ExecuteCommand(setaclbin,"\""+StripQuotes(basedir)+"\" " + StripQuotes(ftpuser) + " -grant RX CN",out returnCode,out strConsoleOutput,out strErrorOutput);
					
					//FTP\ANONYMOUS folder
					m_eblib.ExecuteCommand(setaclbin, "\"" +StripQuotes(anonymousdir)+ "\" " + StripQuotes(ftpuser) + " -grant RX CO -r",out returnCode,out strConsoleOutput,out strErrorOutput);
				}
				catch (Exception)
				{
					filestatus=false;
				}
			}

			return filestatus;
		}

		//Keeps a value from breaking out of its place in a command line
		private static string StripQuotes(string value)
		{
			return value == null ? value : value.Replace("\"", "");
		}

		//non-public utilities
		private bool EnsureASPXMapping (int index)
		{
			bool ret = false;
			if (index < 1 )
				return false;

			bool found = false;
			DirectoryEntry dirObject =null;
			try{
				string vdname = "IIS://localhost/w3svc/"+ index+"/ROOT/FMWeb";
				dirObject = new DirectoryEntry(vdname);
				//Look up for Script Maps property and see whether aspx script mapping exists
				PropertyValueCollection values = dirObject.Properties["ScriptMaps"];
				char[] commasep = {','};
				string[] mapvalues;
				foreach ( string val in values )
				{
					mapvalues =val.Split(commasep,2);
					if (mapvalues[0].ToLower() == ".aspx")
					{
						found = true;
						break;
					}
				}
				//if not found, add mapping
				if (!found)
				{
					string mapping = GetASPXMapping();
					dirObject.Properties["ScriptMaps"].Add(mapping);
					dirObject.CommitChanges();
				}
				dirObject.Close();
				ret = true;
			}
			catch (Exception)
			{	
				if (dirObject != null)
					dirObject.Close();
				ret=false;
			}

			return ret;
		}

		private string GetASPXMapping()
		{
			string windir= System.Environment.ExpandEnvironmentVariables("%windir%");
			string framework = windir + "\\Microsoft.NET\\Framework\\v1.1.4322";
			string sParams = ".aspx" + "," + framework +"\\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG";
			return sParams;
		}
		
		private string GetFTPVisitor(int index)
		{
			string user=null;
			string vdname = "IIS://localhost/msftpsvc/"+ index;
			
			DirectoryEntry dirObject = new DirectoryEntry(vdname);
			
			PropertyValueCollection propVal = dirObject.Properties["AnonymousUserName"];

			user = propVal[0].ToString();
			return user;
		}

		private string GetWEBVisitor(int index)
		{
			string user=null;
			//Format IIS://<server>/<service>/<instance>/ROOT as the Home dir path.
			string vdname = "IIS://localhost/w3svc/"+ index+"/ROOT";

			DirectoryEntry dirObject = new DirectoryEntry(vdname);

			
			PropertyValueCollection propVal = dirObject.Properties["AnonymousUserName"];

			user = propVal[0].ToString();
			return user;
		}

		//Private utilities

		private string GetWebFolder(int W3SVCIndex)
		{
			string path = null;
			if (W3SVCIndex < 1)
			{
				throw new Exception(string.Format(_("MSGID_WVH_12687E02"),W3SVCIndex.ToString()));
			}
			try
			{
				//Format IIS://<server>/<service>/<instance>/ROOT as the Home dir path.
				string objPath = "IIS://localhost/w3svc/" + W3SVCIndex.ToString() + "/ROOT";
				DirectoryEntry site = new DirectoryEntry(objPath);
				
				PropertyValueCollection values = site.Properties["Path"];
				
				path =values[0].ToString();
				site.Close();
				
			}
			catch (Exception)
			{
				throw new Exception(string.Format(_("MSGID_WVH_BC6B0F0"), W3SVCIndex.ToString()));
			}
			return path;
		}
		
		private string GetWebLogFolder(int W3SVCIndex)
		{
			string path = null;
			if (W3SVCIndex < 1)
			{
				throw new Exception(string.Format(_("MSGID_WVH_12687E02"),W3SVCIndex.ToString()));
			}
			try
			{
				//Format IIS://<server>/<service>/<instance>/ROOT as the Home dir path.
				string objPath = "IIS://localhost/w3svc/" + W3SVCIndex.ToString() + "/ROOT";
				DirectoryEntry site = new DirectoryEntry(objPath);
				
				PropertyValueCollection values = site.Properties["LogFileDirectory"];
				
				path =values[0].ToString() + "\\W3SVC"+W3SVCIndex.ToString();
				site.Close();
				
			}
			catch (Exception)
			{
				throw new Exception(string.Format(_("MSGID_WVH_BC6B0F0"), W3SVCIndex.ToString()));
			}
			return path;
		}

		private string GetFTPFolder(int FTPIndex)
		{
			string path = null;
			if (FTPIndex < 1)
			{
				throw new Exception(string.Format(_("MSGID_WVH_20402CB4"),FTPIndex.ToString()));
			}

			try
			{
				//Format IIS://<server>/<service>/<instance>/ROOT as the Home dir path.
				string objPath = "IIS://localhost/msftpsvc/"+ FTPIndex.ToString() + "/ROOT";
				DirectoryEntry site = new DirectoryEntry(objPath);

				PropertyValueCollection values = site.Properties["Path"];

				path =values[0].ToString();
				site.Close();
			
			}
			catch (Exception)
			{
				throw new Exception(string.Format(_("MSGID_WVH_F462867"), FTPIndex.ToString()));
			}
			return path;
		}

		private string GetFTPLogFolder(int FTPIndex)
		{
			string path = null;
			if (FTPIndex < 1)
			{
				throw new Exception(string.Format(_("MSGID_WVH_20402CB4"),FTPIndex.ToString()));
			}

			try
			{
				//Format IIS://<server>/<service>/<instance>/ROOT as the Home dir path.
				string objPath = "IIS://localhost/msftpsvc/"+ FTPIndex.ToString() + "/ROOT";
				DirectoryEntry site = new DirectoryEntry(objPath);

				PropertyValueCollection values = site.Properties["LogFileDirectory"];

				path =values[0].ToString()+ "\\MSFTPSVC"+FTPIndex.ToString();
				site.Close();
			
			}
			catch (Exception)
			{
				throw new Exception(string.Format(_("MSGID_WVH_F462867"), FTPIndex.ToString()));
			}
			return path;
		}
		//get the web url - used in create url
		private string GetWebUrl(int W3SVCIndex)
		{
			string url = "";
			string protocol = GetProtocol(W3SVCIndex);
			try
			{
				string vdname = "IIS://localhost/w3svc/"+ W3SVCIndex.ToString();
				DirectoryEntry dirObject = new DirectoryEntry(vdname);
				//one of the bindings is IP address used by the site itself
				PropertyValueCollection values = dirObject.Properties["ServerBindings"];
				foreach (string val in values)
				{
					string[] portip = val.Split(new char[]{':'},3);
					if (portip[2] != "")
					{
						if (protocol.ToString() == "https")
						{
							url = protocol+"://"+portip[2].Trim();
							break;
						}
						else
						{
							url = protocol+"://"+portip[2].Trim()+":"+portip[1];
							break;
						}
					}
				}
				dirObject.Close();
			}
			catch (Exception)
			{
				url = "";
			}
			return url;
		}

		//Get IP Address
		public  string GetIPAddress()
		{
			//need to build the registry keys first
			//get IP Addr from HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\NetworkCards\n\ServiceName then go to 
			//HKLM\SYSTEM\CurrentControlSet\Services\ServiceName\Parameters\Tcpip get IPAddress value
			string networkcardspath = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\NetworkCards";
			string servicespath = "SYSTEM\\CurrentControlSet\\Services\\";
			RegistryKey hklm = Registry.LocalMachine;
			RegistryKey netcardkey = hklm.OpenSubKey(networkcardspath);
			if (netcardkey == null)
				return null;
			string[] networkcardNumber = netcardkey.GetSubKeyNames();
			netcardkey.Close();
			foreach (string n in networkcardNumber){
				//1) get the service name
				string netcardpath = networkcardspath + "\\" + n;
				RegistryKey n_key = hklm.OpenSubKey(netcardpath);
				if (n_key == null) 
					break;
				string servicename = (String)n_key.GetValue("ServiceName");

				//2) Goto services path
				string servicepath = servicespath + servicename + "\\Parameters\\Tcpip";
				RegistryKey ip_key = hklm.OpenSubKey(servicepath);
				if ( ip_key != null) 
				{
					string[] ipaddress = (string[])ip_key.GetValue("IPAddress");
					ip_key.Close();
					hklm.Close();
					return ipaddress[0];
				}
					
			}
			//if server doesnt have the registry keys we need we return null - means we use the hostname
			return null;
		}

		public int IsWithinFileSystem(string path, string sid)
		{
			//-1 - outside the root - 0 inside the root - 1 equals the root
			string str = Path.GetFullPath(path);
			int status=-1;
			//Get the Session
			try
			{
				
				FMSessionStruct st = this.getSession(sid);
				string root = Path.GetFullPath(st.FileSystemRoot);
                if (str.ToUpper() == root.ToUpper())
				{
					status=1;
				}
				else if (str.StartsWith(root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar))
				{
					status=0;
				}
				else 
				{
					status=-1;
				}
			}
			catch (Exception)
			{
				status=-1;
			}
			return status;
		}

		private string GetProtocol(int W3SVCIndex)
		{
			string protocol = "http";
			int accessSslFlags = 0;

			if(W3SVCIndex < 1)
			{
				protocol="http";
			}
			else
			{
				DirectoryEntry site = new DirectoryEntry("IIS://localhost/W3SVC/"+W3SVCIndex+"/ROOT");
				
				accessSslFlags = (int)(site.Properties["AccessSSLFlags"][0]);

				if(accessSslFlags == 8)
				{
					protocol = "https";
				}
				else
				{
					protocol = "http";
				}
			}
			
			return protocol;
		}

		private void EnableFM(int ind)
		{
			this.EnableDisableFM(ind, true);
		}
		private void DisableFM(int ind)
		{
			this.EnableDisableFM(ind, false);
		}

		private void EnableDisableFM(int W3SVCIndex, bool read)
		{
			if(W3SVCIndex < 1)
			{
				return;
			}

			try
			{
				string vdname = "IIS://localhost/w3svc/"+ W3SVCIndex.ToString() + "/ROOT/FMWeb";
				DirectoryEntry dirObject = new DirectoryEntry(vdname);
				dirObject.Invoke("Put", new Object[]{"accessread", read});
				dirObject.CommitChanges();
			}
			catch (Exception)
			{
				throw new Exception(string.Format(_("MSGID_WVH_BC6B0F0"), W3SVCIndex));
			}
		}

		//Executes a command and passes back the output string
		private static int Execute(string command, string args, out string output)
		{
			int exitCode = 0;
			try
			{
				Process p = new Process();
				p.StartInfo.FileName = command;
				p.StartInfo.UseShellExecute = false;
				p.StartInfo.RedirectStandardOutput = true;
				p.StartInfo.Arguments = args;
				p.Start();
				p.WaitForExit();
				output = p.StandardOutput.ReadToEnd().Trim();
				exitCode = p.ExitCode;
				p.Close();
			}
			catch (Exception e)
			{
				exitCode = -99;       //an extreme negative number to simulate exception
				output =  "Error executing "+command+" : "+e.Message.ToString();
			}
			return exitCode;
		}

		private void CreateFMVirtualDirectory(int index)
		{
		    string vdname = "IIS://localhost/w3svc/"+ index.ToString() + "/ROOT";
		    DirectoryEntry dirObject = new DirectoryEntry(vdname);
		    try
		    {
			    DirectoryEntry fmDir = dirObject.Children.Find(FilemnagerVirtualDirectory.VDName, "IIsWebVirtualDir");
			    if (fmDir != null) //check if the vdir already exists and delete the vdir.
			    {
				    DeleteFMVirtualDirectory(index);
			    }
		    }
		    catch (Exception)
		    {
			    //No VirtualDirectory exists - do nothing...its ok
		    }

		    DirectoryEntry fmVdir = dirObject.Children.Add(FilemnagerVirtualDirectory.VDName, "IIsWebVirtualDir");	
		    fmVdir.Invoke("Put",new Object[]{"Path",FilemnagerVirtualDirectory.InstallPath});
		    fmVdir.Invoke("Put", new Object[] {"AppFriendlyName", "Minonex File Manager"});
		    fmVdir.Invoke("AppCreate2", new Object[] {2});
		    fmVdir.Invoke("Put", new Object[] {"KeyType","IIsWebVirtualDir"});
		    fmVdir.CommitChanges();
		    dirObject.CommitChanges();
		}

		private void DeleteFMVirtualDirectory(int index)
		{
			string vdname = "IIS://localhost/w3svc/"+ index.ToString() + "/ROOT";
			DirectoryEntry dirObject = new DirectoryEntry(vdname);
			try
			{
				DirectoryEntry fmDir = dirObject.Children.Find(FilemnagerVirtualDirectory.VDName, "IIsWebVirtualDir");

				if ( fmDir != null )
				{
					dirObject.Children.Remove(fmDir);
				}
			}
			catch (Exception)
			{
				//No VirtualDirectory exists - do nothing...its ok
			}
		}
		
		//Gets the total size of a given file system tree which are spawned by the root specified.
		//FSTRoot is not included in the size.. only it's children are included.
		private long GetDirectorySizeRecursively(string fullpath, int level)
		{
			if (level > 10000)//prevents stack overflow 'coz i use recurssion.
				return 0;
			if (fullpath == null || fullpath == "" || !Directory.Exists(fullpath))
				return 0;

			try
			{
				DirectoryInfo dirInfo = new DirectoryInfo(fullpath);
				FileSystemInfo[] fsInfos = dirInfo.GetFileSystemInfos();
				
				long totalsize=0;
				foreach (FileSystemInfo fsInfo in fsInfos)
				{
					if((FileAttributes.Directory & fsInfo.Attributes) <= 0) //For file
					{
                        totalsize+=((FileInfo)fsInfo).Length;
					}
					else //for Folder
					{
						if(fsInfo.Name == "System Volume Information"){
						  //skip
						}else{
						totalsize+=GetDirectorySizeRecursively(fsInfo.FullName, ++level);
						}
					}
				}

				return totalsize;
			}
			catch (Exception)
			{
				return 0;

			}
		}

		//Gets the size of a file
		private long GetFileSize(string path)
		{
			long fileSize =0;
			try
			{
				System.IO.FileInfo info = new FileInfo(path);
				fileSize = info.Length;
			}
			catch (Exception)
			{
				fileSize = 0;
			}
			return fileSize;
		}

		//Get the Disk Quota of the user
		private long GetDiskQuota(string sid)
		{
			char driveLetter = this.GetDriveLetter(sid);
			string fstDriveLetter = new String(driveLetter, 1);
			fstDriveLetter = fstDriveLetter + ":\\";

			string orgadmin = this.GetOrgAdmin(sid);

			try
			{
				DiskQuotaTypeLibrary.DiskQuotaControl quotaControl = new DiskQuotaControlClass();
				
				// Initialize the control with the right drive letter, passing in a true
				// value so it opens in read/write mode so quota settings can be made.
				quotaControl.Initialize(fstDriveLetter, true);

				// Check the current state of disk quotas on the drive (Enabled/Disabled)    
				// Turn on the quotas for the drive if they are disabled.	
				if (quotaControl.QuotaState == DiskQuotaTypeLibrary.QuotaStateConstants.dqStateDisable)
				{
					quotaControl.QuotaState = DiskQuotaTypeLibrary.QuotaStateConstants.dqStateTrack;
				}

				DiskQuotaTypeLibrary.DIDiskQuotaUser quotaUser = quotaControl.FindUser(quotaControl.TranslateLogonNameToSID(orgadmin));

				return (long)quotaUser.QuotaLimit;
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		//Get the size of the FST
		private long GetFSTSize(string sid)
		{
			FMSessionStruct st = this.getSession(sid);
			string fstRoot = Path.GetFullPath(st.FileSystemRoot);
			return this.GetDirectorySizeRecursively(fstRoot, 0);
		}

		//Get the drive letter where the FST resides
		private char GetDriveLetter(string sid)
		{
			FMSessionStruct st = this.getSession(sid);
			char driveLetter = st.FileSystemRoot[0];

			if(st.FileSystemRoot[1] == ':' && st.FileSystemRoot[2]== '\\')
			{
			    return driveLetter;
			}
			else
			{
				throw new Exception(_("MSGID_WVH_2EB62E8"));
			}
		}

		//Get the Org Admin
		private string GetOrgAdmin(string sid)
		{
			FMSessionStruct st = this.getSession(sid);
			FileInfo fi= new FileInfo(st.FileSystemRoot);
			string orgadminfile = fi.Directory.Parent.FullName + "\\Config\\orgadminname";
			FileStream fstream = new FileStream(orgadminfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			TextReader tReader = new StreamReader(fstream);
			string orgadmin = tReader.ReadLine().Trim();
			return orgadmin;
		}
   }
}
