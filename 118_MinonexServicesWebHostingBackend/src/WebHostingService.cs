/*
 * Checks web hosting bandwidth and disk usage for sites and resellers and reports traffic
 * statistics. The reporting methods turn cumulative web and FTP counters from the statistics
 * manager into per-period amounts. CheckBandwidthUsage and CheckDiskUsage walk every site and
 * reseller and compare usage with quotas read from service config or reseller capacity. When a
 * quota is passed they send alert mail, and for bandwidth they can also stop the organization.
 * Disk usage comes from a backend object that is either local or a TCP remoting proxy, created and
 * cached on first use, so m_servername must be set before that object is first touched. Two
 * trigger handlers registered for organization deletion only write action-log entries.
 */
using System;
using System.Collections;
using MinonexApplianceProvisioning;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Remoting.WebHosting;
using WebHostingCommon;

namespace Minonex.Services.WebHosting.Backend
{
	public class WebHostingService : Service
	{
		/// <summary>
		/// Returns its argument unchanged; it wraps the message IDs passed to ActionLog.
		/// </summary>
		public static string _(string str)
		{
			return str;
		}

		public WebHostingService(ServiceInfo info, SCInstantiator i) : base (info, i)
		{
		}
		
		/// <summary>
		/// Delegate marked for import from the global ConfigManager plugin; the check methods call
		/// it to read the "alerts" address from a parent OU's Settings section.
		/// </summary>
		[Import("GetOUConfigProperyValue", PluginType.GLOBAL, "ConfigManager")]
		GetOUConfigProperyValue GetOUConfig;

		/// <summary>
		/// Imported delegate returning how much a statistic grew between two times, which is how
		/// traffic totals are obtained.
		/// </summary>
		[Import("GetOUStatisticDiff", PluginType.GLOBAL, "StatisticManager")]
		StatsGetOUStatisticDiff GetOUStatisticDiff;
		
		/// <summary>
		/// Imported delegate returning the raw sampled values of a statistic over a range at a
		/// given interval.
		/// </summary>
		[Import("GetOUHistoricalStatisticInfo", PluginType.GLOBAL, "StatisticManager")]
		StatsGetOUHistoricalStatisticInfo GetOUHistoricalStatisticInfo;
		
		/// <summary>
		/// Entries are "name,display name"; a string with no comma comes back whole, which
		/// HasExceededBandwidthUsage relies on for its comma-free names.
		/// </summary>
		private string GetStatName(string stat)
		{
			string[] splitString;
			splitString  = stat.Split(new char[]{','});
			return splitString[0];
		}

		/// <summary>
		/// Requires a comma in the entry; without one, index 1 does not exist and the access
		/// throws.
		/// </summary>
		private string GetStatDisplayName(string stat)
		{
			string[] splitString;
			splitString  = stat.Split(new char[]{','});
			return splitString[1];
		}
		
		/// <summary>
		/// Returns one traffic total per protocol, keyed by display name ("Web traffic", "FTP
		/// traffic"), each the counter growth between from and to.
		/// </summary>
		[SvcMethodAttribute(UpdateMode.Full)]
		public EDictionary GetResellerBandwidthUsage(string resellername, DateTime from, DateTime to)
		{
			EDictionary ret = new EDictionary();
			string[] statlist = {"w3svcbwusage,Web traffic", "msftpbwusage,FTP traffic"};
			
			LocalLog.Info("**resellername=" + resellername);
			
			OUKey ou;
			// An empty reseller name selects the OU with ID 1 instead of looking one up by name.
			if (resellername == "")
				ou = new OUKey(1);
			else
				ou = new OUKey(resellername);
			
			DateTime dato = to;
			DateTime dater = from;
			
			foreach(String statname in statlist)
			{
				string s = GetStatName(statname);
				string s1 = GetStatDisplayName(statname);
					
				LocalLog.Info("**from date: " + dater.ToString());
				LocalLog.Info("**to date: " + dato.ToString());
				LocalLog.Info("**statname: " + s);
				long statvalue = GetOUStatisticDiff.Invoke(ou, new StatisticInstanceKey(s), dater, dato);
				LocalLog.Info("**statvalue=" + statvalue.ToString());
				ActionLog.Info(_("MSGID_WVH_32035B6A"), statvalue.ToString());
				ret.Add(s1, statvalue);
			}
			return ret;
		}
		
