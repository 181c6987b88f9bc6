using System;
using System.Collections;
using System.Text;

using System.Net.Sockets;

// using Minonex.HumanServer.Backend; (nothing of it is used here)
// using Minonex.Patterns.Factory; (nothing of it is used here)

using Minonex.Lib;
// using Minonex.Lib.NetToolKit; (nothing of it is used here)

using System.Reflection;

using Microsoft.Win32;

namespace Minonex.Services.frontpage.Backend
{
	//Main class for frontpage- Actions on Services(SCI, FrontPage)

	public class frontpageBackendServer : MarshalByRefObject, frontpageRemotingInterface
	{
		private const string c_fpportprefix = "/LM/W3SVC/";
		private const string c_anonusergroupprefix = "anonfp_";
		private const string c_w3svcpath = "IIS://localhost/w3svc/" ;
		private MinonexBackendLib.MinonexServiceBackend m_eblib;
		private string m_owsadmpath;

		public frontpageBackendServer()
		{
			m_eblib = new MinonexBackendLib.MinonexServiceBackend();
			RegistryKey opfrontpage = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Shared Tools\\Web Server Extensions\\5.0");
			// If "Location" is absent, the default install path under Program Files is used.
			// OpenSubKey returns null when the key is missing, so the Close call below would then
			// throw.
			this.m_owsadmpath = (string)opfrontpage.GetValue("Location", System.Environment.GetEnvironmentVariable("programfiles") + "\\Common Files\\Microsoft Shared\\web server extensions\\50");
			this.m_owsadmpath += "\\bin\\owsadm.exe";
			opfrontpage.Close();
		}

		/// <summary>
		/// Quote a single command line argument so that it is passed to
		/// owsadm.exe as one argument.
		/// </summary>
		private static string QuoteArgument(string value)
		{
			// A null value becomes an empty quoted argument, so the argument count on the command
			// line stays the same.
			if (value == null)
				return "\"\"";

			StringBuilder sb = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char ch in value)
			{
				if (ch == '\\')
				{
					backslashes++;
					continue;
				}
				if (ch == '"')
				{
					// A quote is preceded by backslashes, so each pending backslash is doubled and
					// one more escapes the quote. Example: a\" becomes a\\\".
					sb.Append('\\', backslashes * 2 + 1);
					sb.Append('"');
				}
				else
				{
					// Backslashes not followed by a quote are literal and are copied unchanged.
					sb.Append('\\', backslashes);
					sb.Append(ch);
				}
				backslashes = 0;
			}
			// Trailing backslashes are doubled so they do not escape the closing quote. Example:
			// C:\dir\ becomes "C:\dir\\".
			sb.Append('\\', backslashes * 2);
			sb.Append('"');
			return sb.ToString();
		}

		/// <summary>
		/// Execute a frontpage command using owsadm.exe
		///	
		/// This version of the function captures the stdout output.
		/// </summary>

		private void ExecuteFrontPageCommand (string args, out string stdout)
		{
			Minonex.Lib.LocalLog.Info("**args=" + args);
			string stderr;
			int status;

			m_eblib.ExecuteCommand(m_owsadmpath, args, out status, out stdout, out stderr);

			if (status != 0)
			{
				// Both streams go into the message, so the caller sees owsadm's own error text.
				throw new Exception ("Frontpage command failed, args=" + args + ", stdout=" + stdout + ", stderr=" + stderr);
			}
		}


		/// <summary>
		/// Execute a frontpage command using owsadm.exe
		///	
		/// This version of the function does not look for the
		/// stdout output. 
		/// </summary>

		private void ExecuteFrontPageCommand (string args)
		{
			string stdout;
			ExecuteFrontPageCommand (args, out stdout);
		}

		/// <summary>
		/// Return the parameter for -m , given the machine index.
		/// </summary>
		private string GetPort (string index)
		{
			// Example: index "3" gives "/LM/W3SVC/3".
			return c_fpportprefix + index;
		}

