/*
 * Manages a per-site statistics report area: provisioning creates a reports folder and a webalizer
 * folder under the site's home directory, registers a "webalizer" virtual directory under the
 * site's IIS root that points at the reports folder, and writes a placeholder index page and a
 * config file. Folder, file and metabase changes go through one backend object chosen in the
 * constructor. Destroy undoes the virtual directory and webalizer folder, Export and Import copy
 * the reports folder to or from a data folder, and the Get methods parse report files into
 * dictionaries.
 */
using System;
using System.IO;
using System.Collections;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
// using Minonex.WVH.ServiceBackenPlugin; (nothing of it is used here)
// using Minonex.WVH.ServiceBackend; (nothing of it is used here)
using Minonex.Lib.WVH;
using Minonex.Lib.Backend;
// using Minonex.IIS; (nothing of it is used here)
using Minonex.Services.Webalizer.Backend;
// using MinonexInterfaces; (nothing of it is used here)

using MinonexBackendLib;

namespace Minonex.Services.Webalizer.Backend 
{
	public class WebalizerVirtualServiceComponent : VirtualServiceComponent 
	{
	    /// <summary>
	    /// Folder name used for the on-disk reports folder, as its key in the directory set created
	    /// at provisioning, and as the subfolder that Export and Import copy.
	    /// </summary>
	    private const string c_fs = "reports";

	    private SiteData site;
	    private EDictionary vsconfig;
	    
	    public WebalizerSvcConfig config;
	    
	    /// <summary>
	    /// Every directory, file and metabase change goes through this object, but the Get methods
	    /// read report files directly with StreamReader.
	    /// </summary>
	    private MinonexServiceBackend m_eblib_RemoteObject;
	    private string m_sitename;

	    /// <summary>
	    /// Site index that IISPath places in the metabase path.
	    /// </summary>
	    [Import("Index", PluginType.InstancePlugin, "w3svc")]
                IntProperty IISIndex;
	    
	    	    
	    /// <summary>
	    /// ReportsPath and WebalizerPath, and through them every file path below, are built from
	    /// this value each time they are read.
	    /// </summary>
	    [Import("homedir", PluginType.SitePlugin)]
	         StringProperty HomeDirectory;

	    [Import("URL", "w3svc")]
	         StringProperty URL;
	        

	    public static string _( string str) { return str; }

	    public WebalizerVirtualServiceComponent( 
	        VirtualServiceComponentData vscData, 
		IVirtualService vs, 
		SiteData site
		) 
		: base( vscData, vs, site)
	    {
	        this.site = site;
		vsconfig = ((ConfigData) vs.Data).config;
		m_sitename = ((OUData) site).Name;
		// In appliance mode the backend runs in-process; otherwise a remoting proxy to the server
		// named in Data.ServerName is used, so each later backend call crosses the network.
		if ( Minonex.WVH.Constants.APPLIANCE_MODE )
		{
		    m_eblib_RemoteObject = new MinonexServiceBackend();
		}
		else
		{
		    m_eblib_RemoteObject = (MinonexServiceBackend) Activator.GetObject(
		          typeof(ServiceBackendInterface),
			  "tcp://" + Data.ServerName + ":19638/MinonexServiceBackend");
		}
	    }

	    public override void Provision( ) 
	    {
		ActionLog.Info( ("MSGID_WVH_54DDE49"), m_sitename);

		try 
		{
		    AddWebalizerOrg( );
		}
		catch (Exception e) 
		{
		    ActionLog.Err("webalizer provision action failed {0}", e.Message);
		    // Rethrown after logging so a failed provision reaches the caller; AddWebalizerOrg has
		    // already rolled back the steps it completed.
		    throw;
		}
	    } 

	    public override void Destroy( ) 
	    {
	        ActionLog.Info( ("MSGID_WVH_20D3CA0C"), m_sitename);

		try 
		{
		    DelWebalizerOrg( );
		}
		catch (Exception e) 
		{
		    // Unlike Provision, a failure here is only logged, so the site's teardown goes on even
		    // when removal fails.
		    ActionLog.Warn( ("MSGID_WVH_21FA8D87"), e.Message);
		}
	    }