		/// <summary>
		/// Linear search for the first item whose start time equals from exactly; item is null when
		/// nothing matches.
		/// </summary>
		private bool DoesStatRecordExists(ArrayList al, DateTime from, out HistoricalStatisticItem item)
		{
			foreach(HistoricalStatisticItem s in al)
			{
				if(s.from == from)
				{
					item = s;
					return true;
				}
			}
			item = null;		
			return false;
		}

		/// <summary>
		/// Truncates a time to the start of its bucket so samples in the same period share a key,
		/// e.g. 14:37 becomes 14:00 for OneHour.
		/// </summary>
		private DateTime NormalizeDate(DateTime dt, StatisticInterval si)
		{
			switch (si)
			{
				case StatisticInterval.OneDay:
					return new DateTime(dt.Year, dt.Month, dt.Day);
				case StatisticInterval.OneHour:
					return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);
				case StatisticInterval.OneMonth:
					return new DateTime(dt.Year, dt.Month, 1);
				case StatisticInterval.Weekly:
					// DayOfWeek counts from Sunday as 0, so a Wednesday (3) moves back three days
					// to the preceding Sunday before the time is dropped.
					dt = dt.AddDays(-1 * (int)dt.DayOfWeek);
					return new DateTime(dt.Year, dt.Month, dt.Day);
				default:
					return dt;
			}
		}
		
		/// <summary>
		/// Converts cumulative counter samples into per-bucket usage, with web and FTP merged into
		/// the same buckets of one result array.
		/// </summary>
		[SvcMethodAttribute(UpdateMode.Full)]
		public HistoricalStatisticItem[] GetResellerHistoricalBandwidthUsage(string resellername, DateTime datefrom, DateTime dateto, StatisticInterval si)
		{
			OUKey ou;
			if (resellername == "")
				ou = new OUKey(1);
			else
				ou = new OUKey(resellername);
				
			ArrayList arr = new ArrayList();
			string[] statlist = {"w3svcbwusage,Web traffic", "msftpbwusage,FTP traffic"};
			foreach(String statname in statlist)
			{
				string s = GetStatName(statname);
				HistoricalStatisticList hsl = GetOUHistoricalStatisticInfo.Invoke(ou, new StatisticInstanceKey(s), datefrom, dateto, si);

				// difference algo
				HistoricalStatisticItem[] hsi = hsl.stats;
				// The first sample only serves as the baseline and is never emitted; an empty
				// sample array makes this index throw.
				long tmp = hsi[0].StatisticValue;
				for (int i = 1; i < hsi.Length; i++)
				{
					// tmp can be -1 only when the first sample was -1, since it is otherwise only
					// updated from real values; the baseline then becomes 0.
					if (tmp == -1)
						tmp = 0;

					// Normalize the date
					hsi[i].from = NormalizeDate(hsi[i].from, si);
					
					HistoricalStatisticItem item;
					// arr is shared across both statistics, so FTP differences are added onto the
					// web buckets, and several samples falling in one bucket also sum.
					if (DoesStatRecordExists(arr, hsi[i].from, out item) == false)
					{
						HistoricalStatisticItem sitem = new HistoricalStatisticItem();
						sitem.from = hsi[i].from;
						// -1 marks a missing sample. Example with samples 100, 150, -1, 230: the
						// buckets get 50, -1, 80, because the missing sample leaves tmp at 150.
						if (hsi[i].StatisticValue == -1)
							sitem.StatisticValue = -1;
						else
							sitem.StatisticValue = hsi[i].StatisticValue - tmp;

						arr.Add(sitem);
					}
					else
					{
						// A bucket holding only missing samples is replaced by the first real
						// difference instead of being added to, so the -1 is not counted.
						if (item.StatisticValue == -1)
						{
							if (hsi[i].StatisticValue != -1)
								item.StatisticValue = hsi[i].StatisticValue - tmp;
						}
						else
						{
							if (hsi[i].StatisticValue != -1)
								item.StatisticValue += hsi[i].StatisticValue - tmp;
						}
					}						

					if (hsi[i].StatisticValue != -1)
						tmp = hsi[i].StatisticValue;
				}
			}
			return (HistoricalStatisticItem[])arr.ToArray(typeof(HistoricalStatisticItem));
		}

