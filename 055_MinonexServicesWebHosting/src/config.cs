/*
 * Declares the settings schema of a web hosting plugin: a class of GUID string constants and two
 * interfaces extending IPluginConfig whose properties carry marker attributes. The constants tie
 * the first interface to a quota group and three of its properties to quotas within it. Only
 * property signatures appear here; no logic runs.
 */
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.WebHosting
{
	/// <summary>
	/// WebHosting is the group identifier, used on the interface and as the second argument of
	/// every Quota attribute; each of the other three names a single quota.
	/// </summary>
	public class GUIDs
	{
		public const string WebHosting = "A053B184-325C-4f0b-9F45-0A3E095667CE";
		public const string DiskSpace = "F0758450-3059-459e-8549-999EFD94A8E9";
		public const string Bandwidth = "E365F62C-76A1-4167-B08A-75443F8D488C";
		public const string NumUsers = "B4317C72-E9F9-4954-8D26-BEBBC5F5D6F4";
	}

	[QuotaGroup(GUIDs.WebHosting)]
	public interface WebHostingConfig : Minonex.WVH.ServicePlugin.IPluginConfig
	{
		[SystemGenerated,
			Export]
		string homedir {get;set;}

		[Optional,
			Export,
			ParentModifiable]
		string ip {get;set;}
		
		[Export,
			ParentModifiable,
			Optional]
		bool IsIpbased {get;set;}

		[Optional, ParentModifiable, Export]
		string NAS {get;set;}
		
		[ParentModifiable, 
			Export,
			Optional]
		bool IsNASbased {get;set;}

		[ParentModifiable,
			Optional,
			Export]
		bool IPSelection{get;set;}
		
		[ParentModifiable, Optional, Export]
		string currentIP {get; set;}
		
		[ParentModifiable, 
			Default(false),
			Export]
		bool ChangeIPNotification {get;set;}
	
		[ParentModifiable, 
			Default(false),
			Export]
		bool GlobalChangeIPNotification {get;set;}
		
		[Optional, ParentModifiable]
		string netmask {get; set;}	
	
		[Optional, ParentModifiable]
		string scopeID {get; set;}	

		[SystemGenerated, Export]
		string Server {get;set;}
		
		[Quota(GUIDs.DiskSpace, GUIDs.WebHosting), 
			ParentModifiable,
			Default(25),
			MinLimit(1),
			Export]
		int DiskQuota {get;set;}
		
		[SystemGenerated]
		int OldDiskQuota {get;set;}

		/// <summary>
		/// Unlike the other two quota properties, BandwidthQuota carries no Export attribute.
		/// </summary>
		[Quota(GUIDs.Bandwidth, GUIDs.WebHosting), ParentModifiable,
			Default(1024)]
		int BandwidthQuota {get;set;}
		
		/// <summary>
		/// MinLimit here names the CurrentUsersCount property as a string, rather than giving a
		/// number as DiskQuota's MinLimit(1) does.
		/// </summary>
		[Quota(GUIDs.NumUsers, GUIDs.WebHosting), ParentModifiable,
			Default(2), MinLimit("CurrentUsersCount"), Export]
		long MaxUsers {get;set;}

		[SystemGenerated, Default(0)]
		long CurrentUsersCount {get;set;}

		[ParentModifiable,Default(1)]
		int BillingCycleStartDay {get;set;}

		[ParentModifiable,Default(true)]
		bool BandwidthActionSendMail {get;set;}

		[ParentModifiable,Default(false)]
		bool BandwidthActionStopOrganization {get;set;}

		[ParentModifiable,Default(false)]
		bool BandwidthCapped {get;set;}

		[ParentModifiable,Default(false)]
		bool OldBandwidthCapped {get;set;}
	}

    /// <summary>
    /// Declares only homedir, marked SystemGenerated but not Export, unlike the same property in
    /// WebHostingConfig.
    /// </summary>
    public interface WebHosting_VSCU_Config : Minonex.WVH.ServicePlugin.IPluginConfig
    {
        [SystemGenerated]
        string homedir { get; set; }
    }
}
