using System;
using System.IO;
using System.DirectoryServices;
// using Minonex.Tools; (nothing of that namespace is used here; it belongs to the RegLangPack program, 052)

namespace Minonex.Remoting.FileManager
{	public enum FileManagerAction{FOLDEROP=0,PERMISSION,FILEOP,HELP,SEARCH,EDIT}

	/// <summary>
	/// Both enums are stored in the remoted session struct, and FolderOperations.UPLOAD and
	/// FileManagerAction.FILEOP are the session defaults. Reordering or renumbering members changes
	/// their meaning for any client and server built separately.
	/// </summary>
	public enum FolderOperations{UPLOAD=0,NEWFILE,NEWFOLDER,DELETE,RENAME,EDIT,CLIPBOARD,None}

	/// <summary>
	///FileManager Remote interface which defines the exposed API. Read method documentation to know the possible exceptions.
	///You should use code such as the following to trap exceptions
	///Refer to .Net framework documentation in MSDN to find the list of exceptions thrown by.NET.
	///All methods may throw indeterminate exceptions due to a variety of system level errors not mentioned here.
	/// 
	///IMPORTANT NOTE: All operations of this API is limited to a domain root. The user may not operate with areas
	///outside of the document root except for / and /cgi-bin in WebFolders
	/// 
	/// try{
	///    String str=fmi.ReadTextFromFile("/home/user/readme.txt", session);  
	///    //do what the user asks for if successful
	/// }catch(PathTooLongException ptle){
	///    //Remote machine does not support long path
	///    //handle it here
	/// }catch(DirectoryNotFoundException dnfe){
	///    //The directory in the path is not found
	///    //handle it here
	/// }catch(ArgumentNullException ane){
	///    //File string(file path) is null
	///    //handle it here.
	/// }catch(FileNotFoundException fnfe){
	///    //File not found
	///    //handle it here
	/// }catch(ArgumentException ae){
	///    //Path string(file path) is empty
	///    //handle it here
	/// }catch(IOException ioe){
	///    //Any other IO error.
	///    //handle it here
	/// }
	/// </summary>
	public interface FileManagerRemoteInterface
	{	
		//########################################################################################
		//SESSION RELATED OPERATIONS
		//########################################################################################
		#region Session Operations

		/// <summary>
		/// Any object state changes done after Provision are only valid for the duration for which the
		/// process is alive.
		/// Provision creates an object in memory and sets the process identity to the credentials specified by ADServer
		/// at ADPath (such as /ns/MetaData/Domain/Settings). Provisioning will succeed even if the identity does not
		/// exist on the FileSystem because some Account APIs need to create the identity prior to other operations besides
		/// the object returned by provision can be used to call other APIs. 
		/// </summary>
		void Provision(int IISIndex);

		/// <summary>
		/// Destroys the object created by Provision
		/// </summary>
		void Destroy(int IISIndex);

		/// <summary>
		/// Sets the CurrDir of the File Manager
		/// </summary>
		void SetFMCurrDir(string sessionId,string dir);

		/// <summary>
		///Sets the current FMCurrFile
		/// </summary>
		void SetFMCurrFile(string sessionId,string file);

		/// <summary>
		///Sets the help URL
		/// </summary>
		void SetHelpUrl(string sessionId,string url);

		/// <summary>
		///Sets the history trail
		/// </summary>
		void SetHistoryTrail(string sessionId,string url);

		/// <summary>
		///Sets the CSS file
		/// </summary>
		void SetCssFile(string sessionId,string Filename);

		/// <summary>
		///Sets the FMAction
		/// </summary>
		void SetFMAction(string sessionId,FileManagerAction act);

		/// <summary>
		///Sets the FolderOperation
		/// </summary>
		void SetFolderOperation(string sessionId,FolderOperations fo);

		/// <summary>
		///Sets the org admin field in the session id
		/// </summary>
		void SetOrgAdmin(string sessionId,string orgadmin);

		/// <summary>
		///Deletes the session
		/// </summary>
		void DeleteSID(string CPSessionId);
	
		/// <summary>
		///Creates a string that contains a relative address that could be added as a suffix to a domain to access FileManager
		/// </summary>
		string CreateURL(string sessionId,string ADPath,string fstRoot,int W3SVCIndex, int FTPIndex);

