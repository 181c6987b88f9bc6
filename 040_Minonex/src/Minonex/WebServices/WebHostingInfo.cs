/*
 * Holds one hosting account's settings as public fields, plus fifteen references to per-service
 * info objects. SetConfig copies the scalar settings out of an EDictionary, and ServiceComponents
 * gathers whichever service objects are set into a list. SetConfig never assigns the service
 * references; callers set those public fields directly. Each key in SetConfig is applied only when
 * its lookup yields a non-null value, so calling it again with a partial dictionary keeps earlier
 * values for keys it does not carry.
 */
using System;
using System.Collections;
using Minonex.WebServices;
using Minonex.Lib.WVH;
using System.Xml.Serialization;

namespace Minonex.WebServices
{
	[Serializable]
	public class WebHostingInfo : SvcCompInfo
	{
		public msdnsinfo _msdnsinfo;
		public msftpsvcinfo _msftpsvcinfo;
		public filemanagerinfo _filemanagerinfo;
		public perlinfo _perlinfo;
		public urchininfo _urchininfo;
		public webalizerinfo _webalizerinfo;
		public mysqlinfo _mysqlinfo;
		public mssqlinfo _mssqlinfo;
		public coldfusioninfo _coldfusioninfo;
		public w3svcinfo _w3svcinfo;
		public frontpageinfo _frontpageinfo;
		public phpinfo _phpinfo;
		public odbcinfo _odbcinfo;
		public mailinfo _mailinfo;
		public powertoolsinfo _powertoolsinfo;
		
		public bool ChangeIPNotification;
		public int BillingCycleStartDay;
		public long CurrentUsersCount;
		public string Server;
		public bool IPSelection;
		public long MaxUsers;
		public bool GlobalChangeIPNotification;
		public bool BandwidthActionStopOrganization;
		public bool BandwidthCapped;
		public bool BandwidthActionSendMail;
		public int BandwidthQuota;
		public string ip;
		public string currentIP;
		public int DiskQuota;
		public string homedir;
		public bool IsIpbased;
		public bool OldBandwidthCapped;
		public string netmask;

		/// <summary>
		/// Overrides the base SvcCompInfo hook. Boolean and string entries are cast directly, so
		/// they must already hold a boxed bool or a string, or an InvalidCastException stops the
		/// method partway through. Numeric entries go through ToString and Parse instead, so a
		/// boxed number or a numeric string both work.
		/// </summary>
		protected internal override void SetConfig(EDictionary config)
		{
			if (	config["ChangeIPNotification"] != null) { 
				this.ChangeIPNotification = (bool)config["ChangeIPNotification"];
			}
			if (	config["BillingCycleStartDay"] != null) { 
				// A boxed long 15 or the string "15" both become 15. Text such as "15.0" throws
				// FormatException, and a number above Int32.MaxValue throws OverflowException;
				// fields handled before the failing key stay assigned.
				this.BillingCycleStartDay = int.Parse(config["BillingCycleStartDay"].ToString());
			}
			if (	config["CurrentUsersCount"] != null) { 
				// Parsed as long, so counts beyond the int range fit here, unlike the int fields.
				this.CurrentUsersCount = long.Parse(config["CurrentUsersCount"].ToString());
			}
			if (	config["Server"] != null) { 
				this.Server = (string)config["Server"];
			}
			if (	config["IPSelection"] != null) { 
				this.IPSelection = (bool)config["IPSelection"];
			}
			if (	config["MaxUsers"] != null) { 
				this.MaxUsers = long.Parse(config["MaxUsers"].ToString());
			}
			if (	config["GlobalChangeIPNotification"] != null) { 
				this.GlobalChangeIPNotification = (bool)config["GlobalChangeIPNotification"];
			}
			if (	config["BandwidthActionStopOrganization"] != null) { 
				this.BandwidthActionStopOrganization = (bool)config["BandwidthActionStopOrganization"];
			}
			if (	config["BandwidthCapped"] != null) { 
				this.BandwidthCapped = (bool)config["BandwidthCapped"];
			}
			if (	config["BandwidthActionSendMail"] != null) { 
				this.BandwidthActionSendMail = (bool)config["BandwidthActionSendMail"];
			}
			if (	config["BandwidthQuota"] != null) { 
				this.BandwidthQuota = int.Parse(config["BandwidthQuota"].ToString());
			}
			if (	config["ip"] != null) { 
				this.ip = (string)config["ip"];
			}
			if (	config["currentIP"] != null) { 
				this.currentIP = (string)config["currentIP"];
			}
			if (	config["DiskQuota"] != null) { 
				this.DiskQuota = int.Parse(config["DiskQuota"].ToString());
			}
			if (	config["homedir"] != null) { 
				this.homedir = (string)config["homedir"];
			}
			if (	config["IsIpbased"] != null) { 
				this.IsIpbased = (bool)config["IsIpbased"];
			}
			if (	config["OldBandwidthCapped"] != null) { 
				this.OldBandwidthCapped = (bool)config["OldBandwidthCapped"];
			}
			if (	config["netmask"] != null) { 
				this.netmask = (string)config["netmask"];
			}
		}


		/// <summary>
		/// Rebuilds the list on every get, in field-declaration order from _msdnsinfo to
		/// _powertoolsinfo and skipping nulls. Adding to or removing from the returned list leaves
		/// the fields unchanged, but its elements are the same objects the fields reference.
		/// </summary>
		public ArrayList ServiceComponents
		{
			get{
				ArrayList svcCompList = new ArrayList();
				
				if(this._msdnsinfo != null){
					svcCompList.Add(this._msdnsinfo);
				}
				
				if(this._msftpsvcinfo != null){
					svcCompList.Add(this._msftpsvcinfo);
				}
				
				if(this._filemanagerinfo != null){
					svcCompList.Add(this._filemanagerinfo);
				}
				
				if(this._perlinfo != null){
					svcCompList.Add(this._perlinfo);
				}
				if(this._urchininfo != null){
					svcCompList.Add(this._urchininfo);
				}
				if(this._webalizerinfo != null){
					svcCompList.Add(this._webalizerinfo);
				}
				if(this._mysqlinfo != null){
					svcCompList.Add(this._mysqlinfo);
				}
				if(this._mssqlinfo != null){
					svcCompList.Add(this._mssqlinfo);
				}
				if(this._coldfusioninfo != null){
					svcCompList.Add(this._coldfusioninfo);
				}
				if(this._w3svcinfo != null){
					svcCompList.Add(this._w3svcinfo);
				}
				if(this._frontpageinfo != null){
					svcCompList.Add(this._frontpageinfo);
				}
				if(this._phpinfo != null){
					svcCompList.Add(this._phpinfo);
				}
				if(this._odbcinfo != null){
					svcCompList.Add(this._odbcinfo);
				}
				if(this._mailinfo != null){
					svcCompList.Add(this._mailinfo);
				}
				if(this._powertoolsinfo != null){
					svcCompList.Add(this._powertoolsinfo);
				}
				
				// Has between zero and fifteen entries; with no service reference set, it is empty
				// rather than null.
				return svcCompList;
			}
		}
	}
}