		/// <summary>
		/// Reads an organization's bandwidth settings from its WebHosting service config. The two
		/// integer casts are outside any try, so a failed read there goes to the caller, while
		/// either action flag falls back to false on any exception.
		/// </summary>
		private void GetOrgBandwidthConfig(VirtualServiceInfo vsi, out int BandwidthQuota, out int BillingCycleStartDay, out bool bSendMail, out bool bStopOrganization)
		{
			BandwidthQuota = 0;
			BillingCycleStartDay = 1;
			bSendMail = false;
			bStopOrganization = false;
				
			EDictionary config = ((ConfigData)(vsi.VirtualService)).config;
			BandwidthQuota = (int)config["BandwidthQuota"];
			BillingCycleStartDay = (int)config["BillingCycleStartDay"];
			try
			{
				bSendMail = (bool)config["BandwidthActionSendMail"];
			}
			catch
			{
				bSendMail = false;
			}
			try
			{
				bStopOrganization = (bool)config["BandwidthActionStopOrganization"];
			}
			catch
			{
				bStopOrganization = false;
			}
			
		}
		
		/// <summary>
		/// Leaves the quota at -1 (no limit) unless the reseller's WebHosting capacity has a finite
		/// quota of the matching type. The first such quota wins, with its limit truncated to int.
		/// </summary>
		private void GetResellerBandwidthConfig(IProvEngine pe, OUKey ouid, out int BandwidthQuota)
		{
			BandwidthQuota = -1;
			ResellerServiceInfo[] rsiarr = pe.GetResellerCapacity(ouid, null);
			for (int i = 0; i < rsiarr.Length; i++)
			{
				if (rsiarr[i].Service.ServiceName == "WebHosting")
				{
					foreach (ResourceManager.QuotaData q in rsiarr[i].Quotas)
					{
						if (q.quotaTypeId.ToUpper() == "E365F62C-76A1-4167-B08A-75443F8D488C".ToUpper())
						{
							if (q.isFinite)
							{
								BandwidthQuota = (int)((double)q.limit);
								return;							
							}
						}
					}

				}
			}		
		}
		
		/// <summary>
		/// Finds the most recent day whose day-of-month is startday, counting today, so the billing
		/// period runs from it up to now.
		/// </summary>
		private DateTime BillingCycleStartDate(int startday)
		{
			DateTime currentdate = System.DateTime.Today;
			DateTime BillingCycleStartDate = currentdate;
			
			// In this branch startday is at most today's day number, so the date always exists in
			// the current month.
			if (currentdate.Day >= startday)
			{
				BillingCycleStartDate = new DateTime(currentdate.Year, currentdate.Month, startday);
			}
			else
			{
				int year = currentdate.Year;
				int month = currentdate.Month;
				int day = startday;
				// January steps back to December of the previous year.
				if (month == 1)
				{
					month = 12;
					year--;
				}
				else
					month--;
				
				if (startday <= 28)
				{
					BillingCycleStartDate = new DateTime(year, month, day);				
				}
				else
				{
					// We could have more days than what is available
					// in the particular month
					for (int counter = 0; counter < 4; counter++)
					{
						try
						{
							BillingCycleStartDate = new DateTime(year, month, day);
						}
						catch (System.ArgumentOutOfRangeException)
						{							
							day--;
							continue;
						}
						break;
					}
				}				
			}
			return BillingCycleStartDate;
		}
		