		/// <summary>
		///Creates a SID for use by FM
		/// </summary>
		bool CreateSID(string sessionId,string ADPath,string fstRoot,int[] W3SVCIndex, int FTPIndex);

		/// <summary>
		///Creates a SID for use by FM
		/// </summary>
		bool CreateSID(string sessionId,string ADPath,string fstRoot,int W3SVCIndex, int FTPIndex);

		/// <summary>
		/// Gets the FileManager configuration struct
		/// </summary>
		FMSessionStruct getSession(string id);
		#endregion 
		
		//########################################################################################
		//FOLDER AND FILE READ OPERATIONS
		// All methods in this section may throw ArgumentNullException, PathTooLongException, NotSupportedException,
		// FileNotFoundException, DirectoryNotFoundException, UnauthorizedAccessException, ArgumentException,
		// IOException, InvalidOperationException and indeterminate exceptions due to a variety of system level 
		// errors not mentioned here.If the provider implementation fails to map a CLR exception that occurs in 
		// remoting it will not map this exception. In that case you will end up with a more generice FMAPIException.
		// You should trap this exception in your code to handle such situations.
		// If a file or folder specifed by "path" cannot be accessed because of any ACL set on the FS, 
		// the method may throw UnauthorizedAccessException indicating the error that needs to be dispayed to the user.
		//########################################################################################
		#region Folder And File ReadOperations

		#region Folder Read 
		/// <summary>
		///Does not throw exception if the folder or file is not accessible due to ACL on the FS . Return value for it is -1.
		/// </summary>
		long GetSize(string path,string session);

		// Returns MB
		int GetMaximumAllowedSize();

		/// <summary>
		///Does not throw exception when the folder or file is not accessible due to ACL on the FS . Return value for it is -1.
		/// </summary>
		int IsWithinFileSystem(string path,string session);

		/// <summary>
		/// The method may throw UnauthorizedAccessException if access is not provided by the ACL.
		/// </summary>
		DirectoryInfo GetDirectory(string fullName);

		/// <summary>
		///returns an array of DirectoryInfoes
		///If the user does not have access to any of the subfolders it is not returned 
		/// </summary>
		FMDirectoryInfo[] GetDirectories(string fullName);

		/// <summary>
		///returns an array of FMFileInfo
		///If the user does not have access to any of the files it is not returned 
		/// </summary>
		FMFileInfo[] GetFiles(string fullName);

		/// <summary>
		///This emthod does not enforce the ACL set on the FS, it only enforces that the parent is within
		///the domain Root
		/// </summary>
		string GetParent(string fullName);

		/// <summary>
		///The path MUST be within the root otherwise null will be returned
		///But in the ACLDataProvider overrideforthis provider, any path that is inaccessible despite being within the root
		///will cause the function to move upwards in the directory hierarchy within the root.
		/// </summary>
		string GetValidParent(string fullpath,string session);
		#endregion

		#region ReadFile Read
		/// <summary>
		/// The start offset is a long, so positions past the int range can be addressed, while
		/// count is an int that limits how much one call returns. Large files are read by repeated
		/// calls with an advancing offset.
		/// </summary>
		byte[] ReadBytesFromFile(string filePath, string sid, long startpoint, int count);

		/// <summary>
		///Method errs if the path in any part is inaccessible due to ACL on the FS.
		/// </summary>
		string ReadTextFromFile(string file,string session);// Could be null

		#endregion
		
		#endregion //Folder and file read operations

		//########################################################################################
		//FILE AND FOLDER WRITE OPERATIONS
		// All methods in this section may throw ArgumentNullException, PathTooLongException,
		// DirectoryNotFoundException, FileNotFoundException, IOException, NotSupportedException,
		// UnauthorizedAccessException and indeterminate exceptions due to a variety of system 
		// level errors not mentioned here. If the provider implementation fails to map a CLR 
		// exception that occurs in remoting it will not map this exception. In that case you 
		// will end up with a more generice FMAPIException. You should trap this exception in 
		// your code to handle such situations. All paths are limited to the domain so you
		// may not specify paths outside of your domain.
		//If a file or folder specifed by "path" cannot be accessed because of any ACL set on the FS, 
		//the method may throw UnauthorizedAccessException indicating the error that needs to be dispayed to the user.
		//########################################################################################

