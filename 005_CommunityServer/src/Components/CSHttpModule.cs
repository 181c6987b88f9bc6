using System;
using System.Data.SqlClient;
using System.Web;

namespace CommunityServer.Components
{
	/// <summary>
	/// The platform's HTTP module (registered in web.config). For each request it creates the
	/// CSContext, rewriting the friendly urls of SiteUrls.config to their pages; once the request
	/// is authenticated it resolves the user, which loads the site settings through the data
	/// provider, and announces the known user to the modules. Errors end on the platform's pages:
	/// a failing data provider on the catastrophic error page, other CSExceptions through the
	/// CSException event (the message page).
	/// </summary>
	public class CSHttpModule : IHttpModule
	{
		/// <summary>
		/// Page of Languages/{language}/errors/ shown when the data provider cannot be used; the
		/// text [DataProviderError] in it is replaced by the reason.
		/// </summary>
		public const string DataProviderErrorFile = "DataProvider.htm";
		public const string DataProviderErrorFilter = "[DataProviderError]";

		public void Init(HttpApplication application)
		{
			application.BeginRequest += new EventHandler(Application_BeginRequest);
			application.AuthenticateRequest += new EventHandler(Application_AuthenticateRequest);
			application.Error += new EventHandler(Application_OnError);
		}

		public void Dispose()
		{
		}

		private void Application_BeginRequest(object source, EventArgs e)
		{
			HttpContext context = ((HttpApplication)source).Context;
			CSContext.Create(context, new UrlReWriterDelegate(ReWriteUrl), true);
		}

		/// <summary>
		/// Rewrites the request to the page of the matching site url; false when no url matched.
		/// </summary>
		private static bool ReWriteUrl(HttpContext context)
		{
			UrlReWriteProvider provider = UrlReWriteProvider.Instance();
			string newUrl = provider.GetRewrittenUrl(context);
			if (newUrl == null)
				return false;

			string path = newUrl;
			string queryString = null;
			int index = newUrl.IndexOf('?');
			if (index >= 0)
			{
				path = newUrl.Substring(0, index);
				queryString = newUrl.Substring(index + 1);
			}
			provider.RewriteUrl(context, path, queryString);
			return true;
		}

		private void Application_AuthenticateRequest(object source, EventArgs e)
		{
			CSContext csContext = CSContext.Current;
			User user = csContext.User;
			if (user != null && !user.IsAnonymous)
				CSEvents.UserKnown(user);
		}

		private void Application_OnError(object source, EventArgs e)
		{
			HttpApplication application = (HttpApplication)source;
			HttpContext context = application.Context;

			Exception exception = context.Server.GetLastError();
			if (exception is HttpUnhandledException && exception.InnerException != null)
				exception = exception.InnerException;

			CSException csException = exception as CSException;

			if (IsDataProviderError(exception))
			{
				if (csException == null)
					csException = new CSException(CSExceptionType.FailedToConnectToDB, exception.Message, exception);
				context.Server.ClearError();
				CatastrophicMessage.Write(context, csException, DataProviderErrorFilter, DataProviderErrorFile);
				return;
			}

			if (csException != null)
			{
				try
				{
					csException.Log();
				}
				catch (Exception)
				{
					// The log is itself stored by the data provider; failing to log must not
					// hide the original error.
				}
				CSEvents.CSException(csException);
			}
		}

		/// <summary>
		/// True when the data provider could not be created or could not reach its database.
		/// </summary>
		private static bool IsDataProviderError(Exception exception)
		{
			for (Exception current = exception; current != null; current = current.InnerException)
			{
				if (current is SqlException)
					return true;

				CSException csException = current as CSException;
				if (csException != null)
				{
					switch (csException.ExceptionType)
					{
						case CSExceptionType.NullProvider:
						case CSExceptionType.UnKnownProvider:
						case CSExceptionType.SQLConnectionError:
						case CSExceptionType.FailedToConnectToDB:
						case CSExceptionType.CommunityServerSQLSettingsError:
							return true;
					}
				}
			}
			return false;
		}
	}
}