		/// <summary>
		/// Sums web and FTP counter growth from the start of the current billing period to now and
		/// compares it with the quota. The quota is in units of 1024³ bytes: a quota of 5 allows
		/// 5,368,709,120 bytes. Usage exactly equal to the limit does not count as exceeded.
		/// </summary>
		private bool HasExceededBandwidthUsage(IProvEngine pe, OUKey ou, int BillingCycleStartDay, long BandwidthQuota)
		{
			string[] statlist = {"w3svcbwusage", "msftpbwusage"};

			DateTime from = BillingCycleStartDate(BillingCycleStartDay);
			DateTime to = System.DateTime.Now;
			
			long totalUsage = 0;
			foreach(String statname in statlist)
			{
				string s = GetStatName(statname);
				long statvalue = pe.GetOUStatisticDiff(ou, new StatisticInstanceKey(s), from, to);
				totalUsage += statvalue;
			}
			
			LocalLog.Info("**BandwidthUsage=" + totalUsage.ToString());
			
			// BandwidthQuota is a long here, so the product is computed in 64-bit arithmetic.
			long BandwidthQuota_Bytes = BandwidthQuota * 1024 * 1024 * 1024;
			if (totalUsage > BandwidthQuota_Bytes)
				return true;
			
			return false;
		}
		
		/// <summary>
		/// Builds the alert text from the OU kind and name and sends it using the encoding the
		/// provisioning engine reports.
		/// </summary>
		private void SendBandwidthExceededMail(IProvEngine pe, string from, string to, string cc, string OUName, bool bReseller)
		{
			string s1;
			if (bReseller)
				s1 = "Reseller ";
			else
				s1 = "Organization ";

			string e = s1 + OUName + " has exceeded its bandwidth quota";
			string encode = pe.GetEncodingTypeForSendmail();
			SendMail sendmail = new SendMail(from, to, "Bandwidth quota exceeded", e, encode);
			sendmail.SetCC(cc);
			sendmail.Send();
		}
		
		/// <summary>
		/// Runs two passes: first each site's WebHosting service against its own quota and start
		/// day, then each reseller against its capacity quota, with billing always starting on day
		/// 1. arg1 and arg2 are not read.
		/// </summary>
		[SvcMethodAttribute(UpdateMode.Full)]
		public void CheckBandwidthUsage(IProvEngine pe, string arg1, string arg2)
		{
			SiteDataList sitedatalist = pe.GetGlobalSiteDataList(null);
			foreach(SiteData sd in sitedatalist.sites)
			{
				SiteInfo sinfo;
				sinfo = (SiteInfo)pe.GetSiteInfo(sd.OUID);
				
				foreach (VirtualServiceInfo vsi in sinfo.Services)
				{
					if (vsi.Name != "WebHosting")
						continue;

					int BandwidthQuota;
					int BillingCycleStartDay;
					bool bSendMail;
					bool bStopOrganization;
					GetOrgBandwidthConfig(vsi, out BandwidthQuota, out BillingCycleStartDay, out bSendMail, out bStopOrganization);
					
					LocalLog.Info("**Org=" + sinfo.Site.Name + ", BandwidthQuota=" + BandwidthQuota.ToString()
					 + ", bSendMail=" + (bSendMail ? "true" : "false")
					 + ", bStopOrganization=" + (bStopOrganization ? "true" : "false")
					 );
					
					
					// A quota of -1 means unlimited, so no usage is fetched for that service.
					if (BandwidthQuota == -1)
						continue;
					
					if (HasExceededBandwidthUsage(pe, sinfo.Site.OUID, BillingCycleStartDay, BandwidthQuota))
					{
						LocalLog.Info("**Organization exceeded the bandwidth quota");
						
						if (bStopOrganization)
						{
							// Stopping is delegated to the virtual service through its
							// "StopOrgOnExeedingBandwidth" method, with no arguments.
							pe.InvokeSvcMethodOnVirtualService(vsi.VirtualService.VirtualServiceID, "StopOrgOnExeedingBandwidth", new object[0]);
						}

						if (bSendMail)
						{
							// The site's contact address is both sender and copy; the recipient is
							// the parent OU's alerts address, or "" when reading it fails.
							string user = sinfo.Site.ContactEmail;
							string cc = sinfo.Site.ContactEmail;
							string alertsto;
							try
							{
								EDictionary configlist = GetOUConfig(sinfo.Site.ParentOUID, "Settings", "None");
								alertsto = (string)configlist["alerts"];
							}
							catch
							{
								alertsto = "";
							}
							SendBandwidthExceededMail(pe, user, alertsto, cc, sinfo.Site.Name, false);
						}
					}
				}
			}
			
			// Check reseller bandwidth usage
			ResellerInfoList resellerlist = pe.GetResellerInfoList(null);
			// Resellers have no billing start day here, so their usage is measured from the 1st of
			// the month.
			foreach(ResellerInfo resinfo in resellerlist.resellers)
			{
				int BandwidthQuota;
				GetResellerBandwidthConfig(pe, resinfo.Reseller.OUID, out BandwidthQuota);
								
				LocalLog.Info("**Reseller=" + resinfo.Reseller.Name + ", BandwidthQuota=" + BandwidthQuota.ToString());
				
				if (BandwidthQuota == -1)
					continue;
				
				if (HasExceededBandwidthUsage(pe, resinfo.Reseller.OUID, 1, BandwidthQuota))
				{
					LocalLog.Info("**Reseller exceeded the bandwidth quota");
					
					string user = resinfo.Reseller.ContactEmail;
					string cc = resinfo.Reseller.ContactEmail;
					string alertsto;
					try
					{
						EDictionary configlist = GetOUConfig(resinfo.Reseller.ParentOUID, "Settings", "None");
						alertsto = (string)configlist["alerts"];
					}
					catch
					{
						alertsto = "";
					}
					SendBandwidthExceededMail(pe, user, alertsto, cc, resinfo.Reseller.Name, true);				
				}
			}
		}
		
