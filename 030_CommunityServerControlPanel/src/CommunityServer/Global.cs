/*
 * Handles the web application's lifecycle. At start it registers a cache-loader error handler that
 * logs failures, starts the task manager from the "CommunityServer/Tasks" configuration section,
 * and logs a start event. At end it logs a stop event, adding the runtime's shutdown message and
 * stack when reflection can read them, and then stops the task manager. The remaining handlers are
 * empty.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.Common.Caching;
using Valbeto.Tasks;

namespace CommunityServer {
    public class Global : System.Web.HttpApplication {
        protected void Application_Start(object sender, EventArgs e) {
            CSCache.SetCacheLoaderErrorHandler(
                delegate(string cacheKey, Exception ex) {
                    CSContext context = CSContext.Current;
                    // With no current CSContext, for example when a cache refresh runs outside a
                    // request, the error is logged under settings id 0.
                    int settingsId = 0;
                    if (context != null)
                        settingsId = context.SettingsID;
                    // A null cache key is written as the text "null", so the message is still
                    // built.
                    CSException cse = new CSException(CSExceptionType.Unknown, "Exception occured while creating/refreshing cacheKey '" + (cacheKey == null ? "null" : cacheKey) + "'.", ex);
                    cse.Log(settingsId);
                }
            );

            var config = CSConfiguration.GetConfig().GetConfigSection("CommunityServer/Tasks");
            TaskManager.Initialize(config);
            TaskManager.Instance().Start();
            CommunityServer.Components.EventLogs.Info("CS.Web Started", "Application", 200);
        }

        protected void Application_End(object sender, EventArgs e) {
            string message = "CS.Web Stopped";
            // Reads the non-public static field _theRuntime of HttpRuntime. If the field is not
            // found, runtime stays null and the plain message is logged.
            FieldInfo theRuntime = typeof(System.Web.HttpRuntime).GetField("_theRuntime", BindingFlags.NonPublic | BindingFlags.Static);
            HttpRuntime runtime = theRuntime == null ? null : (HttpRuntime)theRuntime.GetValue(null);

			if (runtime != null)
			{
				string shutDownMessage = (string)runtime.GetType().InvokeMember("_shutDownMessage",
					BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField,
					null, runtime, null);

				string shutDownStack = (string)runtime.GetType().InvokeMember("_shutDownStack",
					BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField,
					null, runtime, null);


				// Produces "CS.Web Stopped", a blank line, "_shutDownMessage=<reason>", a blank
				// line, "_shutDownStack=<stack>".
				message = string.Format("{0}\r\n\r\n_shutDownMessage={1}\r\n\r\n_shutDownStack={2}", message, shutDownMessage, shutDownStack);
			}

			CommunityServer.Components.EventLogs.Info("CS.Web Stopped " + message, "Application", 201);
            // Tasks are stopped only after the stop event is written.
            TaskManager.Instance().Stop();
        }

        protected void Application_Error(object sender, EventArgs e) {
        }

        protected void Session_Start(object sender, EventArgs e) {

        }

        protected void Application_BeginRequest(object sender, EventArgs e) {
        }

        protected void Application_EndRequest(object sender, EventArgs e) {
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e) {

        }

        protected void Session_End(object sender, EventArgs e) {

        }
    }
}
