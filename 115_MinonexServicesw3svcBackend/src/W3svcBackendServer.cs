using System;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using System.DirectoryServices;
using Minonex.Lib;
namespace Minonex.Services.w3svc.Backend
{
    /// <summary>
    /// Remoting backend for the IIS web service
    /// </summary>
    public partial class w3svcBackendServer : MarshalByRefObject, w3svcRemotingInterface
    {
        /// <summary>
        /// Service name passed to the helper when allocating site indexes, writing ServerBindings
        /// and starting or stopping a site instance.
        /// </summary>
        private const string c_servicename = "w3svc";
        /// <summary>
        /// Metabase root of all web sites; site nodes are its children, named by numeric index.
        /// </summary>
        private const string c_w3svcpath = "IIS://localhost/w3svc";
        /// <summary>
        /// ROOT of site 1. ProvisionW3SVC creates a virtual directory here named after each new
        /// site, used as the preview link.
        /// </summary>
        private const string c_defaultwebsitepath = "IIS://localhost/w3svc/1/ROOT";
        /// <summary>
        /// Parent node of all application pools; a pool's own path is this value plus "/" plus the
        /// pool name.
        /// </summary>
        private const string c_apppoolspath = "IIS://localhost/w3svc/AppPools";
        /// <summary>
        /// Account flag for a normal user account. It is summed with the next flag, which equals a
        /// bitwise OR because the two bits differ: 0x0200 + 0x10000 = 0x10200.
        /// </summary>
        private const int UF_NORMAL_ACCOUNT = 0x0200;
        /// <summary>
        /// Account flag that keeps the password from expiring; used for pool identities and
        /// anonymous site users.
        /// </summary>
        private const int UF_DONT_EXPIRE_PASSWD = 0x10000;
        /// <summary>
        /// Prefix of a reseller's shared pool name. Reseller "r1" gives "SHARED_POOL_r1".
        /// </summary>
        private const string c_sharedpoolprefix = "SHARED_POOL_";
        /// <summary>
        /// Token for the IIS help directory in custom error file paths. SetCustomErrorFile expands
        /// it to GetCustomErrorsDir() and GetCustomError turns that directory back into it.
        /// </summary>
        private const string c_systempath = @"[System Path]\";
        /// <summary>
        /// Prefix of generated identity user names for shared pools; DateTime ticks follow it to
        /// make the name unique.
        /// </summary>
        private const string c_iwamprefix = "P#";
        /// <summary>
        /// Single helper instance created by the constructor. Nearly every metabase, user, group
        /// and file operation in the class goes through it.
        /// </summary>
        private  MinonexBackendLib.MinonexServiceBackend m_eblib;

        /// <summary>
        /// A function to get a domain controller
        /// </summary>
        [System.Runtime.InteropServices.DllImport("netapi32.dll",
            CharSet = System.Runtime.InteropServices.CharSet.Auto,
            SetLastError = true)]
        public static extern int NetGetAnyDCName(
        string servername,
        string domainname,
        out IntPtr bufptr);

        /// <summary>
        ///  A function to free pointer
        /// </summary>
        /// <param name="bufptr"></param>
        /// <returns></returns>

        [System.Runtime.InteropServices.DllImport("netapi32.dll",
            CharSet = System.Runtime.InteropServices.CharSet.Auto,
            SetLastError = true)]
        public static extern int NetApiBufferFree(
        IntPtr bufptr);

        /// <summary>
        /// Constructor of the class
        /// </summary>
        public w3svcBackendServer()
        {
            // The helper must exist before any other member runs, because most of them use it
            // without a null check.
            m_eblib = new MinonexBackendLib.MinonexServiceBackend();
        }

        /// <summary>
        /// Returns the logon server's host name. It uses the LOGONSERVER variable when set, so
        /// "\\DC01" becomes "DC01" after the leading backslashes are trimmed. When the variable is
        /// unset, GetEnvironmentVariable returns null and the domain controller is looked up in
        /// netapi32 instead.
        /// </summary>
        private string GetLogonServer()
        {
            string logonServer = "";
            try
            {
                logonServer = System.Environment.GetEnvironmentVariable("LOGONSERVER");
            }
            catch (Exception e)
            {
                throw new Exception(_("MSGID_WVH_BDB2E26"), e);
            }
            if (logonServer != null)
            {
                return logonServer.TrimStart('\\');
            }
            IntPtr pPDC;
            int result;

            try
            {
                // Get the domain controller for the join domain
                result = NetGetAnyDCName("", System.Environment.ExpandEnvironmentVariables("%USERDOMAIN%"), out pPDC);

                // Throw an exception in case of an error  
                if (result != 0)
                {
                    throw new Exception("Failed to get domain controller's name. Please login to the hosting server as domain administrator and restart ensimremoteservice.");
                }

                // The string is copied out of the unmanaged buffer before NetApiBufferFree
                // releases it. The name comes back as "\\host", so Substring(2) drops the two
                // leading backslashes.
                string sPDC = System.Runtime.InteropServices.Marshal.PtrToStringAuto(pPDC);
                NetApiBufferFree(pPDC);
                logonServer = sPDC.Substring(2);
            }
            catch (Exception exp)
            {
                throw exp;
            }

            return logonServer;
        }

        private string UserNameToFQUN(string UserName)
        {
            return System.Environment.GetEnvironmentVariable("USERDOMAIN") + "\\" + UserName;
        }

        private string FQUNToUserName(string FQUN)
        {
            string[] FQUNArray = FQUN.Split('\\');
            return FQUNArray[1];
        }

        /// <summary>
        /// Function to create the application pool
        /// </summary>
        /// <param name="poolname">AppPool Name</param>
        /// <param name="poolidentityuser">AppPool identity user</param>
        /// <param name="poolidentitypassword">Identity password</param>
        /// <param name="bcreatepoolidentity">Bool to indicate the creation of poolidentityuser</param>
        private void CreateApplicationPool(string poolname, string poolidentityuser, string poolidentitypassword, bool bcreatepoolidentity)
        {
            // The steps run in this order: optional identity user, IIS_WPG membership, pool node,
            // pool properties. Each failure undoes the earlier steps before it throws.
            string strapppoolpath;
            Hashtable ht;

            // Becomes true only when this call created the identity user, so cleanup never deletes
            // an account that existed before, such as a site's anonymous user reused as a
            // dedicated pool identity.
            bool bDeleteIdentityUser = false;

            if (bcreatepoolidentity == true)
            {
                try
                {
                    // Creates the identity with a non-expiring password and a description naming
                    // the pool.
                    m_eblib.CreateUser(poolidentityuser, poolidentitypassword, "Application pool identity for pool : " + poolname, (UF_NORMAL_ACCOUNT + UF_DONT_EXPIRE_PASSWD));
                    m_eblib.AddUserToGroup(poolidentityuser, "WVH_ANON_USERS_GROUP");
                    bDeleteIdentityUser = true;
                }
                catch
                {
                    throw new Exception("Unable to create pool identity user");
                }
            }

            try
            {
                // Runs whether or not the user was created here. The pool identity must belong to
                // IIS_WPG, the IIS worker process group.
                m_eblib.AddUserToGroup(poolidentityuser, "IIS_WPG");

            }
            catch
            {
                if (bDeleteIdentityUser == true)
                {
                    m_eblib.DeleteUser(poolidentityuser);
                }
                LocalLog.Info(_("MSGID_WVH_285609FE"));
                throw new Exception(_("MSGID_WVH_285609FE"));
            }


            try
            {
                // Creates the pool node under c_apppoolspath. If this fails, only the user created
                // above is rolled back.
                m_eblib.CreateMetaObject(c_apppoolspath, poolname, "IISApplicationPool");
            }
            catch
            {
                if (bDeleteIdentityUser == true)
                {
                    m_eblib.DeleteUser(poolidentityuser);
                }
                LocalLog.Info(_("MSGID_WVH_1E4334F3"));
                throw new Exception(_("MSGID_WVH_1E4334F3"));
            }

            // Built the same way as c_apppoolspath + "/" + poolname.
            strapppoolpath = "IIS://localhost/w3svc/AppPools/" + poolname;

            ht = new Hashtable();
            // The pool starts automatically and runs one worker process. Identity type 3 means the
            // identity is the account given in WAMUserName and WAMUserPass;
            // GetApplicationPoolProperties reads 3 back the same way.
            ht.Add("AppPoolAutoStart", true);
            ht.Add("MaxProcesses", 1);
            ht.Add("AppPoolIdentityType", 3);
            ht.Add("WAMUserName", poolidentityuser);
            ht.Add("WAMUserPass", poolidentitypassword);

            try
            {
                // If the properties fail to write, the pool node created above is removed first
                // and then the identity user, which reverses the order of creation.
                m_eblib.SetMetaProperties(strapppoolpath, ht);
            }
            catch
            {
                m_eblib.RemoveMetaObject(c_apppoolspath, poolname, "IISApplicationPool");
                if (bDeleteIdentityUser == true)
                {
                    m_eblib.DeleteUser(poolidentityuser);
                }
                LocalLog.Info(_("MSGID_WVH_1827FB5D"));
                throw new Exception(_("MSGID_WVH_1827FB5D"));
            }
        }

        public void CreateDefaultPageForSite(string path, string sitename, string cpurl)
        {

            // Registry.GetValue returns the default "" when only the value is missing, and null
            // when the key is missing; ToString then throws on null. The value is joined directly
            // with "Site\...", so it must end with a backslash.
            string sourcepath = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Minonex\\WEBppliance", "InstallPath", "").ToString();

            // "D:\w\site\" and "D:\w\site" both become "D:\w\site", so each later path contains
            // exactly one separator.
            string homepath = path.TrimEnd('\\');  //Strip off trailing slash

            //Create images directory
            string imgpath = homepath + "\\images";
            // CreateDirectory does nothing if the folder already exists. Copies pass overwrite
            // true, so running this again replaces earlier files.
            Directory.CreateDirectory(imgpath);

            //Copy the images to the docroot
            File.Copy(sourcepath + @"Site\images\Box.jpg", imgpath + @"\Box.jpg", true);
            File.Copy(sourcepath + @"Site\images\head_tile.jpg", imgpath + @"\head_tile.jpg", true);
            File.Copy(sourcepath + @"Site\images\logo_ppcp.gif", imgpath + @"\logo_ppcp.gif", true);
            File.Copy(sourcepath + @"Site\images\parallels.but.gif", imgpath + @"\parallels.but.gif", true);
            File.Copy(sourcepath + @"Site\images\parallels.logo.gif", imgpath + @"\parallels.logo.gif", true);

            // The template goes to a temporary copy that is read while default.htm is written as a
            // separate file.
            File.Copy(sourcepath + @"Site\default.html", homepath + @"\default.htm.tmp", true);

            StreamReader strreader = new StreamReader(homepath + @"\default.htm.tmp");
            StreamWriter strwriter = new StreamWriter(homepath + @"\default.htm");

            string readline = "";
            string writeline = "";
            while ((readline = strreader.ReadLine()) != null)
            {
                writeline = readline.Replace("[domain]", sitename);
                writeline = writeline.Replace("[adminurl]", "https://" + cpurl);
                strwriter.WriteLine(writeline);

            }

            // Both streams are closed before the delete, because the open reader would keep the
            // temporary file locked.
            strreader.Close();
            strwriter.Close();

            File.Delete(homepath + @"\default.htm.tmp");
        }

        /// <summary>
        /// Writes a fixed HTML welcome page to the file named by path itself, not into a directory,
        /// and overwrites any existing file. When GetServerFQDN returns a value, cpurl is replaced
        /// by "&lt;FQDN&gt;/admin" before it is placed in the links.
        /// </summary>
        public void OldCreateDefaultPageForSite(string path, string sitename, string cpurl)
        {
            if (GetServerFQDN() != null)
            {
                cpurl = GetServerFQDN() + "/admin";
            }

            // The page has a site owner section, a user account section and a general help
            // section. Only the sitename and cpurl values vary.
            StreamWriter sw = new StreamWriter(path);

            sw.WriteLine("<!doctype HTML public \"-//W3C//DTD HTML 4.0 Frameset//EN\">");
            sw.WriteLine("<html><head><title>DefaultHomePage</title>");
            sw.WriteLine("<meta http-equiv=content-type content=\"text/html; charset=windows-1252\">");
            sw.WriteLine("<meta name=generator-major-version content=0.1>");
            sw.WriteLine("<meta name=generator-minor-version content=1>");
            sw.WriteLine("<meta name=filetype content=kadov>");
            sw.WriteLine("<meta name=filetype-version content=1>");
            sw.WriteLine("<meta name=page-count content=1>");
            sw.WriteLine("<meta name=layout-height content=1851>");
            sw.WriteLine("<meta name=layout-width content=504>");
            sw.WriteLine("</head>");
            sw.WriteLine("<body bgcolor=\"#FFFFFF\">");
            sw.WriteLine("<p><font color=\"#003366\"><b><font face=\"Arial, Helvetica, sans-serif\" size=4>Welcome to " + sitename + "!</font></b></font> </p>");
            sw.WriteLine("<p align=\"left\"><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2 color=\"#003366\">This is a place-holder for the " + sitename + " home page. </font></p>");
            sw.WriteLine("<p><font size=3 face=\"Verdana, Arial, Helvetica, sans-serif\"><b><font color=\"#003366\" face=\"Arial, Helvetica, sans-serif\"><br>");
            sw.WriteLine("If you are the domain owner:</font></b></font></p>");
            sw.WriteLine("<blockquote>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2><a href=\"https://" + cpurl + "\" target=\"_blank\">Log in to the Site Administrator interface</a> to start managing this site (you might want to bookmark this link).</font></p>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>Through the Site Administrator interface you can:</font></p>");
            sw.WriteLine("<ul><li><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>Set up your site's security and view your site's traffic reports</font></li>");
            sw.WriteLine("<li><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>Manage your site's user accounts</font></li>");
            sw.WriteLine("<li><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>Set up your site's email services (if enabled for your site)</font></li></ul>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=3 color=\"#003366\">");
            sw.WriteLine("<font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2 color=\"#000000\">After you log in, be sure to visit the <b>online Help quick-start guide</b>. It will help you get up and running in no time!</font> <font face=\"Arial, Helvetica, sans-serif\"></font></font></p>");
            sw.WriteLine("</blockquote>");

            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=3 color=\"#003366\"><b><font face=\"Arial, Helvetica, sans-serif\"><br>");
            sw.WriteLine("If you are a user account holder:</font></b></font></p>");
            sw.WriteLine("<blockquote>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>");
            sw.WriteLine("<a href=\"https://" + cpurl + "\" target=\"_blank\">Log in to the User Administrator interface</a> to start managing your account (you might want to bookmark this link).</font></p>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>Through the User Administrator interface you can:</font></p>");
            sw.WriteLine("<ul><li><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>View or change your account information</font></li>");
            sw.WriteLine("<li><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>Send and receive email messages (if enabled for your site)</font><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>");
            sw.WriteLine("</font></li></ul>");
            sw.WriteLine("</blockquote>");

            sw.WriteLine("<hr style=\"float: aligncenter; width: 50%;\"\talign=center width=66%>");

            sw.WriteLine("<p><strong style=\"font-weight: bold;\"><b><font face=\"Arial, Helvetica, sans-serif\" size=3 color=\"#003366\"><a name=Create></a>About Web</font></b></strong><b><strong><font face=\"Arial, Helvetica, sans-serif\" size=3 color=\"#003366\"> sites </font></strong></b></p>");
            sw.WriteLine("<blockquote>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>Web sites are servers connected to the Internet. On Web sites, you can publish Web pages in a format called HTML (Hyper Text Markup Language). Anyone with a computer connected to the Internet can view Web pages using programs called a browsers, such as Microsoft Internet Explorer or AOL/Netscape Navigator. You can also use Web sites to send and receive email over the Internet.</font></p>");
            sw.WriteLine("</blockquote>");
            sw.WriteLine("<p><strong style=\"font-weight: bold;\"><b><font face=\"Arial, Helvetica, sans-serif\" size=3 color=\"#003366\">Creating and publishing Web pages</font></b></strong></p>");
            sw.WriteLine("<blockquote>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>The easiest way to create a Web page is to use a Web authoring-tool, also called an HTML-authoring tool. Some of the more common authoring tools are <a href=\"http://wp.netscape.com/communicator/composer/v4.0/index.html\" target=_blank style=\"font-size: 10pt;\">Composer</a>, which is free and available from Netscape, <a href=\"http://www.microsoft.com/frontpage/\" target=_blank style=\"font-size: 10pt;\">FrontPage</a>, which is available for purchase from Microsoft, and <a href=\"http://www.macromedia.com/software/dreamweaver/\" target=_blank style=\"font-size: 10pt;\">Dreamweaver</a>, which is available for purchase from Macromedia. <span class=expandtext>These tools write the HTML code for you as you compose your page. Using them is similar to using a word processor such as Microsoft Word. </span></font></p>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2><span class=expandtext>");
            sw.WriteLine("As an alternative, you can create Web pages by writing the HTML code yourself in a text editor program such as Notepad. </span>Pointers to learning HTML include <a href=\"http://www.mcli.dist.maricopa.edu/tut/\" target=_blank>Writing HTML: A tutorial for creating Web pages</a>, <a href=\"http://hotwired.lycos.com/webmonkey/\" target=_blank>Web Monkey</a>, <a href=\"http://builder.com.com/\" target=_blank>CNET Web Builder</a>, <a href=\"http://htmlgoodies.earthweb.com/\" target=_blank>HTML Goodies</a>, <a href=\"http://info.med.yale.edu/caim/manual/contents.html\" target=_blank>Yale Web Style Guide</a>, and <a href=\"http://www.w3.org/MarkUp/\" target=_blank>W3C HTML Homepage</a>.</font></p>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>If you own this domain, <a href=\"https://" + cpurl + "\">log in to the Site Administrator interface</a>, then go to the Quick-start guide in the online Help for more information about publishing Web pages to your site.</font><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2><br></font></p>");
            sw.WriteLine("</blockquote>");
            sw.WriteLine("</body></html>");
            sw.Close();
        }