		/// <summary>
		/// Reads two reseller limits from WebHosting capacity: overall disk space and the disk
		/// quota of the "mssql" component. Each stays -1 when no finite quota of its type is found.
		/// </summary>
		private void GetResellerDiskQuotaConfig(IProvEngine pe, OUKey ouid, out long DiskQuota, out long MSSQLDiskQuota)
		{
			DiskQuota = -1;
			MSSQLDiskQuota = -1;
			ResellerServiceInfo[] rsiarr = pe.GetResellerCapacity(ouid, null);
			for (int i = 0; i < rsiarr.Length; i++)
			{
				if (rsiarr[i].Service.ServiceName == "WebHosting")
				{
					foreach (ResourceManager.QuotaData q in rsiarr[i].Quotas)
					{
						if (q.quotaTypeId.ToUpper() == "F0758450-3059-459e-8549-999EFD94A8E9".ToUpper())
						{
							if (q.isFinite)
							{
								DiskQuota = (int)(double)q.limit;
								// Only stops the quota scan; the component scan below still runs.
								break;
							}

						}
					}
					
					// Without components, the mssql quota for this entry stays -1 and the next
					// capacity entry is checked.
					if (rsiarr[i].ServiceComponents == null)
						continue;
					
					foreach(ResellerServiceComponentData sc in rsiarr[i].ServiceComponents)
					{
						if (sc.Name == "mssql")
						{
							foreach (ResourceManager.QuotaData q in sc.Quotas)
							 {
								if (q.quotaTypeId.ToUpper() == "09A6BB31-810A-4E5E-A7CC-53BAC8141F55")
								{
									if (q.isFinite)
									{
										MSSQLDiskQuota = (int)(double)q.limit;
										// Returning here ends both loops once the mssql limit is
										// found; by then the disk quota of this entry has already
										// been read.
										return;
									}
								}
							 }
						}
					}
				}
			}
		}

