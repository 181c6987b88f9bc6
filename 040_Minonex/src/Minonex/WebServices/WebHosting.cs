/*
 * Defines the data shapes a hosting web service passes around: reseller quota updates, site
 * creation and update details, site export and import options, and per-site hosting settings.
 * Every type exposes public fields, and each concrete type has a parameterless constructor, the
 * form XmlSerializer needs. WebHosting holds one field per service component, and its
 * ServiceComponents property gathers whichever of them are set. SiteForUpdate carries a WebHosting
 * so that hosting settings travel with the site details. SvcComps and SvcCompInfo are abstract
 * bases that leave the component-specific parts to subclasses.
 */
namespace Minonex.WebServices
{
    using System.Web.Services;
    using System;
    using System.Xml.Serialization;
    using System.Collections;
    using Minonex.Lib.WVH;

    /// <summary>
    /// Quota values are held as strings, not numbers. The constructor sets the contact fields to
    /// null and most quotas to "0", so a caller that fills in only some quotas sends zero for the
    /// rest.
    /// </summary>
    public class ResellerForUpdate 
    {
        /// <summary>
        /// The constructor never assigns Add, so it keeps the int default of 0 until a caller sets
        /// it.
        /// </summary>
        public int Add;
        public string DisplayName;
        public string ContactName;
        public string ShortName;
        public string ContactPhone;
        public string ContactEmail;

        public string Bandwidth;
        public string DiskSpace;
        public string NumberOfUsers;
        public string NumberOfDNSZones;
        public string InstancesOfDNS;
        public string NumberOfSubDomains;
        public string NumberOfInstallationsOfW3Svc;
        public string NumberOfInstallationsOfMSFTPSvc;
        public string NumberOfInstallationsOfPHP;
        public string NumberOfInstallationsOfFrontPage;
        public string NumberOfSQLDSNs;
        public string NumberOfMyODBCDSNs;
        public string NumberOfAccessDSNs;
        public string NumberOfInstallationsOfODBC;
        public string NumberOfInstallationsOfFileManager;
        public string NumberOfInstallationsOfWebalizer;
        public string NumberOfInstallationsOfPerl;
        public string NumberOfInstallationsOfPowerTools;
        public string NumberOfInstallationsOfUrchin;

        public string NumberOfInstallationsOfMySQL;
        public string NumberOfMySQLDatabases;
        public string NumberOfInstallationsOfColdfusion;
        public string TotalDatabasesizeOfMSSQLDatabases;
        public string NumberOfMSSQLDatabases;
        public string NumberOfInstallationsOfMSSQL;
        public string NumberOfInstallationsOfMail;
        public string NumberOfSitesCreated;

        public ResellerForUpdate() : base()
        {
            DisplayName = null;
            ContactName = null;
            ShortName = null;
            ContactPhone = null;
            ContactEmail = null;

            Bandwidth = "0";
            DiskSpace = "0";
            NumberOfUsers = "0";
            NumberOfDNSZones = "0";
            InstancesOfDNS = "0";
            NumberOfSubDomains = "0";
            NumberOfInstallationsOfW3Svc = "0";
            NumberOfInstallationsOfMSFTPSvc = "0";
            NumberOfInstallationsOfPHP = "0";
            NumberOfInstallationsOfFrontPage = "0";
            NumberOfSQLDSNs = "0";
            NumberOfMyODBCDSNs = "0";
            NumberOfAccessDSNs = "0";
            NumberOfInstallationsOfODBC = "0";
            NumberOfInstallationsOfFileManager = "0";
            NumberOfInstallationsOfWebalizer = "0";
            NumberOfInstallationsOfPerl = "0";
            NumberOfInstallationsOfPowerTools = "0";
            NumberOfInstallationsOfUrchin = "0";

            NumberOfInstallationsOfMySQL = "0";
            NumberOfMySQLDatabases = "0";
            NumberOfInstallationsOfColdfusion = "0";
            TotalDatabasesizeOfMSSQLDatabases = "0";
            NumberOfMSSQLDatabases = "0";
            NumberOfInstallationsOfMSSQL = "0";
            NumberOfInstallationsOfMail = "0";
            // This quota starts as an empty string rather than "0", so code that parses these
            // quotas as numbers has to handle empty input here.
            NumberOfSitesCreated = "";
        }
    }

    /// <summary>
    /// The empty constructor leaves the defaults: SiteName, SiteShortName and ExportImportPath are
    /// null, and ConfigOnly and WithAllUsers are false.
    /// </summary>
    public class SiteExportImport
    {
        public string SiteName;
        //site short name
        public string SiteShortName;
        //export | import  path
        public string ExportImportPath;

        public bool ConfigOnly;
        public bool WithAllUsers;

        public SiteExportImport() : base()
        {
        }
    }

    /// <summary>
    /// Nothing is initialised, so every string starts as null and IpBased starts as false until the
    /// caller sets them.
    /// </summary>
    public class Site
    {
        public string DisplayName;
        public string Name;
        public string ShortName;
        public string TemplateName;
        public string ContactEmail;
        public string AdminDisplayName;
        public string AdminUserName;
        public string AdminPassword;
        public string AdminEmail;
        public bool IpBased;     
        public string IpSelection;

