using System;
using System.Collections;
using System.IO;
using Minonex.Lib;

namespace Minonex.Services.w3svc.Backend
{
    // The subdomain and user sites of a web site (what DeleteSubDomain and DestroyW3SVCUser/CleanupUserDirs take
    // down), and the way back from a site's own application pool to its reseller's shared pool.
    public partial class w3svcBackendServer
    {
        /// <summary>
        /// Makes an IIS site for a subdomain of a web site: bound to the subdomain's name and its www. alias on the
        /// site's IP, serving HomeDir as the site's anonymous user in the site's application pool. Hands back the
        /// new site's number as "Index".
        /// </summary>
        public void ProvisionW3SVCsubdomain(ref Hashtable ht)
        {
            string sitename = (string)ht["SiteName"];
            string ip = (string)ht["IPAddress"];
            string homedir = (string)ht["HomeDir"];
            string logdirpath = null;

            chkSysDomainHostParked(ip + ":80:" + sitename, "Site");
            chkSysDomainHostParked(ip + ":80:www." + sitename, "Site");

            int sindex = m_eblib.FindAvailableSiteID(c_servicename, "IIsWebServer");
            string sdindex = sindex.ToString();
            m_eblib.CreateMetaObject(c_w3svcpath, sdindex, "IIsWebServer");
            try
            {
                string wrootdirpath = "IIS://localhost/w3svc/" + sdindex;
                CreateVirtualDirectory(wrootdirpath, "ROOT", true);

                Hashtable siteproperties = new Hashtable();
                FillWebServerProperties(ref ht, ref siteproperties);
                m_eblib.SetMetaProperties(wrootdirpath, siteproperties);

                ArrayList bindings = new ArrayList();
                bindings.Add(ip + ":80:" + sitename);
                bindings.Add(ip + ":80:www." + sitename);
                m_eblib.ArrayList2Bindings(c_servicename, sindex, bindings, "ServerBindings");

                if (Directory.Exists(homedir) == false)
                {
                    m_eblib.CreateDirectory(homedir);
                }
                Hashtable siterootproperties = new Hashtable();
                FillWebServerRootProperties(ref ht, ref siterootproperties);
                m_eblib.SetMetaProperties(wrootdirpath + "/ROOT", siterootproperties);

                SetASPNETMappings(wrootdirpath + "/ROOT", (bool)ht["EnableDotNet"], ht["ASPNetVersion"].ToString(), GetDefaultASPNETVersion());
                SetSSIMappings(wrootdirpath + "/ROOT", (bool)ht["SSI"]);

                logdirpath = (string)ht["IISLogDir"] + "\\W3SVC" + sdindex;
                if (Directory.Exists(logdirpath) == false)
                {
                    Directory.CreateDirectory(logdirpath);
                }
                else
                {
                    logdirpath = null;
                }
                SetSitePermissions(homedir, (string)ht["AnonymousUserName"], null);
            }
            catch (Exception e)
            {
                m_eblib.RemoveMetaObject(c_w3svcpath, sdindex, "IIsWebServer");
                if (logdirpath != null && Directory.Exists(logdirpath))
                {
                    Directory.Delete(logdirpath, true);
                }
                LocalLog.Info("Unable to create the subdomain " + sitename + ": " + e.Message);
                throw new Exception("Unable to create the subdomain " + sitename, e);
            }
            ht["Index"] = sindex;
        }