	    public override void Export(string datafolderpath)
	    {
	        try
		{
		    // With data folder F the target is F\reports, mirroring the reports folder under the
		    // home directory.
		    string destpath = String.Format("{0}\\{1}",
						    datafolderpath,c_fs);

		    ActionLog.Info( ("MSGID_WVH_35614BCF"), ReportsPath, destpath);
            
		   // We dont expect site dir to be there so let it continue.
    		   m_eblib_RemoteObject.RecursiveDirectoryCopy(
		          ReportsPath, 
			  destpath,
			  null);
		}
		catch (Exception e)
		{
		    ActionLog.Warn( ("MSGID_WVH_1C6EC067"), e.Message);
		}
	    }

	    public override void Import(string datafolderpath)
	    {
	        try
		{
		    // Reverse of Export: copies F\reports back into ReportsPath, and a failure is only
		    // logged.
		    string sourcepath = String.Format("{0}\\{1}",
						      
						      datafolderpath,c_fs );
		    
		    ActionLog.Info( ("MSGID_WVH_19D3757E"), sourcepath,ReportsPath);
		    
		   // We dont expect any folder to be there so let it continue.
		   m_eblib_RemoteObject.RecursiveDirectoryCopy(	  
			 sourcepath,
			 ReportsPath,
			  null);
		}
		catch (Exception e)
		{
		    ActionLog.Warn( ("MSGID_WVH_F90A9E4"), e.Message);
		}
	    }
	    
	    [SvcMethod( UpdateMode.None)]
	    public EDictionary GetWebalizerUrl()
	    {
	        // The "webalizer" virtual directory maps to ReportsPath, so this URL serves the
	        // index.html written there at provisioning.
	        string dest_url = URL.Invoke() + "/webalizer/index.html";

		Hashtable hsh = new Hashtable();
		hsh.Add("url", dest_url);
		return (EDictionary) hsh;
	    }

	    [SvcMethod( UpdateMode.None)]
	    public EDictionary GetWebalizerUser()
	    {
	        string user="";
		
		if ( Minonex.WVH.Constants.APPLIANCE_MODE )
		{
		    user = site.AdminUserName;
		}
		else
		{
		    // Outside appliance mode the admin name keeps its part before the first '@', and the
		    // OU key's ID becomes the new suffix.
		    user = site.AdminUserName.Substring(0, site.AdminUserName.IndexOf('@')) +
		                    "@" + ((Key) Data.OUID).ID;
		}
		
		Hashtable hsh = new Hashtable();
		hsh.Add("user", user);
		return (EDictionary) hsh;
	    }
	    
	    [SvcMethod( UpdateMode.None)]
	    public EDictionary[] GetMonthlyTotals()
	    {
                ArrayList array = new ArrayList();
		
	        try
		{
		    using (StreamReader rd = new StreamReader(WebalizerHistFilePath))
		    {
			// read one file at a time
			string line;
			// Each history line yields one dictionary, with fields taken by position from a split
			// on single spaces: month, year, hits, files, sites, KBytes, first day, last day,
			// pages, visits.
			while ( ( line = rd.ReadLine()) != null )
			{
			    // jul 2000 1089   307   415 253.1 18  8    0    0
			    // format is <word><space>
			 
			    string[] tokens = line.Split(' ');
			 
			    EDictionary dict = new EDictionary();
			 
			    dict["Month"] = Convert.ToInt32(tokens[0]);
			    dict["Year"] = Convert.ToInt32(tokens[1]);
			    dict["Hits"] = Convert.ToUInt32(tokens[2]);
			    dict["Files"] = Convert.ToUInt32(tokens[3]);
			    dict["Sites"] = Convert.ToUInt32(tokens[4]);
			    dict["KBytes"] = Convert.ToDouble(tokens[5]);
			    dict["FirstDay"] = Convert.ToUInt32(tokens[6]);
			    dict["LastDay"] = Convert.ToUInt32(tokens[7]);
			    dict["Pages"] = Convert.ToUInt32(tokens[8]);
			    dict["Visits"] = Convert.ToUInt32(tokens[9]);

			    array.Add(dict);
			}
		    }
		}
		catch (FileNotFoundException) {}

		// data is not in chronological order, so reverse it
		array.Reverse();

		// A missing file is caught above, so the result is then an empty array; any other read or
		// parse error propagates to the caller.
		return (EDictionary[]) array.ToArray(typeof(EDictionary));
	    }
	    