		/// <summary>
		/// Change a FrontPage Property
		/// This version of the function calls the owsadm tool for
		/// changing virtual web properties.
		/// </summary>
		private void SetFrontPageProperty(string index, string propertyname, string propertyvalue )
		{
			string command;
			// An empty value deletes the property instead of setting it to an empty string.
			if (propertyvalue=="")
				command =
				"-o deleteproperty " +
				"-m " + QuoteArgument(GetPort (index)) + " " +
				"-pn " + QuoteArgument(propertyname) ;
			else
				command =
				"-o setproperty " +
				"-m " + QuoteArgument(GetPort (index)) + " " +
				"-pn " + QuoteArgument(propertyname) + " " +
				"-pv " + QuoteArgument(propertyvalue) ;
			
			ExecuteFrontPageCommand(command);
		}

		/// <summary>
		/// Change multiple FrontPage Properties
		/// This version of the function just calls SetFrontPageProperty,
		/// which calls the owsadm tool for changing virtual web
		/// properties.
		/// </summary>
		private void SetFrontPageProperties(string index, Hashtable ht)
		{
			// Properties are set one at a time. If one fails, the earlier ones stay set and the
			// rest are skipped.
			foreach (string propertyname in ht.Keys )
			{
				SetFrontPageProperty(index, propertyname,(string)ht[propertyname]);
			}
		}

		/// <summary>
		/// Provision Frontpage extensions service for a vitual host.
		/// </summary>
		public void ProvisionFrontPage ( ref Hashtable ht )
		{
			string index 		= (string)ht["index"];
			string author 		= (string)ht["author"];

			string webpath 		= GetPort (index);
			string command      = "-o install " + 
				"-m " + QuoteArgument(webpath) + " " +
				"-u " + QuoteArgument(author) +  " " +
				"-sp PUBLISH" ;

			string anonusergroup = c_anonusergroupprefix + index;
			string anonymoususer = (string)ht["anonymoususer"];

			bool groupCreated = false;
			bool installed    = false;
			try
			{
				//Create new group " anonfp_<index> " and add the anonymous user to it
				m_eblib.CreateGroup( anonusergroup, "Frontpage group" );
				groupCreated = true;
				m_eblib.AddUserToGroup( anonymoususer, anonusergroup );

				ExecuteFrontPageCommand( command );
				installed = true;

				SetFrontPageProperties(index, (Hashtable)ht["props"] );

				// A limit of 0 is passed for the site path after install. Any failure here
				// triggers the same rollback as the earlier steps.
				command      = "-o accountlimits -l 0 -p " + QuoteArgument(webpath) ;
				ExecuteFrontPageCommand( command );
			}
			catch
			{
				// Cleanup runs in reverse order of what succeeded, and the original exception is
				// then rethrown. If cleanup itself fails, its exception replaces the original one.
				if( groupCreated == true )
				{
						m_eblib.DeleteGroup( anonusergroup );
					}
				if( installed == true )
				{
					command      = "-o fulluninstall -m " + QuoteArgument(webpath);
					ExecuteFrontPageCommand( command );
				}
				throw;
			}
		}

		public void DestroyFrontPage ( ref Hashtable ht )
		{
			string index 		= (string)ht["index"];

			string command      = "-o fulluninstall -m " + QuoteArgument(GetPort (index)) ;
			string anonusergroup = c_anonusergroupprefix + index;

			ExecuteFrontPageCommand( command );
			m_eblib.DeleteGroup( anonusergroup );
		}

		public void UpdateItemsFrontPage(ref Hashtable ht)
		{
			string index 		= (string)ht["index"];

			SetFrontPageProperties(index ,(Hashtable)ht["props"] );

		}

		private void SetAuthoring(string index,string username, string sitename, bool bEnable)
		{
			string command;

			if(bEnable)
			{
				command =
					"-o roleusers -c add " +
					"-n author " +
					"-u " + QuoteArgument(username) + " " +
					"-m " + QuoteArgument(GetPort (index)) + " " +
					"-w " + QuoteArgument("//" + sitename) ;
			}
			else
			{
				command =
					"-o roleusers -c del " +
					"-n author " +
					"-u " + QuoteArgument(username) + " " +
					"-m " + QuoteArgument(GetPort (index)) + " " +
					"-w " + QuoteArgument("//" + sitename) ;
			}

			ExecuteFrontPageCommand(command);
		}

		/// <summary>
		/// Runs owsadm -o check for the site. After a successful check the
		/// INTERACTIVE and NETWORK entries are removed again from the ACL of
		/// the site's inetpub folder. If the check fails, the error part of
		/// its output is thrown.
		/// </summary>