        /// <summary>
        /// Reads ServerIP from the product's HKLM key. OpenSubKey returns null for a missing key,
        /// so both the key and the value must exist or a NullReferenceException follows.
        /// </summary>
        public string GetIPAddress()
        {
            RegistryKey rootkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Minonex\WEBppliance\");
            string ipaddr = rootkey.GetValue("ServerIP").ToString();
            rootkey.Close();
            return ipaddr;
        }

        /// <summary>
        /// Same pattern as GetIPAddress, for the ServerFQDN value. Both the key and the value must
        /// be present.
        /// </summary>
        public string GetServerFQDN()
        {
            RegistryKey rootkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Minonex\WEBppliance\");
            string serverFQDN = rootkey.GetValue("ServerFQDN").ToString();
            rootkey.Close();
            return serverFQDN;
        }

        /// <summary>
        /// Builds a site's content tree. It first creates wwwroot, CustomErrorFiles, Scripts and
        /// Images under homedir, then fills homedir with content, then creates the Images and
        /// Scripts virtual directories under the site's ROOT. A failure after the folders exist
        /// deletes all of homedir.
        /// </summary>
        private void ConfigureSite(string homedir, string sitename, string cpurl, string index, string reseller)
        {
            // The helper receives all four paths at once; only the values are folders, under
            // homedir.
            Hashtable htdirlist = new Hashtable();

            htdirlist.Add("wwwroot", homedir);
            htdirlist.Add("customerr", homedir + "\\CustomErrorFiles");
            htdirlist.Add("scripts", homedir + "\\Scripts");
            htdirlist.Add("images", homedir + "\\Images");

            //Create the directory structure for the virtual domain
            try
            {
                m_eblib.CreateDirectories(htdirlist);
            }
            catch
            {
                LocalLog.Info(_("MSGID_WVH_649534E"));
                throw new Exception(_("MSGID_WVH_649534E"));
            }

            // Two layers: the inner catch turns any registry or copy failure into the template
            // page fallback. The outer catch runs only when that fallback also throws.
            try
            {
                try
                {
                    //Get the application root page
                    RegistryKey rkey = null;
                    string apppath = null;
                    // An empty exclude list means only reparse points are skipped during the copy.
                    string[] s1 = new string[] { };

                    rkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Minonex\WEBppliance");
                    // A missing key leaves rkey null and a non-string value fails the cast. Both
                    // throw into the inner catch and fall back to the template page.
                    apppath = (string)rkey.GetValue("DefaultPagePath");
                    rkey.Close();
                    rkey = null;

                    // With no content source configured, the template page from the install tree
                    // is used.
                    if (apppath == null || apppath.Length == 0)
                    {
                        CreateDefaultPageForSite(homedir, sitename, cpurl);
                    }
                    else
                    {
                        //Check to see if a reseller specific directory exists
                        bool test = m_eblib.ExistsDir(apppath + @"\" + reseller);

                        // With apppath "D:\pages" and reseller "r1", "D:\pages\r1" is copied when
                        // it exists, otherwise "D:\pages\ISP".
                        if (test == true)  //The reseller exists, use that path
                        {
                            RecursiveDirectoryCopy(apppath + @"\" + reseller, homedir, s1);
                        }
                        else //Use the root directory with files copied to isp
                        {
                            RecursiveDirectoryCopy(apppath + @"\ISP", homedir, s1);
                        }
                    }
                }
                catch
                {
                    // Fallback for any failure while reading the registry or copying the reseller
                    // content.
                    CreateDefaultPageForSite(homedir, sitename, cpurl);
                }
            }
            catch
            {
                LocalLog.Info(_("MSGID_WVH_649534E"));
                // Removes the whole home directory, including the folders created above, before
                // the error is reported.
                Directory.Delete(homedir, true);
                throw new Exception(_("MSGID_WVH_649534E"));
            }

            try
            {
                string path = "IIS://localhost/w3svc/" + index + "/ROOT";

                // Images is a plain virtual directory. Scripts is also made an application.
                CreateVirtualDirectory(path, "Images", homedir + "\\Images", false);
                CreateVirtualDirectory(path, "Scripts", homedir + "\\Scripts", true);
            }
            catch
            {
                // Physical folders are removed here; metabase nodes already created are left to
                // the caller's own cleanup.
                Directory.Delete(homedir, true);
                LocalLog.Info(_("MSGID_WVH_12724567"));
                throw new Exception(_("MSGID_WVH_12724567"));
            }
        }

        /// <summary>
        /// A recursive function to copy the file and diectories into specified directory 
        /// </summary>
        /// <param name="srcdir">source path</param>
        /// <param name="destdir">destination path</param>
        /// <param name="excludelist">list to chk the exception directories</param>
        private void RecursiveDirectoryCopy(string srcdir, string destdir, string[] excludelist)
        {
            // Creata destination directory
            if (!Directory.Exists(destdir))
            {
                // Creates the destination and any missing parents, so one call can copy into a
                // path that does not exist yet.
                Directory.CreateDirectory(destdir);
            }
            DirectoryInfo dir = new DirectoryInfo(srcdir);
            // Files at this level are copied first with overwrite, then each subfolder is handled
            // by recursion into the matching destination subfolder.
            FileInfo[] files = dir.GetFiles();

            //Copy all the files
            foreach (FileInfo file in files)
            {
                string temppath = System.IO.Path.Combine(destdir, file.Name);

                // The check uses the source's full path, so exclude entries must be full source
                // paths, not names.
                if (_ShouldCopy(file.FullName, excludelist))
                {
                    file.CopyTo(temppath, true);
                }
            }
            // Copy the Directories
            files = null;
            DirectoryInfo[] subdirs = dir.GetDirectories();

            foreach (DirectoryInfo subdir in subdirs)
            {
                string temppath = System.IO.Path.Combine(destdir, subdir.Name);

                // A subfolder that is a reparse point is neither copied nor entered, so linked
                // folders are not followed.
                if (_ShouldCopy(subdir.FullName, excludelist))
                {
                    RecursiveDirectoryCopy(subdir.FullName, temppath, excludelist);
                }
            }
            subdirs = null;
            dir = null;
        }

        /// <summary>
        /// A function to check the exception files and symbolic linked files
        /// </summary>
        /// <param name="path">full path to chk exception files</param>
        /// <param name="excludelist">stores items to be excluded</param>
        /// <returns>whether the item should be copied</returns>
        private bool _ShouldCopy(string path, string[] excludelist)
        {
            // Any item carrying the reparse point attribute, such as a symbolic link or junction,
            // is skipped before the exclude list is consulted.
            if ((File.GetAttributes(path) & FileAttributes.ReparsePoint) != 0)
            {
                //Ignore symbolic links
                return false;
            }
            // A null list is allowed and excludes nothing beyond reparse points.
            if (excludelist != null)
            {
                foreach (string item in excludelist)
                {
                    // Only whole-path matches count, ignoring case. Excluding "C:\src\logs" skips
                    // that folder but still copies "C:\src\logs2".
                    if (String.Compare(path, item, true) == 0)
                    {
                        //List of items to be excluded while copying
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Function to remove the application pool
        /// </summary>
        /// <param name="poolname">AppPool name</param>
        /// <param name="bdeletepoolidentity">To find weather identityuser is to be deleted</param>
        private void DeleteApplicationPool(string poolname, bool bdeletepoolidentity)
        {
            // Every step sits in one try with an empty catch, so cleanup callers can run it
            // without being stopped by errors. The first failing step silently skips the rest.
            try
            {
                string strapppoolpath;
                strapppoolpath = "IIS://localhost/w3svc/AppPools/" + poolname;

                // The identity name is read before the pool node is removed, because it is stored
                // on that node.
                string poolidentityuser = (string)m_eblib.GetProperty(strapppoolpath, "WAMUserName");
                m_eblib.RemoveMetaObject(c_apppoolspath, poolname, "IISApplicationPool");
                // The identity always leaves IIS_WPG. The account itself is deleted only when
                // bdeletepoolidentity is true.
                m_eblib.DeleteUserFromGroup(poolidentityuser, "IIS_WPG");
                if (bdeletepoolidentity == true)
                {
                    m_eblib.DeleteUser(poolidentityuser);
                }
            }
            catch
            {
            }
        }

        private bool IsPoolEmpty(string poolname)
        {
            return true;
        }

        /// <summary>
        /// Function to fill the properties of the web server
        /// </summary>
        /// <param name="ht">Stores properties read-only</param>
        /// <param name="siteproperties">Stores the server properties </param>
        private void FillWebServerProperties(ref Hashtable ht, ref Hashtable siteproperties)
        {
            // Maps caller keys to site-level metabase property names. Value-type keys (SiteLogs,
            // EnableBWQuota and BandwidthQuota when enabled) must be present or unboxing throws.
            // Hashtable.Add throws if siteproperties already holds any of these names.
            siteproperties.Add("ServerComment", (string)ht["SiteName"]);
            siteproperties.Add("LogFileDirectory", ht["IISLogDir"]);
            siteproperties.Add("connectiontimeout", ht["Timeout"]);
            siteproperties.Add("serversize", ht["Hits"]);
            siteproperties.Add("maxconnections", ht["MaxConnections"]);
            siteproperties.Add("enablereversedns", ht["ReverseDNS"]);
            // The bool becomes the integer the logtype property expects: true gives 1, false gives
            // 0.
            siteproperties.Add("logtype", ((bool)ht["SiteLogs"]) ? 1 : 0);
            // The log format name is turned into its log module id by the helper.
            siteproperties.Add("LogPluginClsid", m_eblib.GetLogModuleID((string)ht["LogType"], false));
            siteproperties.Add("LogFilePeriod", 1);
            // Fixed logging settings for every new site. The truncate size is 19 × 1,048,576 =
            // 19,922,944 bytes.
            siteproperties.Add("LogFileTruncateSize", 19922944);
            siteproperties.Add("LogFileLocaltimeRollover", 0);
            siteproperties.Add("LogExtFileReferer", true);
            siteproperties.Add("LogExtFileBytesSent", true);
            siteproperties.Add("LogExtFileBytesRecv", true);

            if ((bool)ht["EnableBWQuota"])
            {
                // The quota is scaled by 1024; 512 gives 524,288. The product is unchecked int
                // arithmetic, so a quota above 2,097,151 overflows (2,097,152 × 1024 = 2^31).
                siteproperties.Add("maxbandwidth", (int)ht["BandwidthQuota"] * 1024);
            }
            else
            {
                // -1 is written when the quota is disabled.
                siteproperties.Add("maxbandwidth", -1);
            }
        }

        /// <summary>
        /// Maps caller keys to ROOT virtual directory properties. DocEnableDefault,
        /// DocEnableFooter, the IISPerm keys, IISPermExec and IsNASbased must be present, and
        /// AppPoolId must already be set by the caller.
        /// </summary>
        private void FillWebServerRootProperties(ref Hashtable ht, ref Hashtable siterootproperties)
        {
            siterootproperties.Add("path", ht["HomeDir"]);
            siterootproperties.Add("enabledefaultdoc", ht["DocEnableDefault"]);
            // DefaultDoc is written only when default documents are enabled; otherwise the node
            // keeps whatever value it inherits or already has.
            if ((bool)ht["DocEnableDefault"])
            {
                siterootproperties.Add("DefaultDoc", ht["DefaultDocument"]);
            }
            siterootproperties.Add("enabledocfooter", ht["DocEnableFooter"]);
            if ((bool)ht["DocEnableFooter"])
            {

                // HomeDir "D:\w\site" and DocFooterFile "foot.htm" give "FILE:D:\w\site\foot.htm".
                // A null or empty file name leaves the footer unset even though enabledocfooter is
                // true.
                if (ht["DocFooterFile"] != null && ((string)ht["DocFooterFile"]).Length != 0)
                {
                    siterootproperties.Add("defaultdocfooter", "FILE:" + (string)ht["HomeDir"] + "\\" + (string)ht["DocFooterFile"]);
                }
            }

            siterootproperties.Add("accessread", (bool)ht["IISPermRead"]);
            siterootproperties.Add("accesswrite", (bool)ht["IISPermWrite"]);
            siterootproperties.Add("AppPoolId", ht["AppPoolId"]);
            siterootproperties.Add("AnonymousUserName", ht["AnonymousUserName"]);
            siterootproperties.Add("AnonymousUserPass", ht["AnonymousUserPassword"]);

            // IISPermExec 0 allows neither scripts nor executables, 1 allows scripts only, and 2
            // allows both. Any other non-zero value acts like 1.
            int accesspermission = (int)ht["IISPermExec"];
            siterootproperties.Add("accessscript", (accesspermission == 0) ? false : true);
            siterootproperties.Add("accessexecute", (accesspermission == 2) ? true : false);
            siterootproperties.Add("EnableDirBrowsing", (bool)ht["IISPermDirectoryBrowsing"]);
            // AuthFlags bits are 1 anonymous, 2 basic and 4 integrated Windows. NAS-based sites
            // get 3 (anonymous plus basic); others get 5 (anonymous plus integrated).
            Boolean IsNasBased = (bool)ht["IsNASbased"];
            if (IsNasBased)
            {
                siterootproperties.Add("AuthFlags", 3);
            }
            else
            {
                siterootproperties.Add("AuthFlags", 5);
            }
        }

        /// <summary>
        /// create WebSite Anonymous user
        /// </summary>
        /// <param name="AnonymousUserName"></param>
        /// <param name="AnonymousUserPassword"></param>
        /// <param name="description"></param>
        private void CreateIUserWebSite(string AnonymousUserName, string AnonymousUserPassword, string description)
        {
            // Creates the anonymous user, then grants two rights one at a time. Each failure
            // undoes the earlier steps, so an exception leaves no partial account. A failed create
            // throws an exception without a message after logging.
            try
            {
                m_eblib.CreateUser(AnonymousUserName, AnonymousUserPassword, description, (UF_NORMAL_ACCOUNT + UF_DONT_EXPIRE_PASSWD));
            }
            catch
            {
                LocalLog.Info(_("MSGID_WVH_25316057"));
                throw new Exception();
            }

            // SetRight returns 0 on success. On failure only the account needs deleting, since no
            // right has been granted yet.
            long ret = m_eblib.SetRight(AnonymousUserName, "SeAssignPrimaryTokenPrivilege", true);
            if (ret != 0)
            {
                m_eblib.DeleteUser(AnonymousUserName);
                LocalLog.Info("Unable to set SeAssignPrimaryTokenPrivilege privilege");
                throw new Exception(_("MSGID_WVH_1F67A462"));
            }

            ret = m_eblib.SetRight(AnonymousUserName, "SeIncreaseQuotaPrivilege", true);
            if (ret != 0)
            {
                LocalLog.Info("Unable to set SeIncreaseQuotaPrivilege privilege");
                // Revokes the first right before deleting the account, which reverses the order in
                // which they were granted.
                m_eblib.SetRight(AnonymousUserName, "SeAssignPrimaryTokenPrivilege", false);
                m_eblib.DeleteUser(AnonymousUserName);
                throw new Exception(_("MSGID_WVH_1E08115E"));
            }
        }

        /// <summary>
        /// delete WebSite Anonymous user
        /// </summary>
        /// <param name="AnonymousUserName"></param>
        private void DeleteIUserWebSite(string AnonymousUserName)
        {
            // Revokes both rights and then deletes the account. The results of SetRight are
            // ignored, so a missing right does not stop the deletion.
            m_eblib.SetRight(AnonymousUserName, "SeAssignPrimaryTokenPrivilege", false);
            m_eblib.SetRight(AnonymousUserName, "SeIncreaseQuotaPrivilege", false);
            m_eblib.DeleteUser(AnonymousUserName);
        }

        /// <summary>
        /// Returns the install folder of the server's default ASP.NET version in two steps: RootVer
        /// names the version subkey, and that subkey's Path value holds the folder. Any failure,
        /// such as a missing key making OpenSubKey return null, yields the fixed %WINDIR% path
        /// instead.
        /// </summary>
        private string GetaspnetPath()
        {

            RegistryKey rootkey = null;
            try
            {
                rootkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\ASP.NET");
                string dotrootver = (string)rootkey.GetValue("RootVer");
                rootkey.Close();
                rootkey = null;

                rootkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\ASP.NET\\" + dotrootver);
                string path = (string)rootkey.GetValue("Path");
                rootkey.Close();
                return path;
            }
            catch
            {
                // Closes a key left open by a failure partway through before returning the fixed
                // path.
                if (rootkey != null)
                {
                    rootkey.Close();
                }
                return System.Environment.ExpandEnvironmentVariables("%WINDIR%") + "\\Microsoft.NET\\Framework\\v1.1.4322\\";
            }
        }

        /// <summary>
        /// Reports only whether a subkey named exactly as the version exists. "2.0.50727.0" checks
        /// HKLM\SOFTWARE\Microsoft\ASP.NET\2.0.50727.0; no values inside it are read.
        /// </summary>
        public bool IsThisASPNetVersionInstalled(string ASPNetVersion)
        {

            RegistryKey rootkey = null;

            rootkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\ASP.NET\\" + ASPNetVersion);

            if (rootkey == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the DllFullPath value of the version's subkey, which is used as the handler in
        /// script mappings. Any failure returns the fixed %WINDIR% path.
        /// </summary>
        private string GetaspnetISAPIPath(string ASPNetVersion)
        {

            RegistryKey rootkey = null;
            try
            {

                rootkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\ASP.NET\\" + ASPNetVersion);
                string path = (string)rootkey.GetValue("DllFullPath");
                rootkey.Close();
                return path;
            }
            catch
            {
                if (rootkey != null)
                {
                    rootkey.Close();
                }
                return System.Environment.ExpandEnvironmentVariables("%WINDIR%") + "\\Microsoft.NET\\Framework\\v1.1.4322\\";
            }
        }

        /// <summary>
        /// Lists the version subkeys that have a DllFullPath value. The names are joined with
        /// commas and then split back into an array, in the order the registry enumerates them.
        /// </summary>
        public string[] ListASPNetVersions()
        {

            RegistryKey rootkey = null;
            string dotNetVersions = null;
            rootkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\ASP.NET");
            string[] versionlist = rootkey.GetSubKeyNames();
            foreach (string version in versionlist)
            {
                rootkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\ASP.NET\\" + version);

                if (rootkey.GetValue("DllFullPath") != null)
                {
                    if (dotNetVersions == null)
                    {
                        dotNetVersions = version.ToString();
                    }
                    else
                    {
                        dotNetVersions = dotNetVersions + "," + version.ToString();
                    }
                }
            }
            return dotNetVersions.Split(',');
        }

        /// <summary>
        /// Returns the extensions mapped to ASP.NET for a version string. Only "1.1.4322.0" (18
        /// entries) and "2.0.50727.0" (43 entries) are recognised; any other value gives an empty
        /// array, so mapping calls for it add or remove nothing.
        /// </summary>
        private string [] GetaspnetExtensions(string version)
        {
            string[] sa = null;

            switch (version)
            {
                case "1.1.4322.0": 
                    // The compiler requires the declared size to match the number of initializers,
                    // so adding an extension also means raising the count.
                    sa = new string[18] {".asax", 
                                        ".ascx", 
                                        ".ashx", 
                                        ".asmx", 
                                        ".aspx", 
                                        ".axd", 
                                        ".vsdisco", 
                                        ".rem", 
                                        ".soap", 
                                        ".config", 
                                        ".cs", 
                                        ".csproj", 
                                        ".vb", 
                                        ".vbproj", 
                                        ".webinfo", 
                                        ".licx", 
                                        ".resx", 
                                        ".resources" };
                    break;

                case "2.0.50727.0":
                    sa = new string[43] {".asax", //Global.asax
                                        ".ascx", //User control
                                        ".ashx", //Generic HTTP Handler
                                        ".asmx", //Web Service
                                        ".aspx", //Web page
                                        ".axd", //HTTP Handler
                                        ".vsdisco", //DISCO file
                                        ".rem", //Remoting File 
                                        ".soap", //SOAP file
                                        ".config", //Configuration file
                                        ".cs", //Visual C# code file
                                        ".csproj", //Visual C# project file
                                        ".vb", //Visual Basic code file
                                        ".vbproj", //Visual Basic project file
                                        ".webinfo",
                                        ".licx", //Licensing file
                                        ".resx", //Resource file
                                        ".resources", //Compiled resource file
                                        ".master", //ASP.NET master page
                                        ".skin", //ASP.NET page theme file
                                        ".compiled", //PreCompiled Site Support File
                                        ".browser", //Browser definition file
                                        ".mdb", // Microsoft Access database
                                        ".jsl",  //Java code file (.jsl)
                                        ".vjsproj", //Java project file (.vjsproj)
                                        ".sitemap", //Navigation Sitemap
                                        ".msgx",
                                        ".ad",
                                        ".dd",
                                        ".ldd",
                                        ".sd",
                                        ".cd",
                                        ".adprototype",
                                        ".lddprototype",
                                        ".sdm",
                                        ".sdmDocument",
                                        ".ldb",
                                        ".svc", //Windows Communication Foundation Service File
                                        ".mdf",
                                        ".ldf",
                                        ".java", //Java source file
                                        ".exclude",
                                        ".refresh",
                                       };
                    break;

                default:
                    // Unknown versions get an empty array rather than null, so callers can pass
                    // the result on without checking.
                    sa = new string[0];
                    break;
            }
            return sa;

        }

        /// <summary>
        /// Reads RootVer, the server's default ASP.NET version. ProvisionW3SVC passes it as the
        /// previous version so that version's extensions are removed before the chosen version's
        /// are added. A missing key throws a NullReferenceException.
        /// </summary>
        private string GetDefaultASPNETVersion()
        {
            RegistryKey rootkey = null;
            rootkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\ASP.NET");
            string dotrootver = (string)rootkey.GetValue("RootVer");
            rootkey.Close();
            rootkey = null;

            return dotrootver;
        }

        /// <summary>
        /// Replaces the ASP.NET mappings of the previous version with those of the given version
        /// </summary>
        /// <param name="metabasepath"></param>
        /// <param name="bEnable"></param>
        /// <param name="ASPNetVersion"></param>
        /// <param name="PreviousASPNETVersion"></param>
        private void SetASPNETMappings(string metabasepath, bool bEnable, string ASPNetVersion, string PreviousASPNETVersion)
        {


            //Removed old mappings
            string[] extensionlist = GetaspnetExtensions(PreviousASPNETVersion);
            // Removal runs whether or not bEnable is set, so disabling strips the previous
            // version's extensions and enabling replaces them. A previous version that is not
            // recognised removes nothing.
            m_eblib.RemoveApplicationMappings(metabasepath, extensionlist);
            //Add new mappings
            if (bEnable == true)
            {
                extensionlist = GetaspnetExtensions(ASPNetVersion);
                // The handler string is the version's DLL path followed by
                // ",1,GET,HEAD,POST,DEBUG"; it is added for each extension in the new version's
                // list.
                string isapi = GetaspnetISAPIPath(ASPNetVersion) + ",1,GET,HEAD,POST,DEBUG";

                m_eblib.AddApplicationMappings(metabasepath, extensionlist, isapi);
            }


        }

        /// <summary>
        /// Copies or removes the ASP.NET client script files under the site root. Nothing happens
        /// when the framework folder has no ASP.NETClientFiles subfolder.
        /// </summary>
        private void SetASPNETClientFiles(string siterootpath, bool bEnable)
        {
            // Copy asp.net clientfiles to htdocs
            string aspnetpath = GetaspnetPath();

            // Expects a framework path with no trailing backslash.
            // "C:\WINDOWS\Microsoft.NET\Framework\v2.0.50727": the +2 skips the backslash and the
            // "v", giving "2.0.50727", then "2_0_50727", so files go to
            // "<root>\aspnet_client\system_web\2_0_50727".
            string aspnetClientPath = siterootpath + "\\aspnet_client\\system_web\\" + aspnetpath.Substring(aspnetpath.LastIndexOf("\\") + 2).Replace(".", "_");

            if (System.IO.Directory.Exists(aspnetpath + "\\ASP.NETClientFiles"))
            {

                if (bEnable)
                {
                    m_eblib.RecursiveDirectoryCopy(aspnetpath + "\\ASP.NETClientFiles", aspnetClientPath, null);
                }
                else
                {
                    // Disabling deletes the whole aspnet_client tree, including folders for every
                    // version, not only the default one.
                    if (System.IO.Directory.Exists(siterootpath + "\\aspnet_client"))
                    {
                        System.IO.Directory.Delete(siterootpath + "\\aspnet_client", true);
                    }
                }
            }
        }

        /// <summary>
        /// The three extensions handled by server-side includes.
        /// </summary>
        private string[] GetssiExtensions()
        {
            string[] ssiextlist;
            ssiextlist = new string[3] { ".shtm", ".shtml", ".stm" };
            return ssiextlist;
        }

        /// <summary>
        /// Path of the IIS server-side include handler under %windir%\System32\inetsrv.
        /// </summary>
        private string GetssiISAPIPath()
        {
            string winpath = System.Environment.ExpandEnvironmentVariables("%windir%");

            return winpath + "\\System32\\inetsrv\\ssinc.dll";
        }

        /// <summary>
        /// Enabling adds the include handler with verbs GET and POST for all three extensions;
        /// disabling removes those extensions. Unlike SetASPNETMappings, nothing is removed before
        /// adding.
        /// </summary>
        private void SetSSIMappings(string metabasepath, bool bEnable)
        {
            string[] extensionlist = GetssiExtensions();

            if (bEnable == true)
            {
                string isapi = GetssiISAPIPath() + ",1,GET,POST";
                m_eblib.AddApplicationMappings(metabasepath, extensionlist, isapi);
            }
            else
            {
                m_eblib.RemoveApplicationMappings(metabasepath, extensionlist);
            }
        }

        private string ManageSharedSSLVirtualDirectory(string ssl_sitename, string sitename, bool bEnable)
        {
            // The host site is found by an exact match on its description; -1 means no match or a
            // lookup error, and the method throws.
            int site_index = GetSiteIndex(ssl_sitename);
            if (site_index == -1)
            {
                Minonex.Lib.Backend.ActionLog.Err("MSGID_WVH_1985B18A", ssl_sitename);
                throw new Exception("Cannot find host site");
            }

            string parent_sslpath = "IIS://localhost/w3svc/" + site_index.ToString() + "/ROOT";

            if (bEnable == true)
            {
                object es = null;
                try
                {
                    // The host's SecureBindings are only checked. A missing value or a read error
                    // logs a warning and creation still goes ahead.
                    es = m_eblib.GetProperty("IIS://localhost/w3svc/" + site_index.ToString(), "SecureBindings");

                    if (es == null)
                    {
                        // The empty throw sends a null value into the same warning path as a read
                        // error.
                        throw new Exception();
                    }
                }
                catch
                {
                    Minonex.Lib.Backend.ActionLog.Warn("MSGID_WVH_1240E938", ssl_sitename);
                }

                //Create the virtual directory under the host site
                Minonex.Lib.Backend.ActionLog.Info("MSGID_WVH_293A368C", sitename);

                // Created as an application but with no physical path. PreProcessSharedSSL sets
                // the path and other properties on it afterwards.
                CreateVirtualDirectory(parent_sslpath, sitename, true);

                Minonex.Lib.Backend.ActionLog.Info("MSGID_WVH_2C52C4C2", sitename);
            }
            else //Remove the virtual directory from the host site
            {
                Minonex.Lib.Backend.ActionLog.Info("MSGID_WVH_2772CBDC", sitename);

                // Removal takes only the single virtual directory node under the host's ROOT.
                m_eblib.RemoveMetaObject(parent_sslpath, sitename, "IIsWebVirtualDir");
            }

            //Return the path to the shared sslfolder
            return parent_sslpath + "/" + sitename;
        }

        /// <summary>
        /// Creates the virtual directory, then sets its physical path; the node must exist before
        /// the path property can be written.
        /// </summary>
        private void CreateVirtualDirectory(string parent, string name, string path, bool bCreateApplication)
        {
            CreateVirtualDirectory(parent, name, bCreateApplication);
            string vdpath = parent + "/" + name;
            m_eblib.SetProperty(vdpath, "path", path);
        }

        /// <summary>
        /// Creates only the metabase node, and an application named after it when requested. No
        /// physical path is set, so callers write one afterwards, as ProvisionW3SVC does for ROOT.
        /// </summary>
        private void CreateVirtualDirectory(string parent, string name, bool bCreateApplication)
        {
            m_eblib.CreateMetaObject(parent, name, "IIsWebVirtualDir");
            string vdpath = parent + "/" + name;

            if (bCreateApplication == true)
            {
                m_eblib.CreateApplication(vdpath, name);
            }
        }

        /// <summary>
        /// Writes a fixed page saying the bandwidth quota was exceeded, overwriting any existing
        /// file of that name.
        /// </summary>
        public void CreateBandwidthLimitingPage(string filename)
        {
            StreamWriter sw = new StreamWriter(filename);

            sw.WriteLine("<!doctype HTML public \"-//W3C//DTD HTML 4.0 Frameset//EN\">");
            sw.WriteLine("<html><head><title>Bandwidth usage exceeded</title>");
            sw.WriteLine("<meta http-equiv=content-type content=\"text/html; charset=windows-1252\">");
            sw.WriteLine("<meta name=generator-major-version content=0.1>");
            sw.WriteLine("<meta name=generator-minor-version content=1>");
            sw.WriteLine("<meta name=filetype content=kadov>");
            sw.WriteLine("<meta name=filetype-version content=1>");
            sw.WriteLine("<meta name=page-count content=1>");
            sw.WriteLine("<meta name=layout-height content=1851>");
            sw.WriteLine("<meta name=layout-width content=504>");
            sw.WriteLine("</head>");
            sw.WriteLine("<body bgcolor=\"#FFFFFF\">");
            sw.WriteLine("<p align=\"left\"><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2 color=\"#003366\">This site has exceeded the allocated bandwidth quota</font></p>");
            sw.WriteLine("</body></html>");
            sw.Close();
        }

        /// <summary>
        /// Makes the bandwidth page the site's first default document, or takes it back out. Only
        /// the DefaultDoc property of the site's ROOT is read and written back.
        /// </summary>
        public void SetBandwidthLimitingPage(string SiteIndex, string homedir, bool bSet)
        {
            string path = "IIS://localhost/w3svc/" + SiteIndex + "/ROOT";
            string[] readproperties = new string[] { "DefaultDoc" };
            Hashtable ht = new Hashtable();
            ht = m_eblib.GetMetaProperties(path, readproperties);
            // DefaultDoc is a comma-separated list of file names that IIS tries in order.
            string careline = (string)ht["DefaultDoc"];

            if (bSet == true)
            {
                CreateBandwidthLimitingPage(homedir + "\\bwcapping.htm");
                // Prepending makes the page win: "Default.htm,index.htm" becomes
                // "bwcapping.htm,Default.htm,index.htm". Setting it twice adds a second copy of
                // the entry.
                ht["DefaultDoc"] = "bwcapping.htm," + careline;
                m_eblib.SetMetaProperties(path, ht);
            }
            else
            {
                // Every entry exactly equal to "bwcapping.htm" is dropped (case-sensitive),
                // including duplicates. The rest are joined with a leading comma:
                // ",Default.htm,index.htm".
                string[] lineArray = careline.Split(',');
                string newcareline = "";
                for (int i = 0; i < lineArray.Length; i++)
                {
                    if (lineArray[i] != "bwcapping.htm")
                    {
                        newcareline = newcareline + "," + lineArray[i];
                    }
                }
                // Strips the leading comma. If only the bandwidth page was listed, the result is
                // an empty list.
                if (newcareline.Length != 0)
                {
                    newcareline = newcareline.Substring(1);
                }
                ht["DefaultDoc"] = newcareline;
                m_eblib.SetMetaProperties(path, ht);

                // The page file is deleted only after the metabase no longer lists it.
                File.Delete(homedir + "\\bwcapping.htm");
            }
        }

        /// <summary>
        /// Grants the anonymous user generic read and execute on path. The helper also receives a
        /// filter list when the caller passes one.
        /// </summary>
        public void SetSitePermissions(string path, string anonymoususer, string[] filterlist)
        {
            MinonexBackendLib.PermissionsInfo[] sitepermissions = new MinonexBackendLib.PermissionsInfo[1];
            MinonexBackendLib.FSPermissions permissionlib = new MinonexBackendLib.FSPermissions();

            sitepermissions[0] = new MinonexBackendLib.PermissionsInfo(anonymoususer, MinonexBackendLib.AccessMask.FILE_GENERIC_READ | MinonexBackendLib.AccessMask.FILE_GENERIC_EXECUTE);

            if (filterlist != null)
            {
                permissionlib.SetFSFilter(filterlist);
            }

            permissionlib.AddFSPermissions(path, true, sitepermissions);
        }

        /// <summary>
        /// Function to create a new website
        /// </summary>
        /// <param name="ht">Stores all the hash table parameters</param>
        public void ProvisionW3SVC(ref Hashtable ht)
        {

            // Provisions a site in a fixed order: validation, anonymous user, application pool,
            // site index, site node and ROOT, bindings, mappings, preview directory, log folder,
            // content, permissions, shared SSL. The flags below record what this call created so
            // the catch blocks undo only those steps.
            int sindex;
            string sdindex, wrootdirpath, wvdirpath;
            Hashtable siteproperties, siterootproperties;
            ArrayList bindings;
            string ip;
            bool bCreateDomain;

            bool bPoolCreated = false;
            string poolname;
            bool bDefaultWebDirCreated = false;
            string aspnetversion;
            string webrootpath;
            string domrootdirpath;
            string logdirpath = null;
            bool createlogdir = false;

            //Get the info from the hashtable
            string anonymoususername = (string)ht["AnonymousUserName"];
            // Value-type keys (IISApplProtection, SSI, EnableDotNet, IPBased) must be present, and
            // ASPNetVersion must not be null. Otherwise unboxing or ToString throws here, before
            // anything has been created.
            string anonymoususerpassword = (string)ht["AnonymousUserPassword"];
            string sitename = (string)ht["SiteName"];
            string shortsitename = (string)ht["ShortSiteName"];
            int IISApplProtection = (int)ht["IISApplProtection"];

            bool SSIstatus = (bool)ht["SSI"];
            bool EnableDotNet = (bool)ht["EnableDotNet"];

            webrootpath = (string)ht["HomeDir"];
            domrootdirpath = (string)ht["IISLogDir"];
            bCreateDomain = (bool)ht["IPBased"];
            ip = (string)ht["IPAddress"];
            aspnetversion = ht["ASPNetVersion"].ToString();

            //If the user has chosen a ASP.NET version that does not exist
            // throw an exception
            if (EnableDotNet)
            {
                // A version is checked only when .NET is enabled; disabled sites may name any
                // version.
                bool isthisaspnetverioninstalled = IsThisASPNetVersionInstalled(aspnetversion);
                if (isthisaspnetverioninstalled == false)
                {
                    Minonex.Lib.Backend.ActionLog.Warn("MSGID_WVH_F5674BA");
                    throw new Exception("Specify correct Microsoft .Net version");
                }
            }

            string domain1 = ip + ":80:" + sitename;
            string domain2 = ip + ":80:www." + sitename;

            // Both host names are checked against other sites' bindings before anything is
            // created. A match throws.
            chkSysDomainHostParked(domain1, "Site");
            chkSysDomainHostParked(domain2, "Site");

            string desc;

            //Create an anonymous IUSer_webname to perform anonymous IIS operations
            try
            {
                // The anonymous user joins a per-site group "Allusers@<ShortSiteName>" and the
                // shared anonymous group. A failure in any of these steps is reported as one
                // exception.
                desc = string.Format("Web Visitor : site {0}", sitename);
                CreateIUserWebSite(anonymoususername, anonymoususerpassword, desc);
                m_eblib.AddUserToGroup(anonymoususername, "Allusers@" + shortsitename);
                m_eblib.AddUserToGroup(anonymoususername, "WVH_ANON_USERS_GROUP");
            }
            catch
            {
                LocalLog.Info(_("MSGID_WVH_1E08115E"));
                throw new Exception(_("MSGID_WVH_31A88D9A"));
            }

            //Create an Application pool for this web site
            if (IISApplProtection == 0)
            {
                // Protection level 0 shares one pool per reseller, "SHARED_POOL_<ResellerName>".
                // Any other value gives the site a dedicated pool named after it.
                poolname = c_sharedpoolprefix + (string)ht["ResellerName"];
            }
            else
            {
                poolname = sitename;
            }

            // FillWebServerRootProperties reads AppPoolId from the table. Hashtable.Add throws if
            // the caller already supplied this key.
            ht.Add("AppPoolId", poolname);

            bPoolCreated = false;
            // An existing pool is reused as it is. bPoolCreated records whether this call made the
            // pool, so later cleanup never removes a pool other sites may use.
            if (DoesPoolExists(poolname) == false)
            {
                try
                {
                    if (IISApplProtection == 0)
                    {
                        //shared, poolidentity user name should be unqiue, so using datetime for ticks
                        CreateApplicationPool(poolname, c_iwamprefix + DateTime.Now.Ticks.ToString(), anonymoususerpassword, true);
                    }
                    else
                    {
                        // A dedicated pool runs as the site's anonymous user, which already
                        // exists, so no identity account is created.
                        CreateApplicationPool(poolname, anonymoususername, anonymoususerpassword, false);
                    }

                    // Set only after CreateApplicationPool returns, because that method rolls back
                    // its own partial work.
                    bPoolCreated = true;

                }
                catch
                {
                    // Pool creation failed, so only the anonymous user needs undoing.
                    DeleteIUserWebSite(anonymoususername);
                    LocalLog.Info(_("MSGID_WVH_1E4334F3"));
                    throw new Exception(_("MSGID_WVH_1E4334F3"));
                }
            }
            try
            {
                // The free index is also returned to the caller as "Index" in the same table.
                sindex = m_eblib.FindAvailableSiteID(c_servicename, "IIsWebServer");
                ht.Add("Index", sindex);
                sdindex = sindex.ToString();
            }
            catch
            {
                if (bPoolCreated)
                {
                    string apppoolname = poolname;
                    int ippType;
                    if (IISApplProtection == 0)
                    {
                        // A shared pool's identity was generated for it, so its deletion also
                        // removes that user. A dedicated pool's identity is the anonymous user,
                        // which is deleted separately below.
                        ippType = 1;
                    }
                    else
                    {
                        ippType = 0;
                    }
                    DeleteApplicationPool(apppoolname, (ippType != 0));
                }
                DeleteIUserWebSite(anonymoususername);
                throw new Exception(_("MSGID_WVH_39DBC115"));
            }
            //First create the Web Site using the web service template

            try
            {
                // The site node is named by its index; the ROOT under it is created as an
                // application.
                m_eblib.CreateMetaObject(c_w3svcpath, sdindex, "IIsWebServer");

                wrootdirpath = "IIS://localhost/w3svc/" + sdindex;
                CreateVirtualDirectory(wrootdirpath, "ROOT", true);

                //Fill the site properties
                wvdirpath = wrootdirpath + "/ROOT";
                siteproperties = new Hashtable();
                // Site-level properties go on the site node; ROOT properties follow once bindings
                // are written.
                FillWebServerProperties(ref ht, ref siteproperties);

                m_eblib.SetMetaProperties(wrootdirpath, siteproperties);

                bindings = new ArrayList();
                bindings.Add(ip + ":80:" + sitename);
                bindings.Add(ip + ":80:www." + sitename);
                if (bCreateDomain == true)
                {
                    // IP-based sites also get "ip:80:" with an empty host header, so requests to
                    // that IP reach the site whatever host name they carry.
                    bindings.Add(ip + ":80:");
                }

                m_eblib.ArrayList2Bindings(c_servicename, sindex, bindings, "ServerBindings");

                siterootproperties = new Hashtable();
                FillWebServerRootProperties(ref ht, ref siterootproperties);

                // After this the ROOT carries the physical path, permissions, default documents,
                // pool and anonymous account.
                m_eblib.SetMetaProperties(wvdirpath, siterootproperties);

                string serverversion = this.GetDefaultASPNETVersion();

                //Setting .net properties and dir
                SetASPNETMappings(wvdirpath, EnableDotNet, aspnetversion, serverversion);
                if (EnableDotNet == true)
                {
                    try
                    {
                        // A failure copying client files is logged as a warning and does not undo
                        // provisioning.
                        SetASPNETClientFiles(webrootpath, EnableDotNet);
                    }
                    catch (Exception ex)
                    {
                        Minonex.Lib.Backend.ActionLog.Warn("MSGID_WVH_1BA60D3", ex.Message);
                    }

                }

                //Setting SSI properties and dir
                SetSSIMappings(wvdirpath, SSIstatus);

                //Setting Default virtual dir on Default
                bDefaultWebDirCreated = false;
                // The preview directory under site 1 is named after the site and gets the same
                // ROOT properties and mappings, so it serves the same content with the same
                // settings.
                CreateVirtualDirectory(c_defaultwebsitepath, sitename, true);
                string defaultwebsitepath = "IIS://localhost/w3svc/1/ROOT/" + sitename;
                m_eblib.SetMetaProperties(defaultwebsitepath, siterootproperties);
                //Setting .net properties and dir on default
                SetASPNETMappings(defaultwebsitepath, EnableDotNet, aspnetversion, serverversion);

                //Setting SSI properties and dir on default
                SetSSIMappings(defaultwebsitepath, SSIstatus);


                // AccessSSLFlags 0 clears any SSL requirement the preview directory might carry.
                m_eblib.SetProperty(defaultwebsitepath, "AccessSSLFlags", 0);

                // Tells the catch block that the preview directory exists and must be removed.
                bDefaultWebDirCreated = true;

                //Decide previewlinkstatus

                if (bCreateDomain == true)
                {
                    ht.Add("PreviewURL", "http://" + ip);
                }
                else
                {
                    ht.Add("PreviewURL", "http://" + Minonex.Lib.Backend.RegistryManager.GetValue(Registry.LocalMachine, @"Software\Minonex\WEBppliance", "ServerFQDN") + "/" + sitename);
                }

                if (Directory.Exists(domrootdirpath) == false)
                {
                    Directory.CreateDirectory(domrootdirpath);
                }

                // IIS writes each site's logs to a subfolder "W3SVC<index>"; index 12 gives
                // "<IISLogDir>\W3SVC12".
                logdirpath = domrootdirpath + "\\W3SVC" + sdindex;

                if (Directory.Exists(logdirpath) == false)
                {
                    Directory.CreateDirectory(logdirpath);
                    // Set only when the folder was created here, so cleanup never deletes an
                    // existing log folder.
                    createlogdir = true;
                }

                ConfigureSite(webrootpath, sitename, (string)ht["CPUrl"], sdindex, (string)ht["ResellerName"]);
                // Content and virtual directories come first, then the anonymous user's
                // read/execute ACL on the home directory. Shared SSL is handled last and is
                // skipped when the table has no "SharedSSL" key.
                SetSitePermissions(webrootpath, anonymoususername, null);

                //Preprocess for shared ssl
                PreProcessSharedSSL(ht, defaultwebsitepath, sitename);
            }
            catch
            {
                // Undoes the work in reverse: site node, preview directory if created, pool if
                // created, log folder if created, then the anonymous user. ConfigureSite removes
                // the home directory itself on its own failures.
                m_eblib.RemoveMetaObject(c_w3svcpath, sdindex, "IIsWebServer");
                if (bDefaultWebDirCreated == true)
                {
                    m_eblib.RemoveMetaObject(c_defaultwebsitepath, sitename, "IIsWebVirtualDir");
                }
                if (bPoolCreated == true)
                {
                    string apppoolname = poolname;
                    int ippType2;
                    if (IISApplProtection == 0)
                    {
                        ippType2 = 1;
                    }
                    else
                    {
                        ippType2 = 0;
                    }
                    DeleteApplicationPool(apppoolname, (ippType2 != 0));
                }
                if (createlogdir == true)
                {
                    Directory.Delete(logdirpath, true);
                }
                DeleteIUserWebSite(anonymoususername);
                throw new Exception(_("MSGID_WVH_397F166E"));
            }
        }

        /// <summary>
        /// Throws when the host name in binding is already a host header of another site. The
        /// binding must have at least three colon-separated fields. msg is placed in the error
        /// text.
        /// </summary>
        private void chkSysDomainHostParked(string binding, string msg)
        {
            string err = string.Format("Specified {0} name is already being used as any of subdomain/hostheader/parked domain.", msg);
            string IPadd = binding;
            String[] Bindingarray = IPadd.Split(':');
            String Hostheader = "";
            binding = Bindingarray[2];

            ArrayList sitelist = m_eblib.ListMetaObjects(c_w3svcpath, "IIsWebServer");
            // Starts at position 1, so the first site the helper lists is never checked.
            for (int m = 1; m < sitelist.Count; m++)
            {
                ArrayList ht1;
                ht1 = m_eblib.GetMultiszProperty("IIS://localhost/w3svc/" + (string)sitelist[m], "ServerBindings");
                foreach (String rest1 in ht1)
                {
                    IPadd = rest1;
                    Bindingarray = IPadd.Split(':');
                    Hostheader = Bindingarray[2];

                    // The comparison ignores case and surrounding spaces. An empty host name
                    // matches any binding with an empty host header.
                    if (Hostheader.ToUpper().Trim() == binding.ToUpper().Trim())
                    {
                        throw new Exception(err);
                    }
                }

            }
        }


        /// <summary>
        /// Creates, moves or removes a site's shared SSL directory according to the table's
        /// SharedSSL keys, and writes the results back into the same table. UpdateItemsW3SVC reads
        /// SharedSSLPath afterwards. Nothing happens when "SharedSSL" is absent; when it is
        /// present, "SharedSSLHost" must be present too.
        /// </summary>
        private void PreProcessSharedSSL(Hashtable ht, string previewlinkpath, string sitename)
        {
            if (ht.ContainsKey("SharedSSL"))
            {
                //Both shared ssl cant be simultaneous
                if ((bool)ht["SharedSSL"] && ht["SharedSSLHost"].Equals(""))
                {
                    // A set flag with an empty host cannot be applied.
                    throw new Exception("Please uncheck Shared SSL flag/specify Host to complete this operation");
                }
                else if ((bool)ht["SharedSSL"] == false && ht["SharedSSLHost"].Equals("") == false)
                {
                    // A cleared flag with a host named is also refused, so the flag and the host
                    // must agree.
                    throw new Exception("Please edit value of Shared SSL Host/check Shared SSL Flag to complete this operation");
                }

                string oldharedSSLhost;

                // A directory under the old host is removed before the new one is created. When
                // the old and new hosts are the same, the directory is re-created instead of
                // created twice.
                if (((bool)ht["SharedSSL"]) == true)
                {
                    if (ht.ContainsKey("OldSharedSSLHostFlag") && (bool)ht["OldSharedSSLHostFlag"] == true)
                    {
                        // The removal is skipped unless OldSharedSSLHostFlag is present and true.
                        oldharedSSLhost = ht["OldSharedSSLHost"].ToString();
                        ManageSharedSSLVirtualDirectory(oldharedSSLhost, sitename, false);
                        ht["SharedSSLPath"] = null;
                        ht["SharedSSLURL"] = null;

                    }

                    string sharedssl_hostname = (string)ht["SharedSSLHost"];

                    string returnpath = ManageSharedSSLVirtualDirectory(sharedssl_hostname, sitename, true);
                    ht["SharedSSLPath"] = returnpath;
                    ht["SharedSSLURL"] = "https://" + sharedssl_hostname + "/" + sitename;

                    //Retrive the settings of the preview link

                    string[] previewlinkpathproperties = new string[] {"path", 
                                                                        "AppPoolId",
                                                                        "accessread", 
                                                                        "accesswrite", 
                                                                        "EnableDirBrowsing", 
                                                                        "accessscript", 
                                                                        "accessexecute", 
                                                                        "enabledefaultdoc", 
                                                                        "DefaultDoc", 
                                                                        "enabledocfooter", 
                                                                        "defaultdocfooter"};

                    // The new directory copies the preview directory's physical path, pool,
                    // permissions, default documents and footer, so both serve the same content.
                    Hashtable sslPropertylist = m_eblib.GetMetaProperties(previewlinkpath, previewlinkpathproperties);

                    // AccessSSLFlags 8 requires SSL. The anonymous credentials are copied from the
                    // caller's table.
                    sslPropertylist.Add("AccessSSLFlags", 8);
                    sslPropertylist.Add("AnonymousUserName", ht["AnonymousUserName"]);
                    sslPropertylist.Add("AnonymousUserPass", ht["AnonymousUserPassword"]);

                    m_eblib.SetMetaProperties(returnpath, sslPropertylist);
                }
                else
                {
                    if (ht.ContainsKey("OldSharedSSLHostFlag") && (bool)ht["OldSharedSSLHostFlag"] == true)
                    {
                        // Turning shared SSL off removes the old directory and clears the path,
                        // URL and host entries.
                        oldharedSSLhost = ht["OldSharedSSLHost"].ToString();
                        ManageSharedSSLVirtualDirectory(oldharedSSLhost, sitename, false);
                        ht["SharedSSLPath"] = null;
                        ht["SharedSSLURL"] = null;
                        ht["SharedSSLHost"] = null;
                    }
                    if (ht.ContainsKey("OldSharedSSLHostFlag") == false && ht["SharedSSLHost"].Equals("") == false)
                    {
                        oldharedSSLhost = (string)ht["SharedSSLHost"];
                        ManageSharedSSLVirtualDirectory(oldharedSSLhost, sitename, false);
                        ht["SharedSSLPath"] = null;
                        ht["SharedSSLURL"] = null;
                        ht["SharedSSLHost"] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Removes a site in this order: site node, preview directory, shared SSL directory when
        /// SharedSSLHost is present, anonymous user, home directory, subdomain sites, pool. The
        /// empty catch means the first failing step silently skips all later ones.
        /// </summary>
        public void DestroyW3SVC(ref Hashtable ht)
        {
            int sindex;
            string siteindexstr;
            string sitename;

            sindex = (int)ht["Index"];
            siteindexstr = sindex.ToString();
            sitename = (string)ht["SiteName"];

            try
            {
                //Delete the metabase entry and files from the file system.
                m_eblib.RemoveMetaObject(c_w3svcpath, siteindexstr, "IIsWebServer");
                // The preview directory under site 1 is found by the site name, which must match
                // the name used at provisioning.
                m_eblib.RemoveMetaObject(c_defaultwebsitepath, sitename, "IIsWebVirtualDir");

                if (ht.ContainsKey("SharedSSLHost"))
                {
                    string sharedssl_hostname = (string)ht["SharedSSLHost"];
                    ManageSharedSSLVirtualDirectory(sharedssl_hostname, sitename, false);
                }

                //delete anonymous user
                DeleteIUserWebSite((string)ht["AnonymousUserName"]);

                //we should recursively delete all the directories created inside the site.
                Directory.Delete((string)ht["HomeDir"], true);

                // SubDomainList is a comma-separated list of metabase site ids, each removed as a
                // whole site node.
                if ((string)ht["SubDomainList"] != "")
                {
                    string[] templist = ((string)ht["SubDomainList"]).Split(',');
                    for (int k = 0; k < templist.Length; k++)
                    {

                        DeleteSubDomain(templist[k]);
                    }
                }

                // The pool is deleted together with its identity account.
                if (IsPoolEmpty((string)ht["AppPoolId"]))
                {
                    DeleteApplicationPool((string)ht["AppPoolId"], true);
                }
            }
            catch
            {
                //Sink the exception incase of successful deletion in later stage.
            }
        }

        /// <summary>
        /// Function to migrate from the shared pool to a dedicated pool
        /// </summary>
        /// <param name="ht">stores the site parameters</param>
        /// <param name="al">stores the site indexes</param>
        /// <returns>name of the new pool</returns>
        private string ConvertFromSharedPoolToDedicatedPool(ref Hashtable ht, ref ArrayList al)
        {
            // Moves a site from its reseller's shared pool to a dedicated pool named after the
            // site, which runs as the site's anonymous user. Every ROOT listed in al and the
            // preview directory are pointed at the new pool. Returns the new pool name.
            int sindex = (int)ht["Index"];
            string siteindexstr = sindex.ToString();
            string ippool;
            string shareappoolname = c_sharedpoolprefix + (string)ht["ResellerName"];
            string sitename = (string)ht["SiteName"];
            ippool = sitename;


            // Path of the preview directory under site 1.
            string defaultwebsitepath = "IIS://localhost/w3svc/1/ROOT/" + sitename;

            try
            {
                //Create a pool and set AppPoolAutoStart ,AppPoolIdentityType ,MaxProcesses,WAMUserName and WAMUserPass
                CreateApplicationPool(ippool, (string)ht["AnonymousUserName"], (string)ht["AnonymousUserPassword"], false);
            }
            catch
            {
                // CreateApplicationPool has already rolled back its own work, so nothing else
                // needs undoing.
                throw new Exception(_("MSGID_WVH_12B2FF7F"));
            }

            try
            {
                //Set the AppPoolId property to reflect it on other sites as well
                string temppath1;
                for (int i = 0; i < al.Count; i++)
                {
                    temppath1 = "IIS://localhost/w3svc/" + (string)al[i] + "/ROOT";
                    m_eblib.SetProperty(temppath1, "AppPoolId", ippool);
                }

            }
            catch
            {
                // The pool is removed without deleting its identity, because that identity is the
                // site's anonymous user.
                DeleteApplicationPool(ippool, false);
                throw new Exception(_("MSGID_WVH_12B2FF7F"));
            }

            try
            {
                //Set the AppPoolId property to reflect it on default IIS as well
                m_eblib.SetProperty(defaultwebsitepath, "AppPoolId", ippool);
            }
            catch
            {
                // Points every listed ROOT back at the shared pool before removing the new pool.
                string temppath1;
                for (int i = 0; i < al.Count; i++)
                {
                    temppath1 = "IIS://localhost/w3svc/" + (string)al[i] + "/ROOT";
                    m_eblib.SetProperty(temppath1, "AppPoolId", shareappoolname);
                }

                DeleteApplicationPool(ippool, false);
                throw new Exception(_("MSGID_WVH_12B2FF7F"));
            }

            // The shared pool and its identity user are removed when IsPoolEmpty reports no users.
            if (IsPoolEmpty(shareappoolname))
            {
                DeleteApplicationPool(shareappoolname, true);
            }

            return ippool;

        }

        /// <summary>
        ///  Function to migrate from the dedicated pool to shared pool and vice versa
        /// </summary>
        /// <param name="pooltype">gets the pooltype</param>
        /// <param name="ht">stores the site parameters</param>
        /// <param name="al">stores the site indexes</param>
        /// <returns>name of the pool in use</returns>
        private string ChangePoolType(int pooltype, ref Hashtable ht, ref ArrayList al)
        {
            // Direction is set by the new protection level: 0 moves the site to the reseller's
            // shared pool, any other value to a dedicated pool.
            string ippool;

            if (pooltype == 0)
            {
                ippool = ConvertFromDedicatedPoolToSharedPool(ref ht, ref al);
            }
            else
            {
                ippool = ConvertFromSharedPoolToDedicatedPool(ref ht, ref al);
            }

            return ippool;
        }

        /// <summary>
        /// Function to update the website properties
        /// </summary>
        /// <param name="ht">Stores all the hash table parameters</param>
        /// <param name="al">Stores the array list parameters</param>

        public void UpdateItemsW3SVC(ref Hashtable ht, ref ArrayList al)
        {
            //Get the parameters of the site.
            int sindex = (int)ht["Index"];
            // Applies only the settings whose keys the caller put in ht to every site index listed
            // in al. For .NET the last al entry is treated as the main site. Changes also go to
            // the preview directory and, when one exists, the shared SSL directory.
            string sitename = (string)ht["SiteName"];

            string previewlink = "IIS://localhost/w3svc/1/ROOT/" + sitename;

            //Preprocess shared flag and host name

            PreProcessSharedSSL(ht, previewlink, sitename);

            // Read after PreProcessSharedSSL so a newly created, moved or removed shared directory
            // is already reflected. The value is null when there is none.
            string sharedsslpath = (string)ht["SharedSSLPath"];

            Hashtable sitehash;
            Hashtable sitedocroothash;

            sitehash = new Hashtable();
            sitedocroothash = new Hashtable();

            // A required key; a missing value makes ToString throw before any change is made. It
            // holds a comma-separated list of virtual directory names.
            string powertoolsvirtualdirs = ht["PowertoolsVirtualDirectories"].ToString();

            //Iterate over a copy since the AppPoolId entry may be changed
            Hashtable htcopy = (Hashtable)ht.Clone();

            // Cases run in Hashtable enumeration order, not the order the caller added keys. For
            // example, whether the .NET case recycles the old or the new pool depends on whether
            // IISApplProtection was handled first.
            foreach (DictionaryEntry htent in htcopy)
            {
                string keyname = (string)htent.Key;

                //We only look at the parameters that we recognise.
                switch (keyname)
                {
                    // Needs NewASPNETVersion and PreviousASPNETVersion in the table; the previous
                    // version's extensions are removed from each node before new ones are added.
                    case "EnableDotNet":
                        if ((bool)ht["EnableDotNet"] == true)
                        {
                            // The new version must exist in the registry before anything is
                            // changed.
                            bool isthisaspnetverioninstalled = IsThisASPNetVersionInstalled(ht["NewASPNETVersion"].ToString());
                            if (isthisaspnetverioninstalled == false)
                            {
                                Minonex.Lib.Backend.ActionLog.Warn("MSGID_WVH_F5674BA");
                                throw new Exception("Specify correct Microsoft .Net version");
                            }

                        }
                        // Disabling strips mappings from every listed ROOT and from the main
                        // site's virtual directories under its content folder.
                        if ((bool)ht["EnableDotNet"] == false)
                        {
                            string defaultwebsitepath;
                            for (int i = 0; i < al.Count; i++)
                            {
                                defaultwebsitepath = "IIS://localhost/w3svc/" + (string)al[i] + "/ROOT";
                                SetASPNETMappings(defaultwebsitepath, (bool)ht["EnableDotNet"], ht["NewASPNETVersion"].ToString(), ht["PreviousASPNETVersion"].ToString());
                            }

                            string physicalpath = (string)m_eblib.GetProperty("IIS://localhost/w3svc/" + (string)al[al.Count - 1] + "/ROOT", "path");
                            // The folder is taken from the main site's ROOT path.
                            // "D:\s\x\Inetpub\wwwroot" becomes "D:\s\x\", and virtual directories
                            // whose paths start with it are included.
                            physicalpath = physicalpath.Replace(@"\Inetpub\wwwroot", @"\");
                            ArrayList listofvds =
                                ListVirtualDirectory(Convert.ToInt32(al[al.Count - 1]), "", physicalpath);
                            string defaultwebsitepath1;
                            foreach (object vdname in listofvds)
                            {

                                defaultwebsitepath1 = "IIS://localhost/w3svc/" + (string)al[al.Count - 1] + "/ROOT/" + (string)vdname;
                                SetASPNETMappings(defaultwebsitepath1, (bool)ht["EnableDotNet"], ht["NewASPNETVersion"].ToString(), ht["PreviousASPNETVersion"].ToString());
                            }
                        }
                        else
                        {
                            // Enabling applies the new version only to the main site's ROOT, the
                            // last entry in al.
                            string path = "IIS://localhost/w3svc/" + (string)al[al.Count - 1] + "/ROOT";
                            SetASPNETMappings(path, (bool)ht["EnableDotNet"], ht["NewASPNETVersion"].ToString(), ht["PreviousASPNETVersion"].ToString());
                        }

                        //Map the listed virtual directories to ASP.NET 1.1
                        if ((bool)ht["EnableDotNet"] == true && powertoolsvirtualdirs.Length > 0)
                        {
                            // When the new version is not 1.1.4322.0, each listed directory under
                            // the main site is pinned to 1.1: the new version's extensions are
                            // removed and 1.1's added. "pt1,pt2" gives ".../ROOT/pt1" and
                            // ".../ROOT/pt2".
                            string[] vdirs = powertoolsvirtualdirs.Split(',');
                            for (int i = 0; i < vdirs.Length; i++)
                            {
                                if (ht["NewASPNETVersion"].ToString() != "1.1.4322.0")
                                {
                                    string path = "IIS://localhost/w3svc/" + (string)al[al.Count - 1] + "/ROOT/" + vdirs[i];
                                    SetASPNETMappings(path, (bool)ht["EnableDotNet"], "1.1.4322.0", ht["NewASPNETVersion"].ToString());
                                }
                            }
                        }

                        // The preview and shared SSL directories follow the same version change as
                        // the main site.
                        SetASPNETMappings(previewlink, (bool)ht["EnableDotNet"], ht["NewASPNETVersion"].ToString(), ht["PreviousASPNETVersion"].ToString());
                        if (sharedsslpath != null)
                        {
                            SetASPNETMappings(sharedsslpath, (bool)ht["EnableDotNet"], ht["NewASPNETVersion"].ToString(), ht["PreviousASPNETVersion"].ToString());
                        }
                        try
                        {
                            // A failure copying or removing client files is logged as a warning
                            // only.
                            SetASPNETClientFiles((string)ht["HomeDir"], (bool)ht["EnableDotNet"]);
                        }
                        catch
                        {
                            Minonex.Lib.Backend.ActionLog.Warn("MSGID_WVH_1847A598");
                        }
                        // The pool is stopped and started only when the version actually changed,
                        // so worker processes load the new runtime.
                        if (ht["NewASPNETVersion"].ToString() != ht["PreviousASPNETVersion"].ToString())
                        {
                            m_eblib.StopApplicationPool(ht["AppPoolId"].ToString());
                            m_eblib.StartApplicationPool(ht["AppPoolId"].ToString());
                        }
                        break;

                    case "SSI":
                        // Server-side includes are switched on every listed ROOT, the preview
                        // directory and the shared SSL directory.
                        for (int i = 0; i < al.Count; i++)
                        {
                            string path = "IIS://localhost/w3svc/" + (string)al[i] + "/ROOT";
                            SetSSIMappings(path, (bool)ht["SSI"]);
                        }

                        SetSSIMappings(previewlink, (bool)ht["SSI"]);
                        if (sharedsslpath != null)
                        {
                            SetSSIMappings(sharedsslpath, (bool)ht["SSI"]);
                        }
                        break;

                    // These keys are ignored here; shared SSL changes were already applied by
                    // PreProcessSharedSSL.
                    case "DefaultSSL":
                    case "SSL":
                    case "SharedSSL":
                        break;

                    // From here the cases only collect property values. Site-level ones go to
                    // sitehash and ROOT-level ones to sitedocroothash, both written after the
                    // loop.
                    case "SiteLogs":
                        sitehash.Add("logtype", ((bool)ht["SiteLogs"]) ? 1 : 0);
                        break;
                    case "LogType":
                        sitehash.Add("LogPluginClsid", m_eblib.GetLogModuleID((string)ht["LogType"], false));
                        break;

                    case "MaxConnections":
                        sitehash.Add("maxconnections", ht["MaxConnections"]);
                        break;
                    case "Timeout":
                        sitehash.Add("connectiontimeout", ht["Timeout"]);
                        break;
                    case "Hits":
                        sitehash.Add("serversize", ht["Hits"]);
                        break;
                    case "ReverseDNS":
                        sitehash.Add("enablereversedns", ht["ReverseDNS"]);
                        break;

                    // Same conversion as FillWebServerProperties: the quota times 1024, or -1 when
                    // disabled.
                    case "EnableBWQuota":
                        if ((bool)ht["EnableBWQuota"])
                        {
                            sitehash.Add("maxbandwidth", (int)ht["BandwidthQuota"] * 1024);
                        }
                        else
                        {
                            sitehash.Add("maxbandwidth", -1);
                        }
                        break;

                    case "IISPermRead":
                        sitedocroothash.Add("accessread", (bool)ht["IISPermRead"]);
                        break;
                    case "IISPermWrite":
                        sitedocroothash.Add("accesswrite", (bool)ht["IISPermWrite"]);
                        break;
                    case "IISPermDirectoryBrowsing":
                        sitedocroothash.Add("EnableDirBrowsing", (bool)ht["IISPermDirectoryBrowsing"]);
                        break;
                    case "IISPermExec":
                        // Same mapping as at provisioning: 0 none, 1 scripts, 2 scripts and
                        // executables.
                        int accesspermission = (int)ht["IISPermExec"];
                        sitedocroothash.Add("accessscript", (accesspermission == 0) ? false : true);
                        sitedocroothash.Add("accessexecute", (accesspermission == 2) ? true : false);
                        break;
                    case "IISApplProtection":
                        // Switches the pool first, then records the returned name so the ROOT
                        // nodes and the table both point at it.
                        ht["AppPoolId"] = ChangePoolType((int)ht["IISApplProtection"], ref ht, ref al);
                        sitedocroothash.Add("AppPoolId", ht["AppPoolId"]);
                        break;

                    case "DocEnableDefault":
                        sitedocroothash.Add("enabledefaultdoc", ht["DocEnableDefault"]);
                        break;

                    case "DefaultDocument":
                        sitedocroothash.Add("DefaultDoc", ht["DefaultDocument"]);
                        break;

                    case "DocEnableFooter":
                        sitedocroothash.Add("enabledocfooter", ht["DocEnableFooter"]);
                        break;

                    // Unlike provisioning, the footer file must exist inside HomeDir, and the
                    // footer is set regardless of DocEnableFooter. A missing file throws, leaving
                    // changes already applied by earlier cases in place while the collected tables
                    // are never written.
                    case "DocFooterFile":
                        string webrootpath = (string)ht["HomeDir"];
                        string footerfilepath = (string)ht["DocFooterFile"];
                        string fullpathwithfilename = webrootpath + "\\" + footerfilepath;

                        if (m_eblib.IsExistingFSPath(fullpathwithfilename, webrootpath, true, true) == true)
                        {
                            sitedocroothash.Add("defaultdocfooter", "FILE:" + fullpathwithfilename);
                        }
                        else
                        {
                            throw new Exception("The specified footer file doesn't exists.");
                        }
                        break;

                }
            }
            // Each collected table is written only if at least one key produced a value.
            if (sitehash.Count != 0)
            {
                for (int i = 0; i < al.Count; i++)
                {
                    string path = "IIS://localhost/w3svc/" + (string)al[i];
                    m_eblib.SetMetaProperties(path, sitehash);
                }
            }

            if (sitedocroothash.Count != 0)
            {
                for (int i = 0; i < al.Count; i++)
                {
                    string path = "IIS://localhost/w3svc/" + (string)al[i] + "/ROOT";
                    m_eblib.SetMetaProperties(path, sitedocroothash);
                }
                // Root-level settings also go to the preview and shared SSL directories so all
                // copies stay alike.
                m_eblib.SetMetaProperties(previewlink, sitedocroothash);
                if (sharedsslpath != null)
                {
                    m_eblib.SetMetaProperties(sharedsslpath, sitedocroothash);
                }
            }
        }

        /// <summary>
        /// Function to start the web server
        /// </summary>
        /// <param name="al">Stores the site indexes</param>
        public void StartW3SVC(ref ArrayList al)
        {
            int index;

            // Each al entry is an index string converted to int; sites start in list order, and
            // the first failure stops the rest.
            for (int i = 0; i < al.Count; i++)
            {
                index = Convert.ToInt32((string)al[i]);
                m_eblib.StartServiceInstance(c_servicename, index);
            }
        }

        /// <summary>
        /// Function to stop the web server
        /// </summary>
        /// <param name="al">Stores the site indexes</param>
        public void StopW3SVC(ref ArrayList al)
        {
            // Same shape as StartW3SVC, stopping each listed site instance.
            int index;

            for (int i = 0; i < al.Count; i++)
            {
                index = Convert.ToInt32((string)al[i]);
                m_eblib.StopServiceInstance(c_servicename, index);
            }
        }

        /// <summary>
        /// Functio to get the statistics
        /// </summary>
        /// <param name="OrgName">Sitename</param>
        /// <returns>Returns the total Bytes sent and received </returns>
        public long GetW3SVCStat(string OrgName)
        {
            // Sum of the two total-bytes counters of the "Web Service" category for the instance
            // named OrgName.
            long totalbytessent = m_eblib.GetPerformanceCounterValue("Web Service", OrgName, "Total Bytes Sent");
            long totalbytesrecv = m_eblib.GetPerformanceCounterValue("Web Service", OrgName, "Total Bytes Received");
            return totalbytessent + totalbytesrecv;
        }

        /// <summary>
        /// Function to list vitual directories
        /// </summary>
        /// <param name="index">site index</param>
        /// <param name="curdir">metabase path below the site root</param>
        ///<param name="domainfstroot">website data path</param>
        /// <returns>returns virtual directory</returns>
        public ArrayList ListVirtualDirectory(int index, string curdir, string domainfstroot)
        {
            string metapath = "IIS://localhost/w3svc/" + index + "/root" + curdir;
            string virtualdirpath;
            string fullfilepath;
            ArrayList flist1 = new ArrayList();
            ArrayList flist = m_eblib.ListMetaObjects(metapath, "IIsWebVirtualDir");

            for (int i = 0; i < flist.Count; i++)
            {
                virtualdirpath = (string)m_eblib.GetProperty(metapath + "/" + flist[i], "path");
                // GetFullPath resolves ".." segments before the prefix test, so a path that climbs
                // out of the site folder is caught.
                fullfilepath = Path.GetFullPath(virtualdirpath);
                // Only directories whose physical path starts with domainfstroot, ignoring case,
                // are returned; other children are left out.
                if ((fullfilepath.ToUpper()).StartsWith(domainfstroot.ToUpper()))
                {
                    flist1.Add(flist[i]);
                }

            }
            return flist1;
        }

        /// <summary>
        /// Function to get the full physical path
        /// </summary>
        /// <param name="index">site index</param>
        /// <param name="parentPath">metabase path of the parent</param>
        /// <param name="name">virtual path name</param>
        /// <returns>return the full directory path</returns>
        public string GetVirtualDirectoryPath(int index, string parentPath, string name)
        {
            // Reads the directory's Path property and returns it fully resolved. The node must
            // exist, or the helper's read fails.
            string metapath = "IIS://localhost/w3svc/" + index + "/root" + parentPath + "/" + name;

            string virtualdirpath = (string)m_eblib.GetProperty(metapath, "Path");
            return Path.GetFullPath(virtualdirpath);
        }

        /// <summary>
        /// Function to check weather the path is valid
        /// </summary>
        /// <param name="path">Gets the path of the virtual directory</param>
        /// <param name="domainfstroot">domain virtual directory</param>
        /// <returns>returns weather path is valid</returns>
        private bool IsValidPath(string path, string domainfstroot, bool bFile)
        {
            // Normalises first: "D:\site\..\other" becomes "D:\other" and fails the prefix
            // "D:\site".
            string fullpath = Path.GetFullPath(path);

            // bFile selects whether a file or a folder must exist. A missing item returns false
            // before the prefix test.
            if (bFile == true)
            {
                if (File.Exists(fullpath) == false)
                {
                    return false;
                }
            }
            else
            {
                if (Directory.Exists(fullpath) == false)
                {
                    return false;
                }
            }
            // The path must lie under domainfstroot, ignoring case.
            return fullpath.ToUpper().StartsWith(domainfstroot.ToUpper());
        }

        /// <summary>
        /// Function to set the virtualdirectory path
        /// </summary>
        /// <param name="index">site index</param>
        /// <param name="name">virtual path name</param>
        /// <param name="domainfstroot"> Stores the domain directory path</param>
        /// <param name="path">full source path</param>
        /// <param name="createcontentdir">To check weather the content directory is to be created</param>
        public void SetVirtualDirectoryPath(int index, string name, string domainfstroot, string path, bool createcontentdir)
        {
            // name is appended directly after "/root", so it must start with "/", such as
            // "/images".
            string metapath = "IIS://localhost/w3svc/" + index + "/root" + name;
            bool bValidPath = false;

            // An existing folder inside the site is used as given. A missing one is created only
            // when createcontentdir is set; otherwise an exception with no message is thrown.
            if (IsValidPath(path, domainfstroot, false) == true)
            {
                bValidPath = true;
            }
            else if (createcontentdir == true)
            {
                m_eblib.CreateDirectory(path);
                bValidPath = true;
            }
            else
            {
                throw new Exception();
            }

            if (bValidPath == true)
            {
                m_eblib.SetProperty(metapath, "Path", path);
            }
        }

        /// <summary>
        /// Function to create virtual directory path
        /// </summary>
        /// <param name="index">site index</param>
        /// <param name="parentpath">Metapath stores as parent path</param>
        /// <param name="name">Stores the virtual path name</param>
        /// <param name="domainfstroot">Stores the domain directory path</param>
        /// <param name="path">stores the source path</param>
        /// <param name="createcontentdir">Function to indicate the creation of the path</param>

        public void CreateVirtualDirectory(int index, string parentpath, string name, string domainfstroot, string path, bool createcontentdir)
        {
            // Creates a virtual directory that is also an application. parentpath follows "/root"
            // directly and must be empty or start with "/".
            string metapath = "IIS://localhost/w3svc/" + index + "/root" + parentpath;
            string msg;

            // Names longer than 255 characters are refused before anything is touched.
            if (name.Length > 255)
            {
                msg = "Virtual directory name exceeds the maximim limit of 255 characters.";
                throw new Exception(msg);
            }

            bool bValidPath = false;

            // The content folder must already exist inside the site unless createcontentdir allows
            // it to be created.
            if (IsValidPath(path, domainfstroot, false) == true)
            {
                bValidPath = true;
            }
            else if (createcontentdir == true)
            {
                m_eblib.CreateDirectory(path);
                bValidPath = true;
            }
            else
            {
                throw new Exception("The specified content directory does not exist.");
            }

            if (bValidPath == true)
            {
                // Node, application and physical path are set in that order. The node must exist
                // before the other two can be written.
                m_eblib.CreateMetaObject(metapath, name, "IIsWebVirtualDir");

                m_eblib.CreateApplication(metapath + "/" + name, name);

                m_eblib.SetProperty(metapath + "/" + name, "Path", path);
            }
            else
            {
                throw new Exception("The specified content directory does not exist.");
            }
        }

        /// <summary>
        /// Function to remove virtual directory
        /// </summary>
        /// <param name="index">site index</param>
        /// <param name="parentpath">stores the virtual directorys parentpath</param>
        /// <param name="name">virtual directory name</param>
        public void RemoveVirtualDirectory(int index, string parentpath, string name)
        {
            // Removes the named directory node from under the given parent.
            string metapath = "IIS://localhost/w3svc/" + index + "/root" + parentpath;
            m_eblib.RemoveMetaObject(metapath, name, "IISWebVirtualDir");
        }

        /// <summary>
        /// Function to check the does host exist
        /// </summary>
        /// <param name="al">stores the list of host</param>
        /// <param name="binding">to bind the given host</param>
        /// <returns></returns>
        private bool DoesHostHeaderExist(ArrayList al, string binding, out int alindex)
        {
            // Matches whole binding strings, ignoring case. On a match it returns the position
            // through alindex; otherwise alindex is -1.
            binding = binding.ToLower();

            for (int i = 0; i < al.Count; i++)
            {
                if (((string)al[i]).ToLower() == binding)
                {
                    alindex = i;
                    return true;
                }
            }
            alindex = -1;
            return false;
        }

        /// <summary>
        /// Also checks every other site first and throws if the binding's host header is already in
        /// use there, before looking in al.
        /// </summary>
        private bool DoesHostHeaderExist(ArrayList al, string binding)
        {

            chkSysDomainHostParked(binding, "Domain Alias");

            int res;

            return DoesHostHeaderExist(al, binding, out res);
        }

        public ArrayList ListHostHeader(int index, string siteip, bool ignoreip)
        {
            ArrayList fl = m_eblib.Bindings2ArrayList(c_servicename, index, "ServerBindings");
            ArrayList nfl = new ArrayList();

            for (int i = 0; i < fl.Count; i++)
            {
                string bindingstr = (string)fl[i];
                string[] s_array = bindingstr.Split(':');

                if (ignoreip == true)
                {
                    nfl.Add(fl[i]);
                }
                else if (s_array[0] == siteip)
                {
                    nfl.Add(fl[i]);
                }
            }
            return nfl;
        }

        /// <summary>
        /// Keeps only bindings on siteip.
        /// </summary>
        public ArrayList ListHostHeader(int index, string siteip)
        {
            return ListHostHeader(index, siteip, false);
        }

        /// <summary>
        /// Function to add host header
        /// </summary>
        /// <param name="index">stores the index of host header </param>
        /// <param name="siteip">stores the ip address of a host</param>
        /// <param name="binding">binds the host</param>

        public void AddHostHeader(int index, string siteip, string binding)
        {
            // Works on the bindings for siteip, then writes that list back as the site's
            // ServerBindings.
            ArrayList fl = ListHostHeader(index, siteip);

            // Duplicates on this site, ignoring case, throw here; a host header used by another
            // site throws from the check in the overload.
            if (DoesHostHeaderExist(fl, binding) == true)
            {
                throw new Exception("Host header already exist");
            }

            // binding must already be in "ip:port:host" form; it is appended as is.
            fl.Add(binding);
            m_eblib.ArrayList2Bindings(c_servicename, index, fl, "ServerBindings");
        }

        /// <summary>
        /// Function to edit the host header
        /// </summary>
        /// <param name="index">stores the host header index</param>
        /// <param name="siteip">stores host ip address</param>
        /// <param name="oldbinding">stores old binding</param>
        /// <param name="newbinding">resets to new binding if host header need to be changed</param>
        public void EditHostHeader(int index, string siteip, string oldbinding, string newbinding)
        {
            // The new binding must be unused on every site before the old one is touched.
            ArrayList fl = ListHostHeader(index, siteip);

            if (DoesHostHeaderExist(fl, newbinding) == true)
            {
                throw new Exception(_("MSGID_WVH_2BDF48DA"));
            }
            int alindex;
            // A missing old binding is ignored and the new one is still added, so editing an
            // absent entry acts as an add.
            if (DoesHostHeaderExist(fl, oldbinding, out alindex))
            {
                fl.Remove(fl[alindex]);
            }

            // The edited binding goes to the end of the list rather than keeping its old position.
            fl.Add(newbinding);
            m_eblib.ArrayList2Bindings(c_servicename, index, fl, "ServerBindings");
        }

        /// <summary>
        /// Function to delete the host header
        /// </summary>
        /// <param name="index">stores host header index</param>
        /// <param name="siteip">stores the ip address of a host</param>
        /// <param name="binding">binds the host</param>
        public void RemoveHostHeader(int index, string siteip, string binding)
        {
            // An absent binding leaves the list unchanged, but it is still written back.
            ArrayList fl = ListHostHeader(index, siteip);

            int alindex;
            if (DoesHostHeaderExist(fl, binding, out alindex))
            {
                fl.Remove(fl[alindex]);
            }

            m_eblib.ArrayList2Bindings(c_servicename, index, fl, "ServerBindings");
        }

        /// <summary>
        /// Function adds a mime type mapping to the site
        /// </summary>
        /// <param name="ext"></param>
        /// <param name="mimetype"></param>
        /// <param name="siteindex"></param>
        public void AddMimeMap(string ext, string mimetype, int siteindex)
        {
            // Works on the site ROOT through DirectoryEntry and the IIS MimeMap COM type rather
            // than through the helper. Changes take effect only on CommitChanges.
            DirectoryEntry en;
            en = new DirectoryEntry("IIS://localhost/w3svc/" + siteindex.ToString() + "/root");

            IISOle.MimeMapClass ppvlist = new IISOle.MimeMapClass();

            ppvlist.Extension = ext;
            ppvlist.MimeType = mimetype;

            // A non-negative result means an entry with the same extension exists; both negative
            // results mean none.
            int index1 = IsMimeExist(ppvlist, siteindex);
            if (index1 >= 0)
            {
                throw new Exception("This MIMEType is already exist");
            }

            // Appended as one more value of the multi-valued MimeMap property.
            en.Properties["MimeMap"].Add(ppvlist);


            en.CommitChanges();
        }

        /// <summary>
        /// Returns the position of the first MimeMap entry whose extension equals mime.Extension
        /// (case-sensitive). It returns -1 when a non-empty list has no match and -5 when the list
        /// is empty. The MIME type is not compared.
        /// </summary>
        private static int IsMimeExist(IISOle.MimeMapClass mime, int siteindex)
        {
            DirectoryEntry en;
            en = new DirectoryEntry("IIS://localhost/w3svc/" + siteindex.ToString() + "/root");

            PropertyValueCollection pvc = en.Properties["MimeMap"];
            int index = -5;

            foreach (IISOle.IISMimeType ppvlist in pvc)
            {
                if (ppvlist.Extension.ToString() == mime.Extension)
                {
                    Minonex.Lib.Backend.ActionLog.Info("MSGID_WVH_33A3A885");
                    index = pvc.IndexOf(ppvlist);
                    return index;
                }
                // Reached after each non-matching entry, which is how a non-empty list ends with
                // -1 instead of the initial -5.
                index = -1;

            }
            return index;
        }

        /// <summary>
        ///  Function to remove mime extension
        /// </summary>
        /// <param name="ext"></param>
        /// <param name="mimetype"></param>
        /// <param name="siteindex"></param>
        public void RemoveMimeMap(string ext, string mimetype, int siteindex)
        {
            DirectoryEntry en;
            en = new DirectoryEntry("IIS://localhost/w3svc/" + siteindex.ToString() + "/root");

            // Entries are found by extension only; the mimetype argument does not affect which
            // entry is removed.
            IISOle.MimeMapClass ppvlist = new IISOle.MimeMapClass();

            ppvlist.Extension = ext;
            ppvlist.MimeType = mimetype;

            try
            {
                int ismime = IsMimeExist(ppvlist, siteindex);
                Minonex.Lib.Backend.ActionLog.Info("MSGID_WVH_1238103", ismime.ToString());

                // When the only entry is the match, the property is cleared rather than removing
                // the single value, and committed at once.
                if (ismime == 0 && en.Properties["MimeMap"].Count == 1)
                {
                    en.Properties["MimeMap"].Clear();
                    en.CommitChanges();
                    return;
                }
                else
                {
                    // Removes the entry at the position found by IsMimeExist.
                    en.Properties["MimeMap"].RemoveAt(ismime);
                }
            }
            catch (Exception exp)
            {
                // Any failure is rethrown with only the original message, without the inner
                // exception.
                throw new Exception(exp.Message);
            }
            en.CommitChanges();
        }

        /// <summary>
        /// Function to list mime mappings
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public PropertyValueCollection ListMimeMap(int index)
        {
            // Returns the live MimeMap value collection of the site's ROOT.
            PropertyValueCollection pvc = PropertyCollection(index, "MimeMap");
            return pvc;
        }

        /// <summary>
        /// Reads a named property of the site ROOT. The entry is closed before the collection is
        /// returned, and any read error becomes an exception whose text mentions MIME types
        /// whatever PropName is.
        /// </summary>
        private static PropertyValueCollection PropertyCollection(int index, string PropName)
        {
            PropertyValueCollection pvc;
            DirectoryEntry en;
            en = new DirectoryEntry("IIS://localhost/w3svc/" + index.ToString() + "/root");

            try
            {
                pvc = en.Properties[PropName];
                en.Close();
            }
            catch (Exception exp)
            {
                if (en != null)
                {

                    en.Close();
                }
                throw new Exception("Unable to get the MIME types of the website." + exp.Message);
            }
            return pvc;
        }

        /// <summary>
        /// Function to convert the custom error code from
        /// array list to hash table
        /// </summary>
        /// <param name="ceal">error code for ArrayList </param>
        /// <returns>returns the hashtable error code</returns>
        public Hashtable CustomErrorsArrayListToHashtable(ArrayList ceal)
        {
            // HTTPErrors entries have the form "code,subcode,type,target".
            // "404,*,FILE,D:\e\404.htm" becomes key "404,*" and value "FILE,D:\e\404.htm". An
            // entry with fewer than four fields throws, and a repeated code pair throws from Add.
            Hashtable ht = new Hashtable();
            foreach (string errcode in ceal)
            {
                string[] compnts = errcode.Split(',');
                ht.Add(compnts[0] + "," + compnts[1], compnts[2] + "," + compnts[3]);
            }
            return ht;
        }

        /// <summary>
        /// Function to convert the custom error code from
        /// hashtable to array list
        /// </summary>
        /// <param name="ht">error code fro hashtable</param>
        /// <returns>returns the array list error code</returns>
        public ArrayList CustomErrorsHashtableToArrayList(Hashtable ht)
        {
            // Inverse of the conversion above: each key and value are joined with a comma, in
            // Hashtable order.
            ArrayList ceal = new ArrayList();
            foreach (string key in ht.Keys)
            {
                ceal.Add(key + "," + ht[key]);
            }
            return ceal;
        }

        /// <summary>
        /// Function to get default custom error code
        /// </summary>
        /// <returns>default error code</returns>
        private Hashtable GetDefaultCustomErrors()
        {
            // Descriptions of error codes keyed "code,subcode", where "*" stands for all subcodes.
            // They label listings and fill in codes the site has not customised.
            Hashtable ht = new Hashtable();
            ht.Add("400,*", "Bad request");
            ht.Add("401,1", "Logon failed");
            ht.Add("401,2", "Logon failed due to server configuration");
            ht.Add("401,3", "Unauthorized due to ACL on resource");
            ht.Add("401,4", "Authorization failed by filter");
            ht.Add("401,5", "Authorization failed by ISAPI/CGI application");
            ht.Add("401,6", "You are not authorized to view this page");
            ht.Add("401,7", "You are not authorized to view this page");
            ht.Add("403,1", "Execute access forbidden");
            ht.Add("403,2", "Read access forbidden");
            ht.Add("403,3", "Write access forbidden");
            ht.Add("403,4", "SSL required");
            ht.Add("403,5", "SSL 128 required");
            ht.Add("403,6", "IP address rejected");
            ht.Add("403,7", "Client certificate required");
            ht.Add("403,8", "Site access denied");
            ht.Add("403,9", "Too many users");
            ht.Add("403,10", "Invalid configuration");
            ht.Add("403,11", "Password change");
            ht.Add("403,12", "Mapper denied access");
            ht.Add("403,13", "Client certificate revoked");
            ht.Add("403,14", "Directory listing denied");
            ht.Add("403,15", "Client Access Licenses exceeded");
            ht.Add("403,16", "Client certificate untrusted or invalid");
            ht.Add("403,17", "Client certificate has expired or is not yet valid");
            ht.Add("403,18", "Cannot execute request from the current application pool");
            ht.Add("403,19", "Cannot execute CGI applications in the current application pool on the Web server");
            ht.Add("403,20", "Passport Login Failed");
            ht.Add("404,*", "Not found");
            ht.Add("404,1", "Site not found");
            ht.Add("404,2", "The page cannot be found");
            ht.Add("404,3", "The page cannot be found");
            ht.Add("405,*", "Method not allowed");
            ht.Add("406,*", "Not acceptable");
            ht.Add("407,*", "Proxy authentication required");
            ht.Add("412,*", "Precondition Failed");
            ht.Add("414,*", "Request-URI too long");
            ht.Add("415,*", "The page cannot be returned");
            ht.Add("500,*", "Internal server error");
            ht.Add("500,12", "Application restarting");
            ht.Add("500,13", "Server too busy");
            ht.Add("500,14", "The request cannot be processed due to application configuration errors on the Web server");
            ht.Add("500,15", "Requests for Global.asa not allowed");
            ht.Add("500,16", "The page you are requesting cannot be accessed due to UNC authorization settings that are  configured incorrectly on the Web server.");
            ht.Add("500,17", "The URL Authorization store for the page you requested cannot be found on the Web server, therefore your credentials cannot be verified.");
            ht.Add("500,18", "URL Authorization store could not be opened");
            ht.Add("500,19", "Bad file metadata");
            ht.Add("500,100", ".asp ASP error");
            ht.Add("501,*", "Not implemented");
            ht.Add("502,*", "Bad gateway");
            return ht;
        }

        /// <summary>
        /// Function to get the custom error for the site index
        /// </summary>
        /// <param name="index">Site index</param>
        /// <returns>Returns the hash table of custom errors</returns>
        private Hashtable GetCustomErrorsForSite(int index)
        {
            // Reads the site ROOT's HTTPErrors list and converts it to the code-pair table.
            string metapath = "IIS://localhost/w3svc/" + index + "/root";
            ArrayList ceal = m_eblib.GetMultiszProperty(metapath, "HTTPErrors");
            Hashtable ht = CustomErrorsArrayListToHashtable(ceal);
            return ht;
        }

        /// <summary>
        /// Function to list the custom errors
        /// </summary>
        /// <param name="index">site index</param>
        /// <returns>Returns the list of custom errors</returns>
        public ArrayList ListCustomErrors(int index)
        {
            // Merges the defaults into the site's table. An absent code gets "DEFAULT,," + label;
            // a present one gets its value plus the label. "405,*" becomes "405,*,DEFAULT,,Method
            // not allowed".
            Hashtable sht;
            Hashtable dc = GetDefaultCustomErrors();
            sht = GetCustomErrorsForSite(index);
            foreach (string errcode in dc.Keys)
            {
                string value = (string)dc[errcode];
                if (sht.Contains(errcode) == false)
                {
                    sht.Add(errcode, "DEFAULT,," + value);
                }
                else
                {
                    // Customised codes keep their type and target and gain the label:
                    // "404,*,FILE,D:\e\404.htm,Not found". Codes not in the defaults stay without
                    // a label.
                    sht[errcode] = sht[errcode] + "," + value;
                }
            }
            return CustomErrorsHashtableToArrayList(sht);
        }

        /// <summary>
        /// Function to set a custom error
        /// </summary>
        /// <param name="index">site index</param>
        /// <param name="errorcode">error code to be customized</param>
        /// <param name="newvalue">newvalue to be stored</param>
        private void SetCustomError(int index, string errorcode, string newvalue)
        {
            // Reads the whole list, adds or replaces one code pair, and writes the whole list
            // back.
            Hashtable ht = GetCustomErrorsForSite(index);
            ht[errorcode] = newvalue;
            ArrayList errlist = CustomErrorsHashtableToArrayList(ht);
            string metapath = "IIS://localhost/w3svc/" + index + "/root";
            m_eblib.SetMultiszProperty(metapath, "HTTPErrors", errlist);
        }

        /// <summary>
        /// Function to set the custom error URL
        /// </summary>
        /// <param name="index">Site index</param>
        /// <param name="errorcode">Erro code</param>
        /// <param name="path">path to set the custom error URL</param>
        /// <param name="domainfstpath">domain path</param>
        public void SetCustomErrorURL(int index, string errorcode, string path, string domainfstpath)
        {
            // path is a URL path such as "/errors/404.htm", which must contain a "/". The folder
            // part "/errors" names a metabase node whose physical Path is looked up.
            string serverfilepath;

            //Since the second part is the file name, we have to remove that before checking for teh path increments
            string site_path = path.Substring(0, path.LastIndexOf("/"));
            // A doubled slash before the file name leaves a trailing "/"; it is dropped so
            // "/a//x.htm" looks up "/a".
            if (site_path.EndsWith("/"))
            {
                site_path = site_path.Substring(0, site_path.Length - 1);
            }

            try
            {
                // A node that cannot be read means the URL cannot be mapped to a folder on disk.
                serverfilepath = (string)m_eblib.GetProperty("IIS://localhost/w3svc/" + index + "/root" + site_path, "Path");
            }
            catch
            {
                throw new Exception("Invalid custom error URL specified");
            }

            // The file part "/404.htm" is appended to the node's physical folder, and the result
            // must exist inside domainfstpath.
            if (IsValidPath(serverfilepath + path.Substring(path.LastIndexOf("/")), domainfstpath, true) == false)
            {
                throw new Exception("Invalid custom error URL specified");
            }

            // Stored as "URL,<path>" under the given code pair.
            string errcode = "URL," + path;
            SetCustomError(index, errorcode, errcode);
        }

        /// <summary>
        /// The IIS help templates folder under %WINDIR%, ending with a backslash so a file name can
        /// follow directly.
        /// </summary>
        private string GetCustomErrorsDir()
        {
            string winpath = System.Environment.ExpandEnvironmentVariables("%WINDIR%");

            return winpath + @"\Help\iisHelp\common\";
        }

        /// <summary>
        /// Function to set the custom error file
        /// </summary>
        /// <param name="index"></param>
        /// <param name="errorcode"></param>
        /// <param name="path"></param>
        /// <param name="domainfstpath">Domain Physical path to read the directory</param>
        public void SetCustomErrorFile(int index, string errorcode, string path, string domainfstpath, ref Hashtable ht)
        {
            // "[System Path]\404b.htm" becomes "<windir>\Help\iisHelp\common\404b.htm" and is not
            // checked further. Any other path must be an existing file inside domainfstpath.
            if (path.StartsWith(c_systempath) == true)
            {
                path = path.Replace(c_systempath, GetCustomErrorsDir());
            }
            else if (IsValidPath(path, domainfstpath, true) == false)
            {
                throw new Exception(_("MSGID_WVH_33A7D967"));
            }
            // Stored as "FILE,<path>" under the code pair.
            string errcode = "FILE," + path;
            SetCustomError(index, errorcode, errcode);

            // "pooltype" is required. When it is 0 the site uses its reseller's shared pool, whose
            // identity is granted read and execute on the error file.
            int pooltype = (int)ht["pooltype"];

            MinonexBackendLib.PermissionsInfo[] applpermissions = new MinonexBackendLib.PermissionsInfo[1];

            if (pooltype == 0)
            {
                // The identity name is read from the shared pool's WAMUserName property.
                Hashtable wamidt = GetApplicationPoolProperties(c_sharedpoolprefix + (string)ht["ResellerName"]);
                string wamuser = (string)wamidt["WAMUserName"];
                MinonexBackendLib.FSPermissions permissionlib = new MinonexBackendLib.FSPermissions();
                applpermissions[0] = new MinonexBackendLib.PermissionsInfo(wamuser, MinonexBackendLib.AccessMask.FILE_GENERIC_READ | MinonexBackendLib.AccessMask.FILE_GENERIC_EXECUTE);
                permissionlib.AddFSPermissions(path, false, applpermissions);
            }

        }

        /// <summary>
        /// Function to create custom error file
        /// </summary>
        /// <param name="path">stores the custom file path</param>
        /// <param name="fileName">stores the custom file name</param>
        /// <param name="fileData">stores the custom file data</param>
        public void CreateCustomErrorFile(string path, string fileName, byte[] fileData)
        {

            // Creates the folder if needed, refuses to overwrite an existing file, and writes the
            // bytes through the file helper.
            MinonexBackendLib.FileManager fileManager = new MinonexBackendLib.FileManager();

            if (!fileManager.ExistsDir(path))
            {

                fileManager.CreateDir(path);

            }

            string fullpathname = path + "\\" + fileName;

            if (File.Exists(fullpathname))
            {
                throw new Exception("File Already Exist with this name.");
            }
            try
            {
                fileManager.CreateFile(fullpathname, fileData);
            }
            catch (Exception exp)
            {
                // Write failures are rethrown with the original message appended to a fixed
                // prefix.
                throw new Exception("Unable to create custom error file." + exp.Message);
            }
        }

        /// <summary>
        /// Function to get the custom error of a site
        /// </summary>
        /// <param name="index">Stores site index</param>
        /// <param name="errorcode">stores custom error code</param>
        /// <returns></returns>
        public string GetCustomError(int index, string errorcode)
        {
            // Returns "code,type,target,label" for one code pair. A code without site settings
            // returns "code,DEFAULT,,label".
            Hashtable sht;
            string val;
            Hashtable dc = GetDefaultCustomErrors();
            sht = GetCustomErrorsForSite(index);

            if (sht.Contains(errorcode) == true)
            {
                val = (string)sht[errorcode];
                string[] valit = val.Split(',');
                string htmltmpl_root = GetCustomErrorsDir();

                // Field 1 of the stored value is the target; a target inside the IIS help folder
                // (case-insensitive) is shown in token form.
                if (valit[1].ToUpper().StartsWith(htmltmpl_root.ToUpper()))
                {
                    // "FILE,C:\WINDOWS\Help\iisHelp\common\404b.htm" becomes "404,*,FILE,[System
                    // Path]\404b.htm,Not found"; the token ends with a backslash, as the folder
                    // does.
                    string newfilepath = c_systempath + valit[1].Substring(htmltmpl_root.Length);
                    val = errorcode + "," + valit[0] + "," + newfilepath + "," + dc[errorcode];
                }
                else
                {
                    // Other targets, such as URL entries, are returned as stored. A code with no
                    // default label adds an empty label, because a missing Hashtable key yields
                    // null.
                    val = errorcode + "," + sht[errorcode] + "," + dc[errorcode];
                }
            }
            else
            {
                val = errorcode + ",DEFAULT,," + dc[errorcode];
            }

            return val;
        }

        /// <summary>
        /// Function to remove custome error code
        /// </summary>
        /// <param name="index">site index</param>
        /// <param name="errorcode">custom error code</param>
        public void RemoveCustomError(int index, string errorcode)
        {
            Hashtable sht;
            sht = GetCustomErrorsForSite(index);
            // Removing a code that is not set changes nothing, and the list is still written back.
            // Afterwards the code shows as DEFAULT in listings.
            sht.Remove(errorcode);
            ArrayList errlist = CustomErrorsHashtableToArrayList(sht);
            string metapath = "IIS://localhost/w3svc/" + index + "/root";
            m_eblib.SetMultiszProperty(metapath, "HTTPErrors", errlist);
        }

        /// <summary>
        /// Function to register the component
        /// </summary>
        /// <param name="path">component path</param>
        /// <returns>returns registered component</returns>
        public bool RegisterComponent(string path)
        {
            // Runs regsvr32 silently on the path. Quotes the caller added are trimmed and one pair
            // is added, and a null path becomes "".
            bool result = true;
            string regdllargs = " -s \"" + (path ?? "").Trim('"') + "\"";

            int res = m_eblib.Execute("regsvr32.exe", regdllargs);

            // Returns false only when the helper reports -99; every other exit code counts as
            // success.
            if (res != -99)
            {
                result = true;
                return result;
            }
            else
            {
                result = false;

            }
            return result;
        }

        /// <summary>
        /// Function to unregister component
        /// </summary>
        /// <param name="path">component bath</param>
        /// <returns>returns unregistered component</returns>
        public bool UnRegisterComponent(string path)
        {
            // Same as RegisterComponent with the unregister switch; again only -99 gives false.
            bool result = true;
            string regdllargs = " -s -u \"" + (path ?? "").Trim('"') + "\"";

            int res = m_eblib.Execute("regsvr32.exe", regdllargs);

            if (res != -99)
            {
                result = true;
                return result;
            }
            else
            {
                result = false;

            }
            return result;
        }

        /// <summary>
        /// Returns its argument unchanged, so message ids pass through as the text of exceptions
        /// and log entries.
        /// </summary>
        public static string _(string str)
        {
            return str;
        }

        /// <summary>
        /// Turns a comma-separated list of metabase site ids into "id,ServerComment" entries;
        /// "14,15" gives "14,&lt;description of 14&gt;", "15,&lt;description of 15&gt;". An empty
        /// string gives an empty list.
        /// </summary>
        public ArrayList ListSubDomains(string subdomainlist)
        {
            ArrayList sldl = new ArrayList();

            if (subdomainlist != "")
            {
                string[] stopbypasslist = ((string)subdomainlist).Split(',');
                string temps;
                for (int i = 0; i < stopbypasslist.Length; i++)
                {
                    temps = (string)m_eblib.GetProperty("IIS://localhost/w3svc/" + stopbypasslist[i], "ServerComment");
                    sldl.Add(stopbypasslist[i] + "," + temps);
                }

            }

            return sldl;
        }

        /// <summary>
        /// Removes the whole site node with the given id.
        /// </summary>
        public void DeleteSubDomain(string metaid)
        {
            m_eblib.RemoveMetaObject(c_w3svcpath, metaid, "IIsWebServer");
        }

        /// <summary>
        /// Returns pool names keyed by their position 0..n-1 as ints, in the order the helper lists
        /// them.
        /// </summary>
        public Hashtable GetApplicationPoolList()
        {
            ArrayList apppoollist = m_eblib.ListMetaObjects(c_apppoolspath, "IISApplicationPool");
            Hashtable aphl = new Hashtable();

            for (int i = 0; i < apppoollist.Count; i++)
            {
                aphl.Add(i, (string)apppoollist[i]);
            }

            return aphl;

        }

        /// <summary>
        /// Reads a pool's settings and converts them to display form: identity name, CPU limit in
        /// whole units, memory limits divided by 1024, a bool per optional policy, and the number
        /// of sites using the pool.
        /// </summary>
        public Hashtable GetApplicationPoolProperties(string poolname)
        {
            string[] defpoolprops;
            int sitespresent;
            defpoolprops = new string[] { 
                "AppPoolIdentityType", 
                "IdleTimeout",
                "AppPoolQueueLength", 
                "CpuLimit", 
                "CpuResetInterval", 
                "CpuAction", 
                "PeriodicRestartTime", 
                "PeriodicRestartRequests", 
                "PeriodicRestartMemory", 
                "PeriodicRestartPrivateMemory", 
                "MaxProcesses",
                "WAMUserName"
            };

            Hashtable ht = m_eblib.GetMetaProperties(c_apppoolspath + "/" + poolname, defpoolprops);

            string username;

            // Identity types 0, 1 and 2 are the built-in service accounts; 3 is the configured
            // user in WAMUserName; anything else is shown as "Unknown".
            switch ((int)ht["AppPoolIdentityType"])
            {
                case 0: username = "Local System";
                    break;
                case 1: username = "Local Service";
                    break;
                case 2: username = "Network Service";
                    break;
                case 3: username = (string)ht["WAMUserName"];
                    break;
                default: username = "Unknown";
                    break;
            }

            ht.Add("PoolIdentity", username);

            // The stored limit is divided by 1000 with integer division: 50000 gives 50, and 999
            // gives 0.
            int temp = (int)ht["CpuLimit"];
            temp = temp / 1000;

            ht["CpuLimit"] = temp;
            ht.Add("IdleTimeoutPolicy", (int)ht["IdleTimeout"] == 0 ? false : true);
            ht.Add("RequestQueuePolicy", (int)ht["AppPoolQueueLength"] == 0 ? false : true);
            // Derived after the division, so a stored limit below 1000 reports the policy as off.
            ht.Add("CpuPolicy", (int)ht["CpuLimit"] == 0 ? false : true);
            ht.Add("RestartaftertimePolicy", (int)ht["PeriodicRestartTime"] == 0 ? false : true);
            ht.Add("RestartafterrequestsPolicy", (int)ht["PeriodicRestartRequests"] == 0 ? false : true);
            // Divided by 1024: 512000 gives 500. A value below 1024 becomes 0, so the matching
            // policy reports off.
            ht["PeriodicRestartMemory"] = (int)ht["PeriodicRestartMemory"] / 1024;
            ht["PeriodicRestartPrivateMemory"] = (int)ht["PeriodicRestartPrivateMemory"] / 1024;
            ht.Add("RestartvirtualmemoryPolicy", (int)ht["PeriodicRestartMemory"] == 0 ? false : true);
            ht.Add("RestartphysicalmemoryPolicy", (int)ht["PeriodicRestartPrivateMemory"] == 0 ? false : true);

            // Counts sites whose ROOT AppPoolId equals the pool name exactly, scanning every site.
            // Virtual directories such as preview links are not counted.
            sitespresent = 0;
            ArrayList sitelist = m_eblib.ListMetaObjects(c_w3svcpath, "IIsWebServer");
            for (int i = 0; i < sitelist.Count; i++)
            {
                string apppoolname = (string)m_eblib.GetProperty("IIS://localhost/w3svc/" + (string)sitelist[i] + "/root", "AppPoolId");
                // The match is case-sensitive.
                if (apppoolname == poolname)
                {
                    sitespresent++;
                }
            }
            ht.Add("Numberofsites", sitespresent);

            return ht;
        }

        /// <summary>
        /// Reverses GetApplicationPoolProperties: each disabled policy writes 0, enabled limits are
        /// scaled back up, and MaxProcesses is copied. All policy flags must be present as bools.
        /// </summary>
        public void SetApplicationPoolProperties(string poolname, ref Hashtable props)
        {

            Hashtable nht = new Hashtable();

            nht["IdleTimeout"] = (bool)props["IdleTimeoutPolicy"] == true ? props["IdleTimeout"] : 0;

            nht["AppPoolQueueLength"] = (bool)props["RequestQueuePolicy"] == true ? props["AppPoolQueueLength"] : 0;

            int temp;
            // CPU limit 50 is stored as 50000. The reset interval and action are written only when
            // the CPU policy is on.
            if ((bool)props["CpuPolicy"] == true)
            {
                temp = Convert.ToInt32(props["CpuLimit"]);
                temp = temp * 1000;
                nht["CpuLimit"] = temp;
                nht["CpuResetInterval"] = props["CpuResetInterval"];
                nht["CpuAction"] = props["CpuAction"];
            }
            else nht["CpuLimit"] = 0;

            nht["PeriodicRestartTime"] = (bool)props["RestartaftertimePolicy"] == true ? props["PeriodicRestartTime"] : 0;

            nht["PeriodicRestartRequests"] = (bool)props["RestartafterrequestsPolicy"] == true ? props["PeriodicRestartRequests"] : 0;

            nht["PeriodicRestartMemory"] = (bool)props["RestartvirtualmemoryPolicy"] == true ? props["PeriodicRestartMemory"] : 0;

            nht["PeriodicRestartPrivateMemory"] = (bool)props["RestartphysicalmemoryPolicy"] == true ? props["PeriodicRestartPrivateMemory"] : 0;

            int temp1;
            // Memory limits are scaled by 1024, so 500 becomes 512000; a disabled policy writes 0.
            if ((bool)props["RestartvirtualmemoryPolicy"] == true)
            {
                temp1 = Convert.ToInt32(props["PeriodicRestartMemory"]);
                nht["PeriodicRestartMemory"] = temp1 * 1024;
            }
            else nht["PeriodicRestartMemory"] = 0;

            if ((bool)props["RestartphysicalmemoryPolicy"] == true)
            {
                temp1 = Convert.ToInt32(props["PeriodicRestartPrivateMemory"]);
                nht["PeriodicRestartPrivateMemory"] = temp1 * 1024;
            }
            else nht["PeriodicRestartPrivateMemory"] = 0;

            // MaxProcesses is copied without checking or conversion.
            nht["MaxProcesses"] = props["MaxProcesses"];

            m_eblib.SetMetaProperties(c_apppoolspath + "/" + poolname, nht);
        }

        /// <summary>
        /// Grants the anonymous user read and execute and the owner write and delete on path, in
        /// one call so both entries are applied together.
        /// </summary>
        public void SetUserPermissions(string path, string owneruser, string anonymoususer, string[] filterlist)
        {
            MinonexBackendLib.FSPermissions permissionlib = new MinonexBackendLib.FSPermissions();
            MinonexBackendLib.PermissionsInfo[] sitepermissions = new MinonexBackendLib.PermissionsInfo[2];

            sitepermissions[0] = new MinonexBackendLib.PermissionsInfo(anonymoususer, MinonexBackendLib.AccessMask.FILE_GENERIC_READ | MinonexBackendLib.AccessMask.FILE_GENERIC_EXECUTE);
            sitepermissions[1] = new MinonexBackendLib.PermissionsInfo(owneruser, MinonexBackendLib.AccessMask.FILE_GENERIC_WRITE | MinonexBackendLib.AccessMask.DELETE);

            permissionlib.AddFSPermissions(path, true, sitepermissions);

        }

        /// <summary>
        /// Writes a welcome page like OldCreateDefaultPageForSite but with only the user account
        /// and help sections. When GetServerFQDN returns a value, the link uses
        /// "&lt;FQDN&gt;/admin".
        /// </summary>
        private void CreateDefaultPageForUserSite(string path, string sitename, string cpurl)
        {
            if (GetServerFQDN() != null)
            {
                cpurl = GetServerFQDN() + "/admin";
            }

            // The StreamWriter creates or overwrites the file at path.
            StreamWriter sw = new StreamWriter(path);


            sw.WriteLine("<!doctype HTML public \"-//W3C//DTD HTML 4.0 Frameset//EN\">");
            sw.WriteLine("<html><head><title>DefaultHomePage</title>");
            sw.WriteLine("<meta http-equiv=content-type content=\"text/html; charset=windows-1252\">");
            sw.WriteLine("<meta name=generator-major-version content=0.1>");
            sw.WriteLine("<meta name=generator-minor-version content=1>");
            sw.WriteLine("<meta name=filetype content=kadov>");
            sw.WriteLine("<meta name=filetype-version content=1>");
            sw.WriteLine("<meta name=page-count content=1>");
            sw.WriteLine("<meta name=layout-height content=1851>");
            sw.WriteLine("<meta name=layout-width content=504>");
            sw.WriteLine("</head>");
            sw.WriteLine("<body bgcolor=\"#FFFFFF\">");
            sw.WriteLine("<p><font color=\"#003366\"><b><font face=\"Arial, Helvetica, sans-serif\" size=4>Welcome to " + sitename + "!</font></b></font> </p>");
            sw.WriteLine("<p align=\"left\"><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2 color=\"#003366\">This is a place-holder for the " + sitename + " home page. </font></p>");

            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=3 color=\"#003366\"><b><font face=\"Arial, Helvetica, sans-serif\"><br>");
            sw.WriteLine("If you are a user account holder:</font></b></font></p>");
            sw.WriteLine("<blockquote>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>");
            sw.WriteLine("<a href=\"https://" + cpurl + "\" target=\"_blank\">Log in to the User Administrator interface</a> to start managing your account (you might want to bookmark this link).</font></p>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>Through the User Administrator interface you can:</font></p>");
            sw.WriteLine("<ul><li><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>View or change your account information</font></li>");
            sw.WriteLine("<li><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>Send and receive email messages (if enabled for your site)</font><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>");
            sw.WriteLine("</font></li></ul>");
            sw.WriteLine("</blockquote>");

            sw.WriteLine("<hr style=\"float: aligncenter; width: 50%;\"\talign=center width=66%>");

            sw.WriteLine("<p><strong style=\"font-weight: bold;\"><b><font face=\"Arial, Helvetica, sans-serif\" size=3 color=\"#003366\"><a name=Create></a>About Web</font></b></strong><b><strong><font face=\"Arial, Helvetica, sans-serif\" size=3 color=\"#003366\"> sites </font></strong></b></p>");
            sw.WriteLine("<blockquote>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>Web sites are servers connected to the Internet. On Web sites, you can publish Web pages in a format called HTML (Hyper Text Markup Language). Anyone with a computer connected to the Internet can view Web pages using programs called a browsers, such as Microsoft Internet Explorer or AOL/Netscape Navigator. You can also use Web sites to send and receive email over the Internet.</font></p>");
            sw.WriteLine("</blockquote>");
            sw.WriteLine("<p><strong style=\"font-weight: bold;\"><b><font face=\"Arial, Helvetica, sans-serif\" size=3 color=\"#003366\">Creating and publishing Web pages</font></b></strong></p>");
            sw.WriteLine("<blockquote>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2>The easiest way to create a Web page is to use a Web authoring-tool, also called an HTML-authoring tool. Some of the more common authoring tools are <a href=\"http://wp.netscape.com/communicator/composer/v4.0/index.html\" target=_blank style=\"font-size: 10pt;\">Composer</a>, which is free and available from Netscape, <a href=\"http://www.microsoft.com/frontpage/\" target=_blank style=\"font-size: 10pt;\">FrontPage</a>, which is available for purchase from Microsoft, and <a href=\"http://www.macromedia.com/software/dreamweaver/\" target=_blank style=\"font-size: 10pt;\">Dreamweaver</a>, which is available for purchase from Macromedia. <span class=expandtext>These tools write the HTML code for you as you compose your page. Using them is similar to using a word processor such as Microsoft Word. </span></font></p>");
            sw.WriteLine("<p><font face=\"Verdana, Arial, Helvetica, sans-serif\" size=2><span class=expandtext>");
            sw.WriteLine("As an alternative, you can create Web pages by writing the HTML code yourself in a text editor program such as Notepad. </span>Pointers to learning HTML include <a href=\"http://www.mcli.dist.maricopa.edu/tut/\" target=_blank>Writing HTML: A tutorial for creating Web pages</a>, <a href=\"http://hotwired.lycos.com/webmonkey/\" target=_blank>Web Monkey</a>, <a href=\"http://builder.com.com/\" target=_blank>CNET Web Builder</a>, <a href=\"http://htmlgoodies.earthweb.com/\" target=_blank>HTML Goodies</a>, <a href=\"http://info.med.yale.edu/caim/manual/contents.html\" target=_blank>Yale Web Style Guide</a>, and <a href=\"http://www.w3.org/MarkUp/\" target=_blank>W3C HTML Homepage</a>.</font></p>");
            sw.WriteLine("</blockquote>");
            sw.WriteLine("</body></html>");

            sw.Close();
        }


        /// <summary>
        /// Method used to delete the user site.
        /// </summary>
        /// <param name="ht"></param>
        public void DestroyW3SVCUser(ref Hashtable ht)
        {
            // Needs RootDir, userName (an "@" name), SiteIndex and AnonymousUserName in the table.
            string sitestoreroot = (string)ht["RootDir"];
            string userName = (string)ht["userName"];
            string siteindex = ht["SiteIndex"].ToString();
            string anonymoususername = (string)ht["AnonymousUserName"];

            string metapath = "IIS://localhost/w3svc/" + siteindex + "/ROOT";


            //Delete the virtual directory
            string shortusername = GetUserName(userName);
            m_eblib.RemoveMetaObject(metapath, shortusername, "IIsWebVirtualDir");

            //Since the delete for directory needs a valid directory path, it was shifted after the virtualdirectory deletion
            CleanupUserDirs(userName, anonymoususername, sitestoreroot, shortusername);

        }

        /// <summary>
        /// Removes the link at RootDir\Users\&lt;full userName&gt;\wwwroot, deletes
        /// RootDir\inetpub\wwwroot\&lt;short name&gt; if present, then deletes the anonymous user.
        /// The link uses the full name and the folder uses the short one.
        /// </summary>
        public void CleanupUserDirs(string userName, string AnonymousUserName,string RootDir, string ShortUserName)
        {

            //Delete the symbolic link directory
            m_eblib.DeleteLink(RootDir + "\\Users\\" + userName + "\\wwwroot");

            string dirpath;

            dirpath = RootDir + "\\inetpub\\wwwroot\\" + ShortUserName;
            if (Directory.Exists(dirpath) == true)
            {
                Directory.Delete(dirpath, true);
            }
            DeleteIUserWebSite(AnonymousUserName);
        }

        /// <summary>
        /// Returns the text before the first "@"; a name without "@" comes back whole.
        /// </summary>
        private string GetUserName(string UPNName)
        {
            string[] user_split = UPNName.Split('@');
            return user_split[0];
        }

        /// <summary>
        /// Starting a user site only turns read access back on for the user's virtual directory.
        /// </summary>
        public void StartW3SVCUser(ref Hashtable ht)
        {
            string userName = (string)ht["userName"];
            string siteindex = ht["SiteIndex"].ToString();
            string siteusernamepath = "IIS://localhost/w3svc/" + siteindex + "/ROOT/" + GetUserName(userName);

            m_eblib.SetProperty(siteusernamepath, "accessread", true);
        }

        /// <summary>
        /// Stopping denies read access on the user's virtual directory; the site itself keeps
        /// running.
        /// </summary>
        public void StopW3SVCUser(ref Hashtable ht)
        {
            string userName = (string)ht["userName"];
            string siteindex = ht["SiteIndex"].ToString();
            string siteusernamepath = "IIS://localhost/w3svc/" + siteindex + "/ROOT/" + GetUserName(userName);

            m_eblib.SetProperty(siteusernamepath, "accessread", false);

        }

        /// <summary>
        /// Returns the index of the first site whose ServerComment equals servercomment exactly,
        /// case-sensitive. It returns -1 when none matches or when any lookup fails.
        /// </summary>
        public int GetSiteIndex(string servercomment)
        {

            try
            {
                ArrayList sitelist = m_eblib.ListMetaObjects(c_w3svcpath, "IIsWebServer");
                for (int i = 0; i < sitelist.Count; i++)
                {
                    string servc = (string)m_eblib.GetProperty("IIS://localhost/w3svc/" + (string)sitelist[i], "ServerComment");
                    if (servc == servercomment)
                    {
                        return Convert.ToInt32(sitelist[i]);
                    }
                }
            }
            catch
            {
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Returns the site's ServerComment, the description that GetSiteIndex searches by.
        /// </summary>
        public string GetSiteName(int siteindex)
        {
            return (string)m_eblib.GetProperty("IIS://localhost/w3svc/" + siteindex.ToString(), "ServerComment");
        }



    }

}
