/*
 * Defines the data types of the w3svc service plugin: descriptors for the component's instance and
 * virtual forms, configuration interfaces whose attributes set defaults, who may change each
 * setting and which quota applies, and small serializable records for host headers, MIME types,
 * custom errors, parked domains, subdomains and virtual directories. Several records convert to
 * and from a delimited string or a Hashtable. Parsing constructors and ToString use matching
 * layouts, so a record can be read back from the text it writes, with one exception noted on
 * CustomErrorInfo.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.IO;
using Minonex.Lib.WVH;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.w3svc
{
	#region Instance and Virtual Service Component Description Classes
	public class W3svcServiceComponentInstanceData : ServiceComponentInstanceData
	{
		/// <summary>
		/// Fixed identity for the single service instance: named "w3svc", version "5.0", startable
		/// and configurable.
		/// </summary>
		public W3svcServiceComponentInstanceData()
		{
			Name = "w3svc";
			Version = "5.0";
			IsStartable = true;
			IsConfigurable = true;
		}
	}

	public class W3svcVirtualServiceComponentData : VirtualServiceComponentData
	{
		/// <summary>
		/// Same identity as the instance descriptor, but also marked remotely manageable.
		/// </summary>
		public W3svcVirtualServiceComponentData()
		{
			Name = "w3svc";
			Version = "5.0";
			IsStartable = true;
			IsConfigurable = true;
			IsRemotelyManagable = true;
		}
	}
	#endregion

	#region Site Level Objects
	#endregion

	#region Server/Site level meta properties
	#region W3SvcMetaProperties
	/// <summary>
	/// Flat serializable snapshot of server and site web settings. Its field initialisers are
	/// separate from the Default attributes on W3SvcConfig and do not always agree: SSL starts true
	/// here but defaults to false there, and MaxSubDomains starts at 1 here against a default of
	/// 10.
	/// </summary>
	[Serializable]
	public class W3svcMetaProperties
	{
		public bool	SSI = true;
		public bool	EnableDotNet;
		public bool	SSL = true;
		public bool	DefaultSSL;
		public bool	ThirdyPartySSLCertificateInstalled;
		public bool	SiteLogs = true;
		public bool	ChangeLogFormat;
		public bool HostHeaders = true;
		public int	MaxSubDomains = 1;
		public string LogType = "W3C Extended Log File Format";
		public bool	ReverseDNS;
		public int	MaxConnections = -1;
		public int	Timeout = 900;
		public int	Hits = 1;
		public bool	EnableBWQuota = true;
		public int	BandwidthQuota = 1024;
		public bool	IISPermRead = true;
		public bool	IISPermWrite;
		public bool	IISPermDirectoryBrowsing;
		public int	IISPermExec = 1;
		public int	IISApplProtection;

		public override string ToString()
		{
			// The text form comes from MinonexFormatter, so any field renamed here changes the
			// serialised output.
			return MinonexFormatter.Serialize(this);
		}
	}
	#endregion

	#region QuotaGroupAttribute
	/// <summary>
	/// Holds the group id that the QuotaGroup attributes on the config interfaces refer to.
	/// </summary>
	public class QuotaGroupID
	{
		public const string	WebHosting = "A053B184-325C-4f0b-9F45-0A3E095667CE";
	}
	#endregion

	#region GUID Constants
	/// <summary>
	/// Holds the ids used by the InstanceQuota and Quota attributes on the config interfaces.
	/// </summary>
	public class GUIDs
	{
		public const string	Instance		= "8514373B-846E-4469-9808-8A4E913B1181";	// unique Guid - One and only INSTANCE of Virtual Service Component
		/// <summary>
		/// Keys the Quota attribute on W3SvcConfig.MaxSubDomains.
		/// </summary>
		public const string NumSubDomains	= "E06C0486-DB98-466b-BF30-5F1BF5184CBB";
	}
	#endregion

	#region SSL Certificate
	/// <summary>
	/// Plain record of certificate details; the validity dates are kept as strings, not parsed.
	/// </summary>
	[Serializable]
	public class W3SVCSSLCertificate
	{
		public string	CountryCode;
		public string	State;
		public string	City;
		public string	Company;
		public string	Organization;
		public string	CommonName;
		public string	Email;
		public string	Issuer;
		public string	ValidFrom;
		public string	ValidTill;
		public byte[]	KeyId;
		public bool		RequiresSSL;
	}
	#endregion
	#endregion

	#region ServerLevel

	#region W3SvcConfig

	/// <summary>
	/// The attributes place these settings in the web hosting quota group and link them to the
	/// single instance id. Each property's attributes give its default and whether a parent or an
	/// OU may change it.
	/// </summary>
	[
		QuotaGroup(QuotaGroupID.WebHosting),
		InstanceQuota(GUIDs.Instance)
	]
	public interface W3SvcConfig : IPluginConfig
	{                                                                   
		[ ParentModifiable, Default("") ]						string	CPUrl				{ get; set; }
		[ ParentModifiable, Default(false), Export ]				bool	EnableDotNet		{ get; set; }
		[ ParentModifiable, Default(""), Export ]				string	ASPNetVersion		{ get; set; }
		[ ParentModifiable, Default(true) ]	bool	SSI					{ get; set; }
		[ ParentModifiable, Default(false) ]				bool	DefaultSSL			{ get; set; }
		[ ParentModifiable, Default(false) ]		bool	ThirdyPartySSLCertificateInstalled { get; set; }
		[ ParentModifiable, Default(false) ]			bool	SSL					{ get; set; }
		[ ParentModifiable, Default(true) ]			bool	SiteLogs			{ get; set; }
		[ ParentModifiable, Default(true) ]			bool	HostHeaders			{ get; set; }
		[ ParentModifiable, Default(false) ]			bool	UseAsPDH			{ get; set; }
		/// <summary>
		/// MinLimit names CurrentSubDomainCount as a string, so renaming that property means
		/// updating this attribute to keep the lower bound.
		/// </summary>
		[ Quota(GUIDs.NumSubDomains), ParentModifiable, MinLimit("CurrentSubDomainCount"), Default (10) ]
																	int		MaxSubDomains		{ get; set; }
		/// <summary>
		/// SystemGenerated properties are filled in by the system, not chosen by users.
		/// </summary>
		[ SystemGenerated]											int		CurrentSubDomainCount { get; set; }
		[ SystemGenerated]											bool	IpBased				{ get; set; } //IIS Calculated
		[ ParentModifiable, Default(true) ]							bool	ChangeLogFormat		{ get; set; }
		[ OUModifiable, Export, Default("W3C Extended Log File Format") ]
																	string	LogType				{ get; set; }
		[ ParentModifiable, Default(1000) ] 
																	int		MaxConnections		{ get; set; }
		[ OUModifiable,		Default(900) ]
																	int		Timeout				{ get; set; }
		[ ParentModifiable,	Default(1)						]		int		Hits				{ get; set; }
		[ OUModifiable,		Default(true) ]
																	bool	ReverseDNS			{ get; set; }
		[ ParentModifiable, Default(false)]							bool	EnableBWQuota		{ get; set; }
		[ ParentModifiable, Default(1024)]							int		BandwidthQuota		{ get; set; }
		[ OUModifiable,	Default(true) ]								bool	DocEnableDefault	{ get; set; }
		[ OUModifiable,	Export, Default("default.htm,default.html,default.asp,index.htm,index.html,index.asp") ]
																	string	DefaultDocument		{ get; set; }
		[ OUModifiable, Default(false)] bool DocEnableFooter			{ get; set; }
		[ OUModifiable, Default(".")] string DocFooterFile				{ get; set; }
		[ OUModifiable, Default("")]  string DocFooterString			{ get; set; }
		[ OUModifiable,		Default(true) ]
																	bool	IISPermRead			{ get; set; }
		[ OUModifiable,		Default(false) ]
																	bool	IISPermWrite		{ get; set; }
		[ OUModifiable,		Default(false) ]
																	bool	IISPermDirectoryBrowsing	{ get; set; }
		[ ParentModifiable,	Default(false) ]
																	int		IISPermExec			{ get; set; }
		[ ParentModifiable, Default(true) ]
																	int		IISApplProtection	{ get; set; }
	}
	#endregion

	#region W3SvcSC(I)Config
	[
		QuotaGroup(QuotaGroupID.WebHosting),
		InstanceQuota(GUIDs.Instance)
	]
	public interface W3SvcSCConfig : IPluginConfig
	{                                                                   
		[ ParentModifiable, Default("")]
		string	ParkedDomainList	{get;set;}
	}
	#endregion
	#region W3SvcSC(I)Config
	[
		QuotaGroup(QuotaGroupID.WebHosting),
		InstanceQuota(GUIDs.Instance)
	]
	public interface W3SvcSCIConfig : IPluginConfig
	{                                                                   
		/// <summary>
		/// The default sampling interval is 3.
		/// </summary>
		[ ParentModifiable, Default(3)]				int	ServerSamplingInterval	{get;set;	}
		[ ParentModifiable, Default("")]			string	componentList	{get;set;	}
	}
	#endregion		
	#endregion

	#region VirtualLevel

	/// <summary>
	/// Extends the server-level settings with per-site values. It redeclares LogType, EnableDotNet
	/// and ASPNetVersion, and the new declarations carry their own attributes: ASPNetVersion is
	/// OUModifiable here but ParentModifiable in W3SvcConfig.
	/// </summary>
	public interface W3SvcVSCConfig : W3SvcConfig, IPluginConfig
	{                                                                   
		[ ParentModifiable, Default("")]
		string	ParkedDomainList	{get;set;}
		[ SystemGenerated, Export ]int		Index				{	get; set;	}
		[ SystemGenerated, Export ]			string	URL					{	get; set;	}
		[ SystemGenerated			]			string	HomeDir				{	get; set;	}
		[ SystemGenerated, Export ]			string	IISLogDir			{	get; set;	}
		[ OUModifiable, Export, Default("W3C Extended Log File Format") ]	
											string	LogType				{	get; set;	}
		[ ParentModifiable, Default(""), Export]
											string	PreviewURL			{	get; set;	}
		[ SystemGenerated, Export ]			string	SubDomainList		{	get; set;	}
		[ SystemGenerated, Export ]			string	AnonymousUserName	{	get; set;	}
		[ SystemGenerated]					string	AnonymousUserPassword{	get; set;	}
		[ SystemGenerated]					string	AppPoolId			{	get; set;	}
		[ SystemGenerated]					string	SecureURL			{	get; set;	}
		[ OUModifiable, Default(false) ]		bool SharedSSL {	get; set;	}
		[ Default(""), SystemGenerated ]string SharedSSLURL {get;set;	}
		[ Default(""), SystemGenerated]	string  SharedSSLPath {get;set;		}
		[ OUModifiable, Default("") ]
											string SharedSSLHost{get;set;		}
		[ ParentModifiable, Default(false), Export ]
																		bool EnableDotNet { get; set;		}
		[ Export, Default(""), OUModifiable ]string ASPNetVersion {get;set;			}
	}

	/// <summary>
	/// Declares only three of the system-generated site properties: URL, AnonymousUserName and
	/// HomeDir.
	/// </summary>
	public interface W3SvcVSCUConfig : IPluginConfig
	{
		[ SystemGenerated, Export ]			string	URL					{	get; set;	}
		[ SystemGenerated, Export ]			string	AnonymousUserName	{	get; set;	}
		[ SystemGenerated			]			string	HomeDir				{	get; set;	}
	}
	#endregion

	#region Service Component Class

	#region Subdomain class
	[Serializable]
	public class SubDomainInfo
	{
		public string	MetaIndex;
		public string	Name;
		public string	HomeDir;

		/// <summary>
		/// Only Name and HomeDir are copied. MetaIndex does not appear in the table.
		/// </summary>
		public System.Collections.Hashtable ToHashtable()
		{
			System.Collections.Hashtable ht	 = new System.Collections.Hashtable();
			ht.Add("Name", Name);
			ht.Add("HomeDir", HomeDir);
			return ht;					
		}
	}
	#endregion

	#region HostHeader class
	[Serializable]
	public class HostHeaderInfo
	{
		public string	Name;
		public string	Port;
		public string	IP;

		public HostHeaderInfo()
		{
		}
		public HostHeaderInfo(string hhstr)
		{
			string[] tmp = hhstr.Split(new char[]{':'}, 3);
			IP		= tmp[0];
			Port	= tmp[1];
			Name	= tmp[2];
		}
		/// <summary>
		/// Writes the same IP:Port:Name layout that the string constructor reads.
		/// </summary>
		public override string ToString()
		{
			return String.Format("{0}:{1}:{2}", IP, Port, Name);
		}

		/// <summary>
		/// Expects the keys "IP", "Port" and "Name". A missing key gives a null from the Hashtable
		/// indexer, so the ToString call throws.
		/// </summary>
		public HostHeaderInfo(System.Collections.Hashtable ht)
		{
			IP		= ht["IP"].ToString();
			Port	= ht["Port"].ToString();
			Name	= ht["Name"].ToString();
		}
		/// <summary>
		/// Uses the same three keys that the Hashtable constructor reads, so a table written here
		/// can be read back.
		/// </summary>
		public System.Collections.Hashtable ToHashtable()
		{
			System.Collections.Hashtable ht	 = new System.Collections.Hashtable();
			ht.Add("Name", Name);
			ht.Add("Port", Port);
			ht.Add("IP", IP);
			return ht;
		}
	}
	#endregion

	#region MimeType class
	[Serializable]
	public class MimeTypeInfo
	{
		public string	Extension;
		public string	Mimetype;

		public MimeTypeInfo()
		{
		}
		/// <summary>
		/// Splits at the first comma only. For example ".txt,text/plain" gives Extension ".txt" and
		/// Mimetype "text/plain". Input with no comma throws IndexOutOfRangeException.
		/// </summary>
		public MimeTypeInfo(string mtstr)
		{
			String[] tmp = mtstr.Split(new char[]{','}, 2);
			Extension	= tmp[0];
			Mimetype	= tmp[1];
		}
		public override string ToString()
		{
			return String.Format("{0},{1}", Extension, Mimetype);
		}
		public System.Collections.Hashtable ToHashtable()
		{
			System.Collections.Hashtable ht	 = new System.Collections.Hashtable();
			ht.Add("Extension", Extension);
			ht.Add("Mimetype", Mimetype);
			return ht;
		}
	}
	#endregion

	#region Error Structures
	[Serializable]
	public class ErrorClass
	{
		public string			ErrorCode;
		public string			Message;
		public int				MessageType;
	}

	[Serializable]
	public enum ErrorMessageType
	{
		Default = 0,
		FILE = 1,
		URL  = 2
	}
	#endregion

	#region	 ParkedDomainInfo
	[Serializable]
	public class ParkedDomainInfo
	{
		public string	name;
		public string	target;
		public int targetIndex;

		/// <summary>
		/// Returns its argument unchanged.
		/// </summary>
		public static string _ (string str) { return str; }

		public ParkedDomainInfo()
		{}

		public ParkedDomainInfo (string name, string target)
		{
			this.name = name;
			this.target = target;
		}

		public ParkedDomainInfo (string name, string target, int index)
		{
			this.name = name;
			this.target = target;
			this.targetIndex = index;
		} 

		/// <summary>
		/// Writes name and target separated by ':'; targetIndex is not included.
		/// </summary>
		public override string ToString()
		{
			return name + ":" + target;
		}
	}	
	#endregion

	#region CustomError
	[Serializable]
	public class CustomErrorInfo
	{
		public string			m_ErrorCode;
		public ErrorMessageType		m_MessageType; 
		public string			m_Path;
		public string m_Description;


		/// <summary>
		/// Returns its argument unchanged; it wraps the message id passed to ActionLog.Info below.
		/// </summary>
		public static string _ (string str) { return str; }

		public string Location = "";

		public CustomErrorInfo()
		{
		}


		/// <summary>
		/// Reads "code,subcode,type,path[,description]". When the subcode is "*", only the code is
		/// kept, so "404,*,FILE,c:\err\404.htm" stores "404"; otherwise both are joined, so
		/// "500,100,URL,/e.asp" stores "500,100". The type is matched without regard to case, and
		/// any unknown word becomes Default. Fewer than four fields throws, and that exception is
		/// not caught.
		/// </summary>
		public CustomErrorInfo(string errorstr)
		{
			string[] estr = errorstr.Split(new char[]{','});
			if ( estr[1] == "*" )
			{
				m_ErrorCode = estr[0];
			}
			else
			{
				m_ErrorCode = estr[0] + "," + estr[1];
			}
			switch (estr[2].ToUpper() )
			{
				case "FILE":
					m_MessageType	= ErrorMessageType.FILE;
					break;
				case "URL":
					m_MessageType	= ErrorMessageType.URL;
					break;
				case "DEFAULT":
				default:
					m_MessageType	= ErrorMessageType.Default;
					break;
			}
			m_Path			= estr[3];
			// A fifth field is optional. When it is absent, the index error is caught, the
			// description is set to empty and the raw string is logged.
			try
			{
			 m_Description = estr[4];
			}
			catch
			{
				m_Description = "";
				ActionLog.Info(_("MSGID_WVH_2BE9103F"), errorstr);
			}
		}

		/// <summary>
		/// Rebuilds "code,subcode,TYPE,path". If the stored code has no ',' or ';', "*" is added
		/// back as the subcode, so "404" becomes "404,*". The description is not written, so
		/// reading this output back gives an empty description.
		/// </summary>
		public override string ToString()
		{
			string err		= m_ErrorCode;
			string[] cerr	= err.Split(";,".ToCharArray());
			string errorCode = "";
			if (cerr.Length == 1)
			{
				errorCode = cerr[0] + ",*";
			}
			else
			{
				errorCode = cerr[0] + "," + cerr[1];
			}

			string type;				
			switch ( m_MessageType )
			{
				case ErrorMessageType.FILE:
					type ="FILE";
					break;
				case ErrorMessageType.URL:
					type = "URL";
					break;
				case ErrorMessageType.Default:
					type ="DEFAULT";
					break;
				// Reached only when m_MessageType holds a number outside the three named values,
				// for example one cast from an int.
				default:
					throw( new Exception("Invalid custom error data structure"));
			}
			return errorCode + "," + type + "," + m_Path;
		}
	}
	#endregion

	#region Virtual Directory class
	public class VirtualDirectoryInfo
	{
		public string	Name;
		public string	HomeDir;
		public string	ParentPath;

		/// <summary>
		/// Writes the keys Name, HomeDir and ParentPath. Unlike the other records, this class is
		/// not marked Serializable.
		/// </summary>
		public System.Collections.Hashtable ToHashtable()
		{
			System.Collections.Hashtable ht	 = new System.Collections.Hashtable();
			ht.Add("Name", Name);
			ht.Add("HomeDir", HomeDir);
			ht.Add("ParentPath", ParentPath);
			return ht;
		}
	}
	#endregion
	#endregion
}