        public Site() : base()
        {
        }
    }

    public class SiteForUpdate
    {
        public string DisplayName;
        public string ContactName;
        public string ShortName;
        public string ContactPhone;
        public string ContactEmail;
        public string AdminDisplayName;
        public string AdminUserName;
        public string AdminPassword;
        public string AdminEmail;

        /// <summary>
        /// Stays null unless the caller assigns a WebHosting. Code that reads it must check for
        /// null before using its settings.
        /// </summary>
        public WebHosting webhosting;

        public SiteForUpdate() : base()
        {
        }
    }

    /// <summary>
    /// The constructor stores the component name and version in protected internal fields that
    /// subclasses can read, and it marks the component as enabled. Each subclass supplies its own
    /// Name, Version and Gethashtable.
    /// </summary>
    public abstract class SvcComps
    {
        protected internal string name;
        protected internal string version;
        public bool Enabled;

        public abstract string Name {get;}
        public abstract string Version {get;}
        public SvcComps(string compname, string compversion) 
        {
            this.Enabled = true;
            this.name = compname;
            this.version = compversion;
        }

        /// <summary>
        /// Each subclass builds its own Hashtable, and that subclass decides what the table
        /// contains.
        /// </summary>
        public abstract System.Collections.Hashtable Gethashtable();
    }

    public abstract class SvcCompInfo
    {
        public string Name;
        public string Version;

        /// <summary>
        /// Because SetConfig is protected internal, only subclasses or code in the same assembly
        /// can pass an EDictionary configuration into a component.
        /// </summary>
        protected internal abstract void SetConfig(EDictionary config);

        public SvcCompInfo() : base()
        {
        }
    }

    /// <summary>
    /// Each component field may be null, and a null field means the site does not have that
    /// component.
    /// </summary>
    public class WebHosting 
    {
        protected internal msdns tmp1;

        public bool Enabled;

        //if ip based 
        public bool IsIpbased;

        public bool IPSelection;
        public string ip;
        public int BandwidthQuota;
        public int BillingCycleStartDay;
        public bool BandwidthActionSendMail;
        public bool BandwidthCapped;
        public int DiskQuota;
        public long MaxUsers;

        public msdns _msdns;
        public msftpsvc _msftpsvc;
        public filemanager _filemanager;
        public perl _perl;
        public urchin _urchin;
        public webalizer _webalizer;
        public mysql _mysql;

        public mssql _mssql;
        public coldfusion _coldfusion;
        public w3svc _w3svc;
        public frontpage _frontpage;
        public php _php;
        public odbc _odbc;
        public mail _mail;
        public powertools _powertools;

        /// <summary>
        /// Each read builds a new ArrayList from the component fields that are not null, in the
        /// fixed order the checks below are written. For example, if only _mysql and _mail are set,
        /// the list is [_mysql, _mail], and if no field is set the list is empty. Changing the
        /// returned list does not change the fields. A newly added component field will not appear
        /// in this list unless it gets its own check here.
        /// </summary>
        public ArrayList ServiceComponents
        {
            get
            {
                System.Collections.ArrayList s = new ArrayList();
                
                if(_msdns != null)
                {
                    s.Add(_msdns);
                }
                if(_msftpsvc != null)
                {
                    s.Add(_msftpsvc);
                }
                if(_filemanager != null)
                {
                    s.Add(_filemanager);
                }
                if(_perl != null)
                {
                    s.Add(_perl);
                }
                if(_urchin != null)
                {
                    s.Add(_urchin);
                }
                if(_webalizer != null)
                {
                    s.Add(_webalizer);
                }
                if(_mysql != null)
                {
                    s.Add(_mysql);
                }
                if(_mssql != null)
                {
                    s.Add(_mssql);
                }
                if(_coldfusion != null)
                {
                    s.Add(_coldfusion);
                }
                if(_w3svc != null)
                {
                    s.Add(_w3svc);
                }
                if(_frontpage != null)
                {
                    s.Add(_frontpage);
                }
                if(_php != null)
                {
                    s.Add(_php);
                }
                if(_odbc != null)
                {
                    s.Add(_odbc);
                }
                if(_mail != null)
                {
                    s.Add(_mail);
                }
                if(_powertools != null)
                {
                    s.Add(_powertools);
                }

                return s;
            }
        }
      
        /// <summary>
        /// Sets the starting values for a new hosting record: enabled, not IP-based, no IP
        /// selection, an empty ip, a bandwidth quota of 1024, a billing cycle start day of 0, mail
        /// sent on bandwidth action, bandwidth not capped, a disk quota of 25 and at most 5 users.
        /// All component fields start as null, so ServiceComponents returns an empty list until a
        /// caller sets some of them.
        /// </summary>
        public WebHosting()  : base() 
        {
            this.Enabled = true;
            this.IsIpbased = false;
            this.IPSelection = false;
            this.ip = "";
            this.BandwidthQuota = 1024;
            this.BillingCycleStartDay=0;
            this.BandwidthActionSendMail=true;
            this.BandwidthCapped = false;
            this.DiskQuota = 25;
            this.MaxUsers = 5;
        }
    }
}