		public void CheckFrontPageExtensions(string index,string homedir )
		{
			
			string command = "-o check -m " + QuoteArgument(GetPort (index)) ;
			
			// we check what the result is. We still want not to throw frontpage expceptions unless really needed
			string stdout = "";
			try
			{
				// Only a failed check reaches the outer catch. A failure while resetting the ACL
				// is swallowed by the inner catch.
				ExecuteFrontPageCommand( command, out stdout );
				try
				{
					// we set back the acl to originally expect to not take away access account is not part of admin group
					MinonexBackendLib.PermissionsInfo[] perm = new MinonexBackendLib.PermissionsInfo[2];
					MinonexBackendLib.FSPermissions clsPermission = new MinonexBackendLib.FSPermissions();
					perm[0] = new MinonexBackendLib.PermissionsInfo("INTERACTIVE");
					perm[1] = new MinonexBackendLib.PermissionsInfo("NETWORK");

					// Removes these entries recursively from homedir\inetpub.
					clsPermission.RemoveFSPermissions(homedir + @"\inetpub",true,perm);
				}
				catch
				{
					//not much that can be done give it a pass
				}
    		}
    		catch
    		{
    			// stdout is still empty if the command failed before output was captured. In that
    			// case the generic message is used.
    			int errorindex = stdout.IndexOf("Error");
    			string errmsg;
    			if(  errorindex != -1 ) 
    			{
    				errmsg =  stdout.Substring( errorindex ) ;				
    			}
    			else
    			{
    				errmsg = "Error: FrontPage Server Extensions 2002 are misconfigured";

    			}
    			throw new Exception( errmsg );
    		}

		}

		private string[] ImportPermissionsFileList
		{
			get
			{
				string[] filelist = new string[] {
					"_private\\form.htm.cnt",
					"_private\\form_results.txt",
					"_private\\_vti_cnf\\form.htm.cnt",
					"_private\\_vti_cnf\\form_results.txt"
				};
				return filelist;
			}
		}

		public void ImportSubdomainPermissions(Hashtable ht)
		{
			string homedir 			= (string)ht["homedir"];
			string sitename 		= (string)ht["sitename"];
			string anonymoususer 	= (string)ht["anonymoususer"];
			string fqsubdomainname;
			string basepath;

			ArrayList subdomainlist = (ArrayList)ht["subdomainlist"];
			StringBuilder exceptionmsg = new StringBuilder();
			bool bexception = false;
			// Each subdomain is attempted even if an earlier one fails. All messages are joined
			// and thrown once at the end.
			foreach (string subdomain in subdomainlist ) 
			{
				fqsubdomainname = GetSubdomainName(subdomain,sitename);
				basepath = string.Format("{0}\\{1}",homedir,fqsubdomainname);
				try
				{
					ImportPermissions(anonymoususer, basepath);
				} 
				catch( Exception ex )
				{
					bexception = true;
					exceptionmsg.Append(ex.Message);
					exceptionmsg.Append(" ");
				}
			}
			if( bexception == true )
			{
				throw new Exception(exceptionmsg.ToString());
			}
		}

		public void ImportPermissions(string anonymoususer, string basepath)
		{
			bool partialimport = false;
			string filepath;
			StringBuilder exceptionmsg = new StringBuilder();

			// The user name is inserted with Replace rather than string.Format, so braces in the
			// name are left unchanged.
			exceptionmsg.Append("Unable to set RWX permission for user {0} on following files :");
			exceptionmsg.Replace("{0}",anonymoususer);

			// Every listed file is attempted. The exception lists each file that failed, along
			// with its error message.
			foreach( string filename in ImportPermissionsFileList )
			{
				filepath = string.Format("{0}\\{1}",basepath, filename);

				// Files that do not exist are skipped without an error.
				if(m_eblib.ExistsFile(filepath) == true)
				{
					try
					{
						MinonexBackendLib.PermissionsInfo[] perm = new MinonexBackendLib.PermissionsInfo[1];
						MinonexBackendLib.FSPermissions clsPermission = new MinonexBackendLib.FSPermissions();
						perm[0] = new MinonexBackendLib.PermissionsInfo(anonymoususer, MinonexBackendLib.AccessMask.ReadWriteExecute);
						clsPermission.AddFSPermissions(filepath, false, perm);
					} 
					catch( Exception ex )
					{
						partialimport = true;
						exceptionmsg.Append(filepath);
						exceptionmsg.Append("-");
						exceptionmsg.Append(ex.Message);
						exceptionmsg.Append(" ");
					}
				}
			}
			if( partialimport == true )
			{
				throw new Exception(exceptionmsg.ToString());
			}
		}

