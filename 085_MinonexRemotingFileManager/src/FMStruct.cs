/*
 * Serializable value types, plus one exception, that carry file-manager state across the remoting
 * interface. FMACEStruct holds read, write, execute and full-control flags for a trustee, decoded
 * from booleans or a short letter code. DomainStruct reads an IIS web site's name, content folder
 * and log folder from the local IIS metabase. FMSessionStruct builds a DomainStruct for each site
 * index it is given, treats the first as the parent domain, and then fills its FTP folders through
 * GetFtpInfo. FMDirectoryInfo lists subfolders and files, and QuotaExceededException keeps its
 * quota and used values through serialization.
 */
using System;
using System.IO;
using System.DirectoryServices;
using System.Security.Principal;
using System.Security.Permissions;

namespace Minonex.Remoting.FileManager
{	
	#region ACE
	/// <summary>
	/// ACE
	/// </summary>
	[Serializable]
	public struct FMACEStruct {
		/// <summary>
		/// The flags and names are readonly, so a value is fixed at construction and a changed ACE
		/// needs a new struct.
		/// </summary>
		private readonly bool _read;

		public bool Read {
			get {return _read;}
		}

		private readonly bool _write;

		public bool Write {
			get {return _write;}
		}

		private readonly bool _execute;

		public bool Execute {
			get {return _execute;}
		}

		private readonly bool _fullcontrol;

		public bool FullControl {
			get {return _fullcontrol;}
		}

		private readonly string _trustee_user_name;

		public string TrusteeUserName {
			get {return _trustee_user_name;}
		}

		private readonly string _trustee_display_name;

		public string TrusteeDisplayName {
			get { return _trustee_display_name;}
		}

		/// <summary>
		/// All four flags take the same value, and the single trustee string serves as both user
		/// name and display name.
		/// </summary>
		public FMACEStruct(string trustee, bool b){
			_read=b;
			_write=b;
			_execute=b;
			_fullcontrol=b;
			_trustee_user_name=trustee;
			_trustee_display_name = trustee;
		}

		/// <summary>
		/// The code is matched case-insensitively through ToUpper, so ACL must not be null. For
		/// example "rx" becomes "RX", which sets read and execute and clears write and full
		/// control. "NULL", the empty string and any unknown code all clear every flag.
		/// </summary>
		public FMACEStruct(string trusteeUserName, string trusteeDisplayName, string ACL){
			bool read, write, execute, fullcontrol;
			switch(ACL.ToUpper()){
				case "NULL":
					read=write=execute=fullcontrol=false;
					break;
				case "F":
					read=write=execute=fullcontrol=true;
					break;
				case "R":
					read=true;
					write=execute=fullcontrol=false;
					break;
				case "RW":
					read=write=true;
					execute=fullcontrol=false;
					break;
				case "RWX":
					read=write=execute=true;
					fullcontrol=false;
					break;
				case "RX":
					read=execute=true;
					write=fullcontrol=false;
					break;
				case "W":
					write=true;
					read=execute=fullcontrol=false;
					break;
				case "WX":
					write=execute=true;
					read=fullcontrol=false;
					break;
				case "X":
					execute=true;
					read=write=fullcontrol=false;
					break;
				case "":
					read=write=execute=fullcontrol=false;
					break;
				default:
					read=write=execute=fullcontrol=false;
					break;
			}
			// The locals are copied only after the switch. Every branch assigns all four of them,
			// which keeps them definitely assigned, as the readonly struct fields require.
			_read=read;
			_write=write;
			_execute=execute;
			_fullcontrol=fullcontrol;
			_trustee_user_name=trusteeUserName;
			_trustee_display_name=trusteeDisplayName;
		}
		public FMACEStruct(string trusteeUserName, string trusteeDisplayName, bool b){
			_read=b;
			_write=b;
			_execute=b;
			_fullcontrol=b;
			_trustee_user_name=trusteeUserName;
			_trustee_display_name=trusteeDisplayName;
		}

		/// <summary>
		/// Each flag is set on its own, and the trustee string is used for both names.
		/// </summary>
		public FMACEStruct(string trustee, bool r, bool w, bool e, bool f){
			_read=r;
			_write=w;
			_execute=e;
			_fullcontrol=f;
			_trustee_user_name=trustee;
			_trustee_display_name = trustee;
		}
		public FMACEStruct(string trusteeUserName, string trusteeDisplayName, bool r, bool w, bool e, bool f){
			_read=r;
			_write=w;
			_execute=e;
			_fullcontrol=f;
			_trustee_user_name=trusteeUserName;
			_trustee_display_name=trusteeDisplayName;
		}
	}
	#endregion