	    [SvcMethod( UpdateMode.None)]
	    public EDictionary[] GetDailyTotals()
	    {
                ArrayList array = new ArrayList();
		
	        try
		{
		    string[] lines = new String[36];
		    using (StreamReader rd = new StreamReader(WebalizerStateFilePath))
		    {
			// read lines until EOF
			string line;
			int number_of_lines_read = 0;
			while ( ( line = rd.ReadLine()) != null )
			{
			    lines[number_of_lines_read++] = line;

		            if (number_of_lines_read == lines.Length)
		            {
		                // only need the first 36 lines of this file
		                break;
		            }
			}
		    }

		    // 2000 02 1     15      0.0     0 15    15
		    // 108       50       0.0 4 50 50
		    // format is <word><space>
		 
		    string[] tokens = lines[1].Split(' ');

		    int year= Convert.ToInt32(tokens[0]);
		    int month = Convert.ToInt32(tokens[1]);
		    int last_day = Convert.ToInt32(tokens[2]);

		    // last_day sets how many daily rows are read; last_day 3, for example, reads lines[5],
		    // lines[6] and lines[7] as days 1 to 3.
		    for (int i = 0; i < last_day; ++i)
		    {
			EDictionary dict = new EDictionary();

			dict["Year"] = year;
			dict["Month"] = month;
			dict["Day"] = (i + 1);

			// daily data starts at line 5
			tokens = lines[i + 5].Split(' ');

			// Daily rows order fields differently from history rows: KBytes comes third here,
			// before Sites.
			dict["Hits"] = Convert.ToUInt32(tokens[0]);
			dict["Files"] = Convert.ToUInt32(tokens[1]);
			dict["KBytes"] = Convert.ToDouble(tokens[2]);
			dict["Sites"] = Convert.ToUInt32(tokens[3]);
			dict["Pages"] = Convert.ToUInt32(tokens[4]);
			dict["Visits"] = Convert.ToUInt32(tokens[5]);

			array.Add(dict);
		    }
		}
		catch (FileNotFoundException) {}

		// data is not in chronological order, so reverse it
		array.Reverse();

		return (EDictionary[]) array.ToArray(typeof(EDictionary));
	    }

	    private string IISPath 
	    {
		 get 
		 { 
		     // Metabase path of the site root; the "webalizer" virtual directory is created and
		     // removed beneath it.
		     return String.Format( @"IIS://localhost/w3svc/{0}/ROOT", IISIndex.Invoke( ) ) ; 
		 }
	    }
	    
	    private string ReportsPath 
	    {
		 get 
		 { 
		     // With home directory H this is H\reports, which holds the state, history and
		     // placeholder index files.
		     return String.Format(@"{0}\{1}", HomeDirectory.Invoke( ), c_fs) ; 
		 }
	    }

	    private string WebalizerPath 
	    {
		 get 
		 { 
		     // H\webalizer, which holds the config file; DelWebalizerOrg deletes this folder,
		     // while ReportsPath is left in place.
		     return String.Format(@"{0}\webalizer", HomeDirectory.Invoke( )) ; 
		 }
	    }

	    private string WebalizerConfFilePath 
	    {
		 get 
		 { 
		     return String.Format(@"{0}\webalizer.conf", WebalizerPath) ; 
		 }
	    }

	    private string WebalizerStateFilePath 
	    {
		 get 
		 { 
		     return String.Format(@"{0}\webalizer.current", ReportsPath) ; 
		 }
	    }

	    private string WebalizerHistFilePath 
	    {
		 get 
		 { 
		     return String.Format(@"{0}\webalizer.hist", ReportsPath) ; 
		 }
	    }

	    private string WebalizerDefaultFilePath 
	    {
		 get 
		 { 
		     return String.Format(@"{0}\index.html", ReportsPath) ; 
		 }
	    }