        /// <summary>
        /// Makes a user's web folder RootDir\inetpub\wwwroot\&lt;user&gt; with a welcome page, serves it as the
        /// virtual directory &lt;user&gt; of the site (SiteIndex) under the user's own anonymous account, links it
        /// as RootDir\Users\&lt;userName&gt;\wwwroot and hands the folder back as "HomeDir".
        /// </summary>
        public void ProvisionW3SVCUser(ref Hashtable ht)
        {
            string rootdir = (string)ht["RootDir"];
            string userName = (string)ht["userName"];
            string anonymoususername = (string)ht["AnonymousUserName"];
            string shortusername = GetUserName(userName);
            string metapath = "IIS://localhost/w3svc/" + ht["SiteIndex"].ToString() + "/ROOT";
            string dirpath = rootdir + "\\inetpub\\wwwroot\\" + shortusername;

            CreateIUserWebSite(anonymoususername, (string)ht["AnonymousUserPassword"], string.Format("Web Visitor : user {0} of site {1}", userName, ht["SiteName"]));
            try
            {
                m_eblib.CreateDirectory(dirpath);
                CreateDefaultPageForUserSite(dirpath + "\\default.htm", (string)ht["SiteName"], (string)ht["CPUrl"]);
                SetUserPermissions(dirpath, userName, anonymoususername, null);

                CreateVirtualDirectory(metapath, shortusername, dirpath, false);
                Hashtable vdirproperties = new Hashtable();
                vdirproperties.Add("accessread", true);
                vdirproperties.Add("AnonymousUserName", anonymoususername);
                vdirproperties.Add("AnonymousUserPass", ht["AnonymousUserPassword"]);
                m_eblib.SetMetaProperties(metapath + "/" + shortusername, vdirproperties);

                m_eblib.CreateLink(rootdir + "\\Users\\" + userName + "\\wwwroot", dirpath);
            }
            catch (Exception e)
            {
                try
                {
                    m_eblib.RemoveMetaObject(metapath, shortusername, "IIsWebVirtualDir");
                }
                catch
                {
                }
                if (Directory.Exists(dirpath))
                {
                    Directory.Delete(dirpath, true);
                }
                DeleteIUserWebSite(anonymoususername);
                throw new Exception("Unable to create the web site of user " + userName + ": " + e.Message, e);
            }
            ht["HomeDir"] = dirpath;
        }

        private bool DoesPoolExists(string poolname)
        {
            foreach (string pool in m_eblib.ListMetaObjects(c_apppoolspath, "IISApplicationPool"))
            {
                if (string.Compare(pool, poolname, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Function to migrate from a dedicated pool to the reseller's shared pool (made when missing, with
        /// its own identity user)
        /// </summary>
        /// <param name="ht">stores the site parameters</param>
        /// <param name="al">stores the site indexes</param>
        /// <returns>name of the shared pool</returns>
        private string ConvertFromDedicatedPoolToSharedPool(ref Hashtable ht, ref ArrayList al)
        {
            string sitename = (string)ht["SiteName"];
            string sharedpoolname = c_sharedpoolprefix + (string)ht["ResellerName"];
            string defaultwebsitepath = "IIS://localhost/w3svc/1/ROOT/" + sitename;
            bool bPoolCreated = false;

            if (DoesPoolExists(sharedpoolname) == false)
            {
                try
                {
                    CreateApplicationPool(sharedpoolname, c_iwamprefix + DateTime.Now.Ticks.ToString(), (string)ht["AnonymousUserPassword"], true);
                    bPoolCreated = true;
                }
                catch
                {
                    throw new Exception(_("MSGID_WVH_12B2FF7F"));
                }
            }

            try
            {
                for (int i = 0; i < al.Count; i++)
                {
                    m_eblib.SetProperty("IIS://localhost/w3svc/" + (string)al[i] + "/ROOT", "AppPoolId", sharedpoolname);
                }
                m_eblib.SetProperty(defaultwebsitepath, "AppPoolId", sharedpoolname);
            }
            catch
            {
                for (int i = 0; i < al.Count; i++)
                {
                    m_eblib.SetProperty("IIS://localhost/w3svc/" + (string)al[i] + "/ROOT", "AppPoolId", sitename);
                }
                m_eblib.SetProperty(defaultwebsitepath, "AppPoolId", sitename);
                if (bPoolCreated)
                {
                    DeleteApplicationPool(sharedpoolname, true);
                }
                throw new Exception(_("MSGID_WVH_12B2FF7F"));
            }

            // the dedicated pool ran as the site's anonymous user, which stays
            DeleteApplicationPool(sitename, false);
            return sharedpoolname;
        }
    }
}