		//siteuser methods

		//The owsadm sequence to create a new user is as follows:
		//
		//owsadm -o create -w <subweb> -m /LM/W3SVC/xx -u <userloginname> -sp PUBLISH
		//	if contentuploader==true:
		//
		//		owsadm -o roleusers -c add -n author -u <userloginname> -m /LM/W3SVC/xx -w //<sitename>

		public void ProvisionFrontPageUser(ref Hashtable ht)
		{
			string index		 = (string)ht["index"];
			string username		 = (string)ht["username"];
			string subweb		 = (string)ht["subweb"];
			string sitename		 = (string)ht["sitename"];
			bool contentuploader = (bool)ht["contentuploader"];

			string cmd 			 = "-o create " + 
				"-w " + QuoteArgument(subweb) + " " +
				"-m " + QuoteArgument(GetPort (index)) + " " +
				"-u " + QuoteArgument(username) + " " +
				"-sp PUBLISH" ;

			string userhomedir   = (string)ht["userhomedir"];
			string anonymoususer = (string)ht["anonymoususer"];

			Minonex.Lib.LocalLog.Info("**userhomedir="+userhomedir);


			MinonexBackendLib.FSPermissions clsPermission = new MinonexBackendLib.FSPermissions();
			// The home directory ACL is captured before owsadm runs and is restored at the end of
			// the method.
			MinonexBackendLib.PermissionsInfo[] perm = clsPermission.GetFSPermissions( userhomedir );

			string anonusergroup = c_anonusergroupprefix + index;

			//anonymoususer needs to be added to group if the Virtual host  has not been imported
			m_eblib.AddUserToGroup( anonymoususer, anonusergroup );

			//add this user to group anonfp_<siteindex> to provide r permissions to frontpage files
			m_eblib.AddUserToGroup( username, anonusergroup );

			ExecuteFrontPageCommand( cmd );

			// Authoring is only added here, never removed, because a new user has no author role
			// yet.
			if( contentuploader == true ) //if false, authoring has never been enabled
			{
				SetAuthoring(index,username,sitename,true);
			}

			//set FrontPage filter so that pages would not be checked out. If not set, all
			//users with -c authoring add FP would be able to overwrite each others pages unable to
			//checkout. Bug 10209
			string[] FSFilter = new string[]
				{
					"_private","_vti_cnf","_vti_log","_vti_pvt","_vti_script","_vti_txt"
				};
			clsPermission.SetFSFilter(FSFilter);
			
			// Restores the ACL captured before the create, keeping the filtered FrontPage folders
			// as they are.
			clsPermission.SetFSPermissions( userhomedir, true, perm );
		}

		public void DestroyFrontPageUser(ref Hashtable ht)
		{
			string index		 = (string)ht["index"];
			string username		 = (string)ht["username"];
			string subweb		 = (string)ht["subweb"];
			string sitename		 = (string)ht["sitename"];
			bool contentuploader = (bool)ht["contentuploader"];
			string anonymoususer = (string)ht["anonymoususer"];

			// Sets inherited permissions on the subweb before merging it back into the root web.
			string cmd 			 = "-o setperms " + 
				"-w " + QuoteArgument(subweb) + " " +
				"-i true " +
                "-m " + QuoteArgument(GetPort (index));

			ExecuteFrontPageCommand( cmd );

			//delete the user from the subweb , by merging it with the root web

            cmd          = "-o merge " +
				"-w " + QuoteArgument(subweb) + " " +
                "-m " + QuoteArgument(GetPort (index));
			ExecuteFrontPageCommand( cmd );
		
			string anonusergroup = c_anonusergroupprefix + index;
			// Group membership is removed only after both owsadm commands have succeeded. If
			// either command throws, the memberships stay.
			m_eblib.DeleteUserFromGroup( anonymoususer, anonusergroup );
			m_eblib.DeleteUserFromGroup( username, anonusergroup );
 		}