		/// <summary>
		/// Same message construction as the bandwidth alert, but a non-reseller is named "Site".
		/// </summary>
		private void SendDiskQuotaExceededMail(IProvEngine pe, string from, string to, string cc, string OUName, bool bReseller)
		{
			string s1;
			if (bReseller)
				s1 = "Reseller ";
			else
				s1 = "Site ";
				
			string e = s1 + OUName + " has exceeded its disk quota";
			string encode = pe.GetEncodingTypeForSendmail();
			SendMail sendmail = new SendMail(from, to, "Disk quota exceeded", e, encode);
			sendmail.SetCC(cc);
			sendmail.Send();			
		}

		private void SendMSSQLDiskQuotaExceededMail(IProvEngine pe, string from, string to, string cc, string OUName, bool bReseller)
		{
			string s1;
			if (bReseller)
				s1 = "Reseller ";
			else
				s1 = "Site ";
				
			string e = s1 + OUName + " has exceeded its Microsoft SQL Server 2005 Database size quota";
			string encode = pe.GetEncodingTypeForSendmail();
			SendMail sendmail = new SendMail(from, to, "Microsoft SQL Server 2005 Database size quota exceeded", e, encode);
			sendmail.SetCC(cc);
			sendmail.Send();
		}
		
		/// <summary>
		/// Cached backend object used for disk usage; null until first accessed.
		/// </summary>
		private WebHostingInterface m_RemoteObject;
		/// <summary>
		/// Server host for the remoting URL, written by ProcessSite from the service config just
		/// before each disk usage call.
		/// </summary>
		private string m_servername;
		
		/// <summary>
		/// In appliance mode this creates a local service object; otherwise it creates a remoting
		/// proxy at port 19638 on m_servername. Once created, the object is reused for every later
		/// call, and later changes to m_servername do not create a new one.
		/// </summary>
		protected WebHostingInterface WebHostingBackendServerObj
		{
			get
			{
				if (m_RemoteObject == null)
				{
					if (Minonex.WVH.Constants.APPLIANCE_MODE)
					{
						m_RemoteObject = new WebHostingRemoteService();
					}
					else
					{
						m_RemoteObject = (WebHostingInterface)
										 Activator.GetObject(typeof(WebHostingInterface), "tcp://" + m_servername + ":19638/WebHosting");
					}
				}
				return m_RemoteObject;
			}
		}
		