	#region Domain
	/// <summary>
	/// DomainStruct
	/// </summary>
	[Serializable]
	public struct DomainStruct{

		#region Public		

		/// <summary>
		/// Builds a domain with no IIS site: the index is -1, the name is empty, and both the web
		/// folder and the log folder are the given root.
		/// </summary>
		public DomainStruct(string root){
			this._DomainName="";
			this._IISIndex = -1;
			this._webFolder=this._webLogFolder=root;
		}
		public DomainStruct(int index){
			this._IISIndex = index;
			if(index <= 0 ){
				this._DomainName="";
				this._webFolder=this._webLogFolder=null;
			}else{
				string DomainMetabase = "IIS://localhost/w3svc/" + index;
				DirectoryEntry DomainEntry = null;
				try{
					DomainEntry = new DirectoryEntry(DomainMetabase);		
					// If ServerComment cannot be read, the exception goes on to the caller, so no
					// DomainStruct is built.
					this._DomainName = DomainEntry.Properties["ServerComment"].Value.ToString();
				}catch(Exception e){
					this._DomainName = null;
					throw;
				}
				try{
					// The web folder is the Path of the site's ROOT virtual directory, and a
					// failure here is also rethrown.
					DomainEntry = new DirectoryEntry(DomainMetabase + "/ROOT");		
					PropertyValueCollection ValueCollection=DomainEntry.Properties["Path"];		
					this._webFolder = ValueCollection[0].ToString();
				}catch(Exception e){
					this._webFolder = null;
					throw;				
				}
				try{
					DomainEntry=new DirectoryEntry(DomainMetabase);		
					PropertyValueCollection ValueCollection= DomainEntry.Properties["LogFileDirectory"];							
					// The log folder is LogFileDirectory with \W3SVC{index} appended. For example,
					// "C:\Logs" with index 3 gives "C:\Logs\W3SVC3". A failure here is caught and
					// leaves the log folder null.
					this._webLogFolder= ValueCollection[0].ToString()+@"\W3SVC"+index;
				}catch(Exception e){
					this._webLogFolder = null;
				}
			}
		}

		private readonly int _IISIndex;

		public int IISIndex {
			get {return _IISIndex;}
		}
		
		private readonly string _webFolder;

		public string WebFolder {
			get {return _webFolder;}
		}

		private readonly string _webLogFolder;

		public string WebLogFolder {
			get {return _webLogFolder;}
		}

		public string _DomainName;

		public string DomainName {
			get {return _DomainName;}
		}
		
		#endregion
	}
	#endregion

	#region SessionStructure
	/// <summary>
	/// SessionStructure.
	/// </summary>
	[Serializable]
	public struct FMSessionStruct{
		
		#region Public Fields
		
