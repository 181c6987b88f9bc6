/*
 * Defines the FTP service's configuration data. A serializable virtual-directory record is built
 * from an EDictionary and written back out to a Hashtable under the same five keys. The plugin
 * configuration interfaces declare settings tagged with modifiability, default and
 * system-generated attributes. MSFTPVSCConfig and MsftpSvcSCIConfig extend MSFTPConfig and so
 * inherit all its settings.
 */
using System;
using System.Collections;
using Minonex.WVH;
using Minonex.WVH.Exceptions;
using Minonex.WVH.Configs;

namespace Minonex.Services.msftpsvc
{
	[Serializable]
	public class VirtualDirectoryInfo 
	{
		[OUModifiable]
		public string ParentPath;

		[OUModifiable]
		public string Name;

		[OUModifiable]
		public string HomeDir;

		[OUModifiable]
		[Default(true)]
		public bool IISPermRead;

		[OUModifiable]
		[Default(false)]
		public bool IISPermWrite;

		
		/// <summary>
		/// Sets nothing itself, so strings start null and both flags start false, whatever the
		/// Default attributes say.
		/// </summary>
		public VirtualDirectoryInfo()
		{	}
		public  VirtualDirectoryInfo(Minonex.Lib.WVH.EDictionary ed)
		{
			// Each value passes through ToString(), so a stored value of any type becomes its
			// string form.
			ParentPath	=	ed["ParentPath"].ToString();
			Name		=	ed["Name"].ToString();
			HomeDir		=	ed["HomeDir"].ToString();
			// Convert.ToBoolean accepts a boxed bool or a string such as "True" or "false", and
			// throws FormatException for any other string.
			IISPermRead	=	Convert.ToBoolean(ed["IISPermRead"]);
			IISPermWrite=	Convert.ToBoolean(ed["IISPermWrite"]);
		}
		public System.Collections.Hashtable ToHashtable()
		{
			// Uses the same key names the EDictionary constructor reads, and stores the flags as
			// boxed bools.
			Hashtable Return	=	new Hashtable();
			Return.Add("ParentPath",	ParentPath);
			Return.Add("Name",			Name);
			Return.Add("HomeDir",		HomeDir);
			Return.Add("IISPermRead",	IISPermRead);
			Return.Add("IISPermWrite",	IISPermWrite);
			return Return;
		}
	}


	public struct GUIDs
	{
		/// <summary>
		/// The InstanceQuota attributes on both MSFTPConfig and MSFTPVSCConfig use this GUID.
		/// </summary>
		public const string Instance = "54706BC6-B37C-477e-87E6-614896716CBC";
	}


	[InstanceQuota(GUIDs.Instance)] 
	[QuotaGroup(QuotaGroupID.WebHosting)]
	public interface MSFTPConfig  : Minonex.WVH.ServicePlugin.IPluginConfig
	{
		[ParentModifiable]
		[Optional]
		[Default(0)]
		int FtpPort {get; set;}

		/// <summary>
		/// The cast makes the default a long, matching the property type; Timeout's default is cast
		/// to uint the same way.
		/// </summary>
		[Default((long)500)]
		[ParentModifiable]
		long MaxConnections {get; set;}

		[ParentModifiable]
		[Default(0)]
		int UserIsolationMode {get; set;}

		[SystemGenerated]
		long CurrentUsersCount {get;set;}

		[SystemGenerated]
		string UploaderGrpName{get;set;}

		[ParentModifiable]
		[Optional]
		[Default(true)]
		bool Status {get; set;}

		[ParentModifiable]
		[Default(false)]
		bool AnonymousConnections {get; set;}

		[OUModifiable]
		[Default((uint)900)]
		uint Timeout {get; set;}

		[OUModifiable]
		[Default(true)]
		bool SiteLogs {get; set;}

		[OUModifiable]
		[Default("W3C Extended Log File Format")]
		string LogType {get; set;}

		[OUModifiable]
		[Default(true)]
		bool IISPermRead {get; set;}

		[OUModifiable]
		[Default(false)]
		bool IISPermWrite {get; set;}

		[OUModifiable]
		[Default("Exit Message")]
		string MessageExit {get; set;}

		[OUModifiable]
		[Default("Welcome Message")]
		string MessageWelcome {get; set;}

		[OUModifiable]
		[Default("Maximum Connections Message")]
		string MessageMaxClients {get; set;}
	}


	/// <summary>
	/// IVirtualServer Plugin Config contract
	/// </summary>
	[QuotaGroup(QuotaGroupID.WebHosting)]
	[InstanceQuota(GUIDs.Instance)] 
	public interface MSFTPVSCConfig : MSFTPConfig, Minonex.WVH.ServicePlugin.IPluginConfig
	{
		/// <summary>
		/// Of the members added here, only Index also carries Export.
		/// </summary>
		[Minonex.WVH.ServicePlugin.Export]
		[SystemGenerated]
		int Index {get;set;}

		[SystemGenerated]
		string URL {get;set;}
	}


	/// <summary>
	/// IVirtualServer Plugin Config contract
	/// </summary>
	public interface MSFTPVSCUserConfig : Minonex.WVH.ServicePlugin.IPluginConfig
	{
		/// <summary>
		/// UserLog
		/// </summary>
		[UserModifiable]
		[Default(true)]
		bool UserLog {get; set;}

		/// <summary>
		/// IISPermRead
		/// </summary>
		[UserModifiable]
		[Default(true)]
		bool IISPermRead {get; set;}

		/// <summary>
		/// IISPermWrite
		/// </summary>
		[OUModifiable]
		[Default(false)]
		bool IISPermWrite {get; set;}

		[SystemGenerated]
		string URL {get;set;}

		[SystemGenerated]
		int port {get;set;}

		[SystemGenerated]
		string homedir {get;set;}

		[UserModifiable]
		[Default(false)]
		bool ContentUploader {get;set;}
	}

	/// <summary>
	/// Adds only a sampling interval, default 3, to the inherited MSFTPConfig settings, and carries
	/// no quota attributes of its own.
	/// </summary>
	public interface MsftpSvcSCIConfig : MSFTPConfig, Minonex.WVH.ServicePlugin.IPluginConfig
	{
		/// <summary>
		/// ServerSamplingInterval
		/// </summary>
		[ParentModifiable]
		[Default(3)]
		int ServerSamplingInterval {get; set;}
	}
}
