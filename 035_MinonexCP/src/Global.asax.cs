using System;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Threading;
using System.Globalization;

using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.common;
using Minonex.CP.services;
using Minonex.CP.Lib.Pages;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;

namespace Minonex.CP
{
	using ResourceManager = System.Resources.ResourceManager;

	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		public Global()
		{
			InitializeComponent();
		}		

		private static Assembly SDPResolveEventHandler(object sender, ResolveEventArgs args)
		{
			Trace.WriteLine(string.Format("Resolve Assembly Event: {0}", args.Name));
			PluginManager pm = PluginManager.Instance;
			return pm.GetAssembly(args.Name);
		}
		
		private static void SDPAssemblyLoadHandler(object sender, AssemblyLoadEventArgs args)
		{
			Trace.WriteLine("Assembly loaded: " + args.LoadedAssembly.FullName);
		}
		
		private static void SDPDomainUnload(object sender, EventArgs args)
		{
			Trace.WriteLine("Domain Unload");
		}
		
		protected void Application_Start(Object sender, EventArgs e)
		{
			Application["ASPnetMenuLicenseKey"] = "This edition of ASP.NET Menu is licensed for the Minonex, Inc. SDP.NET application only.";
			LocalLog.MaxDaysToKeepLogs = 1;
			LocalLog.ShowPageName = false;
			LocalLog.ShowThreadId = false;
			// Logs are written at debug level with the "CP_" prefix and kept for one day; each log
			// stream is passed to addTraceListener.
			LocalLog.Init(LogLevel.Debug, null, "CP_", new AddTraceListener(addTraceListener));
			Trace.WriteLine(string.Format("Control Panel Application Started. PID = {0}", Process.GetCurrentProcess().Id));

        	// Localized strings are read from file-based "unify" resources under the application's
        	// resources folder and shared through Application state.
        	ResourceManager dbResource = ResourceManager.CreateFileBasedResourceManager("unify", Minonex.CP.Lib.Globals.ExactApplicationPath + "\\resources" , null);
			Application[ResConsts.ResourceManager] = dbResource;

			ConnectionManager.ProvEngineType = LoadProvEnginePlugin();
			// Assemblies the runtime cannot find are handed to the plugin manager; loads and
			// domain unload are only traced.
			AppDomain.CurrentDomain.AssemblyResolve +=new ResolveEventHandler(SDPResolveEventHandler);
			AppDomain.CurrentDomain.AssemblyLoad +=new AssemblyLoadEventHandler(SDPAssemblyLoadHandler);
			AppDomain.CurrentDomain.DomainUnload += new EventHandler(SDPDomainUnload);
			Application[ResConsts.ExactAppPath] = Minonex.CP.Lib.Globals.ExactApplicationPath;
		}

		private Type LoadProvEnginePlugin()
	    {	    	    
    		// Appliance installs load a different connection assembly; both must contain the type
    		// named below.
    		string assemblyName = Globals.IsAppliance ? "Minonex.PEConnection.WWP" : "PEConnection";

        	// Find the PEConnectionAssembly and create an instance of the connection class.
        	Assembly asm = AppDomain.CurrentDomain.Load( assemblyName );
        	// GetType returns null if the type is missing, so the engine type is null rather than
        	// an exception here.
        	Type peType = asm.GetType("Minonex.PEConnection.ProvEngineConn");        	
        	return peType;
	    }

		private void addTraceListener( Stream stream, string name )
		{    				
			Trace.Listeners.Add( new CPTraceListener( stream, name ) );
		}		