		/// <summary>
		/// Measures a site's home directory and its mssql folder, mails alerts when either is over
		/// quota, and returns the measured usage. Usage goes under "OrgDiskUsage" (long) and
		/// "OrgMSSQLDBSizeUsage" (double). Any exception is logged and the table built so far is
		/// returned, so callers must check for each key.
		/// </summary>
		private Hashtable ProcessSite(IProvEngine pe, SiteInfo si)
		{
			Hashtable h = new Hashtable();

			long diskQuota;
			string path;
			long totalDiskUsage = 0;
			try
			{
				foreach (VirtualServiceInfo vsi in si.Services)
				{
					if (vsi.Name != "WebHosting")
						continue;

					// Sets m_servername before the backend object is touched. The quota is unboxed
					// as int and then widened to long.
					diskQuota = (int)vsi.VirtualService.config["DiskQuota"];
					path = (string)vsi.VirtualService.config["homedir"];
					m_servername = (string)vsi.VirtualService.config["Server"];
					totalDiskUsage = (long)WebHostingBackendServerObj.GetDiskUsage(path);
					// Hashtable.Add throws on a repeated key, so a second WebHosting service or
					// mssql component ends processing through the catch below.
					h.Add("OrgDiskUsage", totalDiskUsage);
					
					LocalLog.Info("**org=" + si.Site.Name + " homedir=" + path +
								 " DiskQuota=" + diskQuota.ToString()
								 + " DiskUsage=" + totalDiskUsage.ToString());

					if (diskQuota != -1 && totalDiskUsage > diskQuota)
					{
						// Alerts go from the site's admin user name to the reseller's contact
						// address, copied to the site contact; the recipient is "" if the reseller
						// lookup fails.
						string mailfrom = si.Site.AdminUserName;
						string mailcc = si.Site.ContactEmail;
						string mailto;
						try
						{
							ResellerInfo resinfo = pe.GetResellerInfo(si.Site.ParentOUID);
							mailto = resinfo.Reseller.ContactEmail;
						}
						catch
						{
							mailto = "";
						}
						
						SendDiskQuotaExceededMail(pe, mailfrom, mailto, mailcc, si.Site.Name, false);
					}
					
					foreach(VirtualServiceComponentData vscd in vsi.VirtualServiceComponents)
					{
						if (vscd.Name == "mssql")
						{
							long MSSQLDBSize;
							EDictionary config = vscd.config;
							MSSQLDBSize = long.Parse(config["TotalDatabaseSize"].ToString());
							// The database size is measured as the disk usage of an "mssql" folder
							// under the site's home directory.
							double MSSQLDBUsage = WebHostingBackendServerObj.GetDiskUsage(path + @"\mssql");
							h.Add("OrgMSSQLDBSizeUsage", MSSQLDBUsage);
							
							LocalLog.Info("**org=" + si.Site.Name + " homedir=" + path +
									" Microsoft SQL Server 2005 DiskQuota=" + MSSQLDBSize.ToString()
									 + " MS SQL DiskUsage=" + MSSQLDBUsage.ToString());
							
							if (MSSQLDBSize != -1)
							{
								if (MSSQLDBUsage > MSSQLDBSize)
								{
									string mailfrom = si.Site.AdminUserName;
									string mailcc = si.Site.ContactEmail;
									string mailto;
									try
									{
										ResellerInfo resinfo = pe.GetResellerInfo(si.Site.ParentOUID);
										mailto = resinfo.Reseller.ContactEmail;
									}
									catch
									{
										mailto = "";
									}

									SendMSSQLDiskQuotaExceededMail(pe, mailfrom, mailto, mailcc, si.Site.Name, false);
								}
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				LocalLog.Warning("Error getting Diskusage for site: " + si.Site.Name, e);
			}

			return h;
		}
		
		/// <summary>
		/// For each reseller, totals disk and mssql usage over its sites, using ProcessSite, which
		/// also sends per-site alerts, and compares the totals with the reseller quotas. Afterwards
		/// it runs ProcessSite over the list from GetSiteInfoList.
		/// </summary>
		[SvcMethodAttribute(UpdateMode.Full)]
		public void CheckDiskUsage(IProvEngine pe, string arg1, string arg2)
		{
			ResellerInfoList resellerlist = pe.GetResellerInfoList(null);

			foreach(ResellerInfo ri in resellerlist.resellers)
			{
				long MSSQLDiskQuota;
				long DiskQuota;
				GetResellerDiskQuotaConfig(pe, ri.Reseller.OUID, out DiskQuota, out MSSQLDiskQuota);

				LocalLog.Info("**Reseller=" + ri.Reseller.Name + ", ResellerDiskQuota=" + DiskQuota.ToString());
				LocalLog.Info("**Reseller=" + ri.Reseller.Name + ", ResellerMSSQLDiskQuota=" + MSSQLDiskQuota.ToString());
				
				long totalResellerDiskUsage = 0;
				double totalResellerMSSQLDiskUsage = 0;

				SearchObject so = new SearchObject();
				// Limits the site list to sites whose parent is this reseller.
				so.AddComparison("ParentOUID", ri.Reseller.OUID.ID);
				SiteDataList sitedatalist = pe.GetGlobalSiteDataList(so);
				
				foreach(SiteData sd in sitedatalist.sites)
				{
					SiteInfo sinfo;
					sinfo = (SiteInfo)pe.GetSiteInfo(sd.OUID);

					Hashtable diskusagelist = ProcessSite(pe, sinfo);
					if (diskusagelist.ContainsKey("OrgDiskUsage"))
						totalResellerDiskUsage += long.Parse(diskusagelist["OrgDiskUsage"].ToString());
					if (diskusagelist.ContainsKey("OrgMSSQLDBSizeUsage"))
						totalResellerMSSQLDiskUsage += double.Parse(diskusagelist["OrgMSSQLDBSizeUsage"].ToString());
				}

				LocalLog.Info("**Reseller disk usage=" + totalResellerDiskUsage.ToString());
				LocalLog.Info("**Reseller Microsoft SQL Server 2005 disk usage=" + totalResellerMSSQLDiskUsage.ToString());

				// -1 means no finite disk quota was configured for the reseller.
				if (DiskQuota != -1 && totalResellerDiskUsage > DiskQuota)
				{
					LocalLog.Info("**Reseller exceeded the disk quota");	
					string user = ri.Reseller.ContactEmail;
					string cc = ri.Reseller.ContactEmail;
					string alertsto;
					try
					{
						EDictionary configlist = GetOUConfig(ri.Reseller.ParentOUID, "Settings", "None");
						alertsto = (string)configlist["alerts"];
					}
					catch
					{
						alertsto = "";
					}
					SendDiskQuotaExceededMail(pe, user, alertsto, cc, ri.Reseller.Name, true);
				}
				
				if (MSSQLDiskQuota != -1 && totalResellerMSSQLDiskUsage > MSSQLDiskQuota)
				{
					LocalLog.Info("**Reseller exceeded the Microsoft SQL Server 2005 disk quota");
					string user = ri.Reseller.ContactEmail;
					string cc = ri.Reseller.ContactEmail;
					string alertsto;
					try
					{
						EDictionary configlist = GetOUConfig(ri.Reseller.ParentOUID, "Settings", "None");
						alertsto = (string)configlist["alerts"];
					}
					catch
					{
						alertsto = "";
					}
					SendMSSQLDiskQuotaExceededMail(pe, user, alertsto, cc, ri.Reseller.Name, true);
				}
			}
			
			// The tables returned here are discarded, so this pass only logs and sends per-site
			// alerts.
			SiteInfoList sitelist = pe.GetSiteInfoList(null, true);
			for (int i = 0; i < sitelist.sites.Length; i++)
			{
				ProcessSite(pe, sitelist.sites[i]);
			}
		}
		
		/// <summary>
		/// Keeps the base registrations and then subscribes one handler each to the pre- and
		/// post-delete organization events.
		/// </summary>
		public override void RegisterListeners(ITriggerManager triggerManager)
		{
			base.RegisterListeners(triggerManager);
			
			// Example trigger event handling: delete org pre & post events.
			triggerManager.subscribe(new TriggerEvent("PreDeleteOrgEvent"), "dummyservicePreDeleteOrgEvent", new TriggerDelegate(new PreDeleteOrgEventHandler    ("PreDeleteOrgEvent").EventSync));
			
			triggerManager.subscribe(new TriggerEvent("PostDeleteOrgEvent"),"dummyservicePostDeleteOrgEvent", new TriggerDelegate(new PostDeleteOrgEventHandler ("PostDeleteOrgEvent").EventSync));
		}
	}
	
	
	/// <summary>
	/// Trigger handler that only writes an action-log entry when it fires; the name passed in is
	/// exposed through Name.
	/// </summary>
	class PreDeleteOrgEventHandler : ITrigger
    {
		#region IEventHandler Members
		private string name;
        public string Name
        {
            get { return name; }
        }

        public static string _(string str)
        {
            return str;
        }

        public PreDeleteOrgEventHandler(string name)
        {
            this.name = name;
        }
		
		public void EventSync(Object source, TriggerEventArgs args, TriggerResponse response)
        {
            ActionLog.Info(_("MSGID_WVH_A0D3E88"));         
        }

        #endregion
	}
	
	class PostDeleteOrgEventHandler : ITrigger
    {
		#region IEventHandler Members
		private string name;
        public string Name
        {
            get { return name; }
        }

        public static string _(string str)
        {
            return str;
        }

        public PostDeleteOrgEventHandler(string name)
        {
            this.name = name;
        }
		
		public void EventSync(Object source, TriggerEventArgs args, TriggerResponse response)
        {
            ActionLog.Info(_("MSGID_WVH_336D2D0"));         
        }

        #endregion
	}
}