		#region File or Folder Write
		/// <summary>
		/// Throws quota exceeded exception if the file size is exceeded
		/// </summary>
		void WriteTextToFile(string file, string content, string session, string Opration);

		///<summary>
		///Throws quota exceeded exception if the file size is exceeded
		///</summary> 
		void WriteByteArrayToFile(string file, byte[] b,string session);

		/// <param name="recurse">If false and the directory is not empty it would throw an exception</param>
		void DeleteFileFolder(string filefolder,bool recurse,string session);

		/// <summary>
		/// Reports its outcome as an int rather than a bool, in addition to the exceptions listed
		/// for this section.
		/// </summary>
		int CreateFolder(string folder,string session);

		/// <summary>
		/// Returns an int outcome as well. Renaming onto an existing name can fail.
		/// </summary>
		int RenameFileFolder(string orig,string renameto,string session);//could fail if the new name, the renameto already exists

		#endregion // File or Folder write ops
		
		//####################################################################################
		//Account operations
		//####################################################################################
		#region Account Operations
		/// <summary>
		///Retrieves all users on the system including local users. This could return absolutely no value
		///if there isnt enough memory or the user is not a Microsoft .Net Framework trusted caller. 
		/// </summary>
		/// <returns>Array of users</returns>
		string[] getADUsers(string session);

		/// <summary>
		///Retrieves Org users at the ORGADMIN ADPath
		/// </summary>
		/// <returns>Array of users</returns>
		string[] getOrgUsers(string session);

		/// <summary>
		///Retrieves all groups on the system including local groups. This could return absolutely no value
		///if there isnt enough memory or the user is not a Microsoft .Net Framework trusted caller. 
		/// </summary>
		/// <returns>Array of groups</returns>
		string[] getADGroups(string session);

		/// <summary>
		///Retrieves the FTP anonymous user name as a string
		/// </summary>
		string getFTPAnonUser(string session);

		/// <summary>
		///Retrievs the WEB/HTTP anonymous user name as a string
		/// </summary>
		string getWebAnonUser(string session);

		#endregion

		#region ACL Operations

		/// <summary>
		/// User name and display name are passed separately, so the returned entry can carry a
		/// display name different from the account name. The same struct is the input to setACE.
		/// </summary>
		FMACEStruct getACE(string trusteeUserName, string trusteeDisplayName, bool local, string fullpath, string session);


		/// <summary>
		/// Adds an ACL item, removes the ACL item and updates the ACL item to the domain FS. Since the ACE struct does not have 
		/// a way of distinguishing folder inherit flag and object inherit flag in the ACE types applicable to a folder as opposed to
		/// a file, the implementation of SetACE must find the directory is a folder or file and make the appropriate change to the 
		///inheritance flags. For a file ACL the inherit-only flag and inherit-container-only flags must be ignored silently even if set.
		/// </summary>
		void setACE(FMACEStruct ace, bool local, string fullpath, string session);
		#endregion
	
		//####################################################################################
		//Reseller operations
		//####################################################################################
		#region Reseller operations


		/// <summary>
		///Sets the permissions defaults on new domain FS according to
		///a combination of Minonex and Microsoft requirements.
		///Refer to the Microsoft KB http://support.microsoft.com/default.aspx?scid=kb;en-us;325163&amp;sd=MSDN
		///This service will fail under the following circumstances
		///<ol>
		///	<li>The domain FS does not exist</li>
		///	<li>A local SYSTEM group named Administrators is not available on the Metabase. If you want to use a NT Domain,
		///		manually specify YOUR DOMAIN NAMEAdministrators as the Administrators group. In the default case
		///		of a single server Minonex system a group named "Administrators" is created that has Administrator (Such as wpsi$)
		///		as a member. This group name can be used to fullfill this requirement</li>
		///	<li>If team member permissions are requested to be set and if and <b>ALL</b> Minonex member accounts do not 
		///		exist. If any member is missing in the list the method will fail with an exception</li>
		///	<li>Method ignores hidden shares or shares created for internal purposes.</li>
		///	<li>Method will return false if there has been partial setup of permissions</li>
		///</ol>
		///This method will ignore Hidden shares
		/// </summary>
		bool SetMinonexDefaultsOnDomainFS(string ROOT,string admingroup,string orgadmin,int w3cindex,int ftpindex);

		#endregion //Reseller operations	

	}
}