 		public void UpdateItemsFrontPageUser(ref Hashtable ht)
		{
			string index		 = (string)ht["index"];
			string username		 = (string)ht["username"];
			string subweb		 = (string)ht["subweb"];
			string sitename		 = (string)ht["sitename"];

			// Only the "contentuploader" key has an effect. Other keys are ignored.
			foreach(string key in ht.Keys)	
			{
				switch(key )
				{
					case "contentuploader":
						SetAuthoring(index,username,sitename,(bool)ht["contentuploader"]);
						break;
				}
			}

		}

		private void SetFrontPageGlobalProperty(string propertyname, string propertyvalue )
		{
			string command;

            command =
                "-o setproperty " +
                "-pn " + QuoteArgument(propertyname) + " " +
                "-pv " + QuoteArgument(propertyvalue) ;

			
			ExecuteFrontPageCommand(command);
		}

		private void SetFrontPageGlobalProperties(Hashtable ht)
		{
			foreach (string propertyname in ht.Keys )
			{
				SetFrontPageGlobalProperty(propertyname,(string)ht[propertyname]);
			}
		}

		public void UpdateItemsFrontPageSCI(ref Hashtable ht)
		{
			SetFrontPageGlobalProperties(ht);
     	}

		/// <summary>
		/// function is used to provision the subdomains of a site
		/// requires access to IIS Metadata base to get subdomain name
		/// </summary>
		public void ProvisionFrontPageSubDomain(string siteindex, string sitename,string subdomainindex)
		{
			string fqsubdomainname 	= (string)m_eblib.GetProperty( c_w3svcpath + subdomainindex , "ServerComment");
			string sitepath			= (string)m_eblib.GetProperty( c_w3svcpath + siteindex + "/ROOT", "path" ) ;
			// Strips ".<sitename>" from the end of the full subdomain name. Example:
			// "blog.example.com" with sitename "example.com" gives "blog". This throws if the name
			// is shorter than sitename plus one character.
			string subdomainname	= fqsubdomainname.Substring(0, fqsubdomainname.Length-sitename.Length-1) ;
			string subdomainpath	= sitepath + "\\" + subdomainname;

			string cmd 			 = "-o create " + 
				"-w " + QuoteArgument(subdomainname) + " " +
				"-m " + QuoteArgument(GetPort (siteindex)) + " " +
				"-sp PUBLISH" ;

			Minonex.Lib.LocalLog.Info("**subwebhomedir="+subdomainpath);


			MinonexBackendLib.FSPermissions clsPermission = new MinonexBackendLib.FSPermissions();
			// The ACL is read before the install, which changes permissions on the folder. It is
			// written back after the web is created.
			MinonexBackendLib.PermissionsInfo[] perm = clsPermission.GetFSPermissions( subdomainpath );

			ExecuteFrontPageCommand( cmd );

			//set FrontPage filter so that pages would not be checked out. If not set, all
			//users with -c authoring add FP would be able to overwrite each others pages unable to
			//checkout. Bug 10209
			string[] FSFilter = new string[]
				{
					"_private","_vti_cnf","_vti_log","_vti_pvt","_vti_script","_vti_txt"
				};
			clsPermission.SetFSFilter(FSFilter);
			
			// Restores the ACL read before the create. The filter set just before limits which
			// FrontPage folders this is applied to.
			clsPermission.SetFSPermissions( subdomainpath, true, perm);
		}

		/// <summary>
		/// function will destroy the subdomain webs for the site
		/// </summary>
		public void DestroyFrontPageSubDomain(string siteindex, string sitename,string subdomainindex)
		{
			string fqsubdomainname = GetSubdomainName(subdomainindex, sitename);

			string cmd 			 = "-o merge " +
				"-w " + QuoteArgument(fqsubdomainname) + " " +
				"-m " + QuoteArgument(GetPort (siteindex)) ;

			// Merging the subweb into the root web removes it as a separate web.
			ExecuteFrontPageCommand( cmd );
			
		}

		private string GetSubdomainName(string subdomainindex, string sitename)
		{
			string fqsubdomainname 	= (string)m_eblib.GetProperty( c_w3svcpath + subdomainindex , "ServerComment");
			// Same suffix removal as in ProvisionFrontPageSubDomain. The name must end in "."
			// followed by sitename, or the result is wrong or the call throws.
			return fqsubdomainname.Substring(0, fqsubdomainname.Length-sitename.Length-1) ;
		}
	}
}