	    private void AddWebalizerOrg() 
	    {
			// Each flag is set only after its step succeeds, so the catch block undoes just the
			// completed steps.
			bool ReportsPathCreated = false, referencecreated = false;
			
	        // Both folders are kept in one table so that rollback deletes the same set that was
	        // created.
	        Hashtable to_create = new Hashtable(2);
			to_create.Add( c_fs, ReportsPath );
			to_create.Add( "webalizer", WebalizerPath );
			
			try 
			{         
				m_eblib_RemoteObject.CreateDirectories(to_create);
				ReportsPathCreated = true;
				m_eblib_RemoteObject.CreateMetaObject( IISPath, @"webalizer", "IIsWebVirtualDir");
				
				// If CreateMetaObject throws, this stays false and only the directories are rolled
				// back.
				referencecreated = true;
				
				string webalizer_url = IISPath + @"/webalizer";
				m_eblib_RemoteObject.SetProperty(webalizer_url, @"path" , ReportsPath); //For exposing the "reports" directory as virtual dir 
	
				string[] report_index = {
				    "No reports to display at this hour."
				};
					
				// Gives the URL from GetWebalizerUrl a page to serve right after provisioning.
				m_eblib_RemoteObject.CreateFile( WebalizerDefaultFilePath, report_index); 
	
				// OutputDir is ReportsPath, the same folder where GetMonthlyTotals and
				// GetDailyTotals look for the history and state files.
				string[] webalizer_config = {
				    "OutputDir " + ReportsPath,
				    "HostName  " + m_sitename,
				    "HideReferrer  " + m_sitename,
				    "LogType       clf",
				    "Incremental\tyes",
				    "Incremental\tyes",
				    "HideURL\t\t*.gif",
				    "HideURL\t\t*.GIF",
				    "HideURL\t\t*.jpg",
				    "HideURL\t\t*.JPG",
				    "HideURL\t\t*.png",
				    "HideURL\t\t*.PNG",
				    "HideURL\t\t*.ra",
				    "SearchEngine\tyahoo.com\tp=",
				    "SearchEngine\taltavista.com\tq=",
				    "SearchEngine\tgoogle.com\tq=",
				    "SearchEngine\teureka.com\tq=",
				    "SearchEngine\tlycos.com\tquery=",
				    "SearchEngine\thotbot.com\tMT=",
				    "SearchEngine\tmsn.com\t\tMT=",
				    "SearchEngine\tinfoseek.com\tqt=",
				    "SearchEngine\twebcrawler\tsearchText=",
				    "SearchEngine\texcite\t\tsearch=",
				    "SearchEngine\tnetscape.com\tsearch=",
				    "SearchEngine\tmamma.com\tquery=",
				    "SearchEngine\talltheweb.com\tquery=",
				    "SearchEngine\tnorthernlight.com  qr=",
				    "PageType\t    htm*",
				    "PageType\t    shtm*",
				    "PageType\t    cgi",
				    "PageType\t    phtml",
				    "PageType\t    php*",
				    "PageType\t    pl",
				    "ReallyQuiet\tno"
				};
				    
				m_eblib_RemoteObject.CreateFile( WebalizerConfFilePath, webalizer_config); 
	        }
	        catch(Exception e) 
	        {
	            if( referencecreated)
		        m_eblib_RemoteObject.RemoveMetaObject(IISPath, @"webalizer", "IIsWebVirtualDir");
	            if( ReportsPathCreated)
		        m_eblib_RemoteObject.DeleteDirectories(to_create);
				
				// Only the message of the original exception is kept, with an "Error : " prefix;
				// Provision logs this and rethrows it.
				throw new Exception(String.Format(@"Error : {0}", e.Message));
	        }
	    }

	    private void DelWebalizerOrg() 
	    {
	        try 
	        {	    
		    // The virtual directory is removed first; if that throws, the folder delete is skipped
		    // and Destroy only logs a warning.
		    m_eblib_RemoteObject.RemoveMetaObject(IISPath, @"webalizer", "IIsWebVirtualDir");
		    m_eblib_RemoteObject.DeleteDir(WebalizerPath);
	        }
	        catch(Exception e) 
	        {
		    throw new Exception(String.Format(@"Error : {0}", e.Message)); 
	        }
	    }

	}
 }