		protected void Session_Start(Object sender, EventArgs e)
		{
			Trace.WriteLine(string.Format("Session started. ID = {0}", Session.SessionID));
			if (Session.IsNewSession)
			{
				Trace.WriteLine("Session is a new session. Set the session timeout value.");
				// Only a new session gets the configured timeout, so a session keeps the value it
				// started with.
				Session.Timeout = Globals.SessionTimeOutValue;
			}
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{			
		}
		
		protected void Application_AuthenticateRequest(object sender, EventArgs e)
		{
			if(!Request.IsAuthenticated)
				return;
			// Only forms tickets carry the role string; other identities keep their principal
			// unchanged.
			if(!(Context.User.Identity is FormsIdentity))
				return;
			
			FormsIdentity id = (Context.User.Identity as FormsIdentity);
			FormsAuthenticationTicket ticket = id.Ticket;
			string roleStr = ticket.UserData;
			string[] newroles = new string[]{};
			// Each role also gets every lower role, so a check for "siteadmin" passes for ispadmin
			// and reseller too. An unknown string leaves the user with no roles.
			switch (roleStr)
			{
				case "ispadmin":	// isp > org < user > site < admin
					newroles = new string[]{"ispadmin", "reseller", "siteadmin", "useradmin"};
					break;
				case "reseller":
					newroles = new string[]{"reseller", "siteadmin", "useradmin"};
					break;
				case "siteadmin":
					newroles = new string[]{"siteadmin", "useradmin"};
					break;
				case "useradmin":
					newroles = new string[]{"useradmin"};
					break;
			}
			// Create a new Generic Principal
			IPrincipal genericUser = new GenericPrincipal(Context.User.Identity, newroles);
			Context.User = genericUser;
		}

		protected void Application_Error(Object sender, EventArgs e)
		{
		}
		

		protected void Session_End(Object sender, EventArgs e)
		{
			Trace.WriteLine(string.Format("Session ended.   ID = {0}", Session.SessionID));
		}

		protected void Application_End(Object sender, EventArgs e)
		{
        	ResourceManager dbResource = (ResourceManager)Application[ResConsts.ResourceManager];
        	dbResource.ReleaseAllResources();
		}

		/// <summary>
		/// Application_PreRequestHandlerExecute
		/// 
		/// This function initializes the CultureInfo of the thread for the incoming
		/// request.  
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Application_PreRequestHandlerExecute(object sender, EventArgs e)
		{
			if (Context == null)
				return;
			
			if (Context.Handler == null)
				return;

			if(!(Context.Handler is NavBaseForm))
			  return;

			NavBaseForm page = (NavBaseForm) Context.Handler;
			// PreparePage is hooked to the page's Init so it runs before the page's own code.
			page.Init += new EventHandler(PreparePage);


			if (Context.Session != null)
			{
				CultureInfo ci = (CultureInfo) Context.Session[ResConsts.Culture];
				if (ci != null)
				{
					// don't change the culture to the Thread is it is a neutral.
					// e.g. an English would have their burger menu show up in URDU.
					if (!ci.IsNeutralCulture)
						Thread.CurrentThread.CurrentCulture = ci;
						
					Thread.CurrentThread.CurrentUICulture = ci;
				}
			}
			
		}
		
		/// <summary>
		/// PreparePage
		/// 
		/// This function is used to handle those tasks that need to be done before any other code in the
		/// page is executed.  
		/// </summary>
		private void PreparePage(object sender, EventArgs e)
		{
			// list of query parameters that will be used by peerrver later for use in ppeenadmin
			string[] peoptions = new string[] { "syncdb", "loglevel", "pefail" };

			// store options passed within to peerrver session
			// for use later
			if (Session != null)
			{
				// The listed query values are copied into session with the "peoption-" prefix for
				// later use.
				foreach (string peoption in peoptions)
				{
					if (Request[peoption] != null)
					{
						Session["peoption-" + peoption] = Request[peoption].ToString();
					}
				}
			}
			{
				NavBaseForm page = sender as NavBaseForm;
				if (page == null)
					return ;


				// Pages are never cached, so pages shown after login are not served from cache.
				page.Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);

				try
				{
					page.Login = ConnectionManager.CurrentProvEngine().Login;
				}
				catch (Exception)
				{
					string ito;
					// A missing login on a brand-new session is reported to the time-out page as a
					// timeout; otherwise timedOut is false.
					if(Session.IsNewSession)
					{
						ito = string.Format("?timedOut={0}", "true");
						Trace.WriteLine(string.Format("TimeOut in the Frontend because of new session. SessionID = {0}", Session.SessionID));
					}
					else
						ito = string.Format("?timedOut={0}", "false");

					// Passing true ends the response here, so CheckAccess never runs without a
					// login.
					Response.Redirect(Minonex.CP.Lib.Globals.TimeOutPath + ito, true);
					return;
				}
				
				page.CheckAccess();
			}
		}
		
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion
	}
}