		/// <summary>
		/// fr is given a trailing backslash, so "D:\site" becomes "D:\site\", and the current
		/// directory starts there. Both FTP folders first take fr and may be replaced by
		/// GetFtpInfo.
		/// </summary>
		public FMSessionStruct(string adp, string fr, DateTime t, DomainStruct[] _domains, int msftp){
			this._CssFile="";
			this.historytrail="";
			isValid=true;
			helpUrlHost = null;
			this._folderOperation = FolderOperations.UPLOAD;
			this._fmAction = FileManagerAction.FILEOP;
			this.adpath=adp;
			this.fstRoot= ((fr.EndsWith(@"\"))?(fr):(fr+@"\"));
			this._fmCurrFile=null;
			this._fmCurrDir=this.fstRoot;
			this.mTime=t;
			this.ftpLogFolder=fr;
			this.ftpFolder=fr;
			this.ftpIndex = msftp;
			this.domains=_domains;

			// We need to clear the org admin field 
			this.orgadmin="";

			// GetFtpInfo is called last because a struct constructor must assign every field
			// before it calls an instance method.
			this.GetFtpInfo(msftp);
		}

		// Added with org admin integration...
		public FMSessionStruct(string adp, string fr,DateTime t, int[] indices, int msftp){
			this._CssFile="";
			this.historytrail="";
			isValid=true;
			helpUrlHost=null;
			this._folderOperation=FolderOperations.UPLOAD;
			this._fmAction=FileManagerAction.FILEOP;
			this.adpath=adp;
			this.fstRoot= ((fr.EndsWith(@"\"))?(fr):(fr+@"\"));
			this._fmCurrFile=null;
			this._fmCurrDir=this.fstRoot;
			this.mTime=t;
			this.ftpLogFolder=fr;
			this.ftpFolder=fr;
			this.ftpIndex = msftp;
			this.domains=null;

			// We need to clear the org admin field 
			this.orgadmin="";

			// A null or empty indices array leaves domains null. WebFolder and WebLogFolder then
			// return null, and IISIndex returns -1.
			if(indices==null)
				this.domains = null;
			else if(indices.Length==0)
				this.domains = null;
			else{
				this.domains=new DomainStruct[indices.Length];
				for(int cnt=0;cnt<indices.Length;cnt++){
					// An index of zero or less gives a domain rooted at the normalized fstRoot. A
					// positive index reads the metabase, and any exception from that read leaves
					// this constructor.
					if(indices[cnt] <= 0)
						this.domains[cnt] = new DomainStruct(this.fstRoot);
					else	
						this.domains[cnt]=new DomainStruct(indices[cnt]);
				}
			}
			this.GetFtpInfo(msftp);
		}
		
		public FolderOperations FolderOperation {
			get{return _folderOperation;}
			set{_folderOperation = value;}
		}

		public string HelpUrlHost {
			get{return this.helpUrlHost;}
			set{helpUrlHost = value;}
		}

		public string HistoryTrail {
			get{return this.historytrail;}
			set{historytrail = value;}}

		public string CSSFile {
			get{return _CssFile;}
			set{_CssFile = value;}}
		
		public string OrgAdmin {
			get{return this.orgadmin;}
			set{orgadmin = value;}}
		
		public string FMCurrDir {
			get{return _fmCurrDir;}
			set{_fmCurrDir = value;}
		}

		public string FMCurrFile {
			get{return _fmCurrFile;}
			set{_fmCurrFile = value;}
		}

		public FileManagerAction FMAction {
			get{return _fmAction;}
			set{_fmAction = value;}
		}

		public DateTime ModificationTime {
			get{return mTime;}
			set{mTime = value;}}

		public DomainStruct[] AllDomains {
			get{return domains;}
			set{domains = value;}}
		
		/// <summary>
		/// Indexes domains[0] directly, so it needs a non-null, non-empty array. The WebFolder,
		/// WebLogFolder and IISIndex getters check for null first.
		/// </summary>
		public DomainStruct ParentDomain {
			get{return domains[0];}}

		public bool IsValid {
			get{return isValid;}
			set{isValid=value;}}
		
		public string FileSystemRoot {
			get{return this.fstRoot;}
			set{fstRoot = value;}}
		
		public string WebFolder {
			// Returns null when there are no domains, and otherwise the first domain's web folder.
			get{return (domains==null) ? null : domains[0].WebFolder;}}
		
		public string WebLogFolder {
			get{return (domains==null) ? null : domains[0].WebLogFolder;}}
		
		public string FTPFolder {
			get{return this.ftpFolder;}}
		
		public string FTPLogFolder {
			get{return ftpLogFolder;}
		}

		public string ADPath {
			get{return this.adpath;}
			set{adpath=value;}}

		public int FTPIndex {
			get{return ftpIndex;}}

		public int IISIndex {
			get{return (domains == null)?-1:domains[0].IISIndex;}}

		#endregion

		#region Private variables

		private DomainStruct[] domains;
		private bool isValid;
		private string _CssFile;
		private string helpUrlHost;
		private string historytrail;
		private FolderOperations _folderOperation;
		private FileManagerAction _fmAction;
		private string _fmCurrDir;
		private string _fmCurrFile;
		private string adpath;
		private string fstRoot;
		private DateTime mTime;

		// Added for new architecture
		private int ftpIndex;
		private string ftpFolder;
		private string ftpLogFolder;

		// Added for org admin integration
		private string orgadmin;

		#endregion

		#region Private functions

		/// <summary>
		/// With msftp of zero or less, both FTP folders become fstRoot. Otherwise the log folder is
		/// LogFileDirectory with \MSFTPSVC{n} appended, so n = 2 ends in "\MSFTPSVC2", and the FTP
		/// folder is the Path of the ROOT entry. Each lookup falls back to fstRoot on its own
		/// failure, so no exception leaves this method.
		/// </summary>
		private void GetFtpInfo(int msftp){
			if(msftp <= 0){
				ftpLogFolder = ftpFolder = fstRoot;
				return;
			}
			string metabase = "IIS://localhost/msftpsvc/"+msftp;
			DirectoryEntry MSFTPEntry = null;
			try{
				MSFTPEntry = new DirectoryEntry(metabase);				
				PropertyValueCollection ValueCollection=MSFTPEntry.Properties["LogFileDirectory"];
				ftpLogFolder = ValueCollection[0].ToString()+@"\MSFTPSVC"+msftp;
			}catch(Exception e){
				ftpLogFolder = fstRoot;
			}						
			try{
				metabase = "IIS://localhost/msftpsvc/"+msftp+"/ROOT";
				MSFTPEntry=new DirectoryEntry(metabase);	
				PropertyValueCollection ValueCollection=MSFTPEntry.Properties["Path"];
				ftpFolder= ValueCollection[0].ToString();
			}catch(Exception e){
				ftpFolder = fstRoot;
			}
		}
		#endregion

	}
	#endregion

	#region DirectoryInfo
	/// <summary>
	/// DirectoryInfo
	/// </summary>
	[Serializable]
	public struct FMDirectoryInfo{
		private string _FullName;

		public string FullName {
			get {return _FullName;}
			set {_FullName=value;}
		}

		private string _Name;

		public string Name {
			get {return _Name;}
			set {_Name=value;}
		}

		/// <summary>
		/// Any exception from DirectoryInfo is turned into a CannotReadException that carries the
		/// requested path.
		/// </summary>
		public FMDirectoryInfo(string FullPath){
			try{
				DirectoryInfo di = new DirectoryInfo(FullPath);
				this._FullName=di.FullName;
				this._Name=di.Name;
			}catch(Exception e){
				throw new CannotReadException(FullPath);
			}
		}
		/// <summary>
		/// Lists only the immediate subfolders. Each array element is filled in place through its
		/// setters, and errors from the listing are not wrapped.
		/// </summary>
		public FMDirectoryInfo[] GetDirectories(){
			DirectoryInfo di = new DirectoryInfo(this._FullName);
			DirectoryInfo[] ds = di.GetDirectories();
			FMDirectoryInfo[] fm_ds=new FMDirectoryInfo[ds.Length];

			for(int i=0;i<ds.Length;i++){
				fm_ds[i].FullName=ds[i].FullName;
				fm_ds[i].Name=ds[i].Name;
			}
			return fm_ds;
		}
		/// <summary>
		/// Each file is wrapped by building an FMFileInfo from its full path.
		/// </summary>
		public FMFileInfo[] GetFiles(){
			DirectoryInfo di = new DirectoryInfo(this._FullName);
			FileInfo[] fi = di.GetFiles();
			FMFileInfo[] fm_fi = new FMFileInfo[fi.Length];
			for(int i=0;i<fi.Length;i++){
				fm_fi[i]=new FMFileInfo(fi[i].FullName);
			}
			return fm_fi;
		}
	}
	#endregion

	#region Exceptions
	/// <summary>
	/// Quota exceeded
	/// </summary>
	[Serializable]
	public class QuotaExceededException : Exception{
		public long quotavalue;
		public long usedvalue;

		/// <summary>
		/// Records the quota limit and the amount used, so the caller can report both.
		/// </summary>
		public QuotaExceededException(long qval,long uval){
			this.quotavalue=qval;
			this.usedvalue=uval;
		}
		/// <summary>
		/// Deserialization reads the same two keys that GetObjectData writes, so the key names in
		/// both methods must stay the same.
		/// </summary>
		public QuotaExceededException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base( info,context ){
			this.quotavalue = info.GetInt64( "quotavalue" );
			this.usedvalue = info.GetInt64( "usedvalue" );
		}
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context){
			base.GetObjectData( info, context );
			info.AddValue( "quotavalue", this.quotavalue );
			info.AddValue( "usedvalue", this.usedvalue );
		}
	}
	#endregion
}
