using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace CommunityServer.Components
{
	/// <summary>
	/// The platform's own exception: it carries a CSExceptionType (which message the user sees),
	/// and the request it happened in, so Log can store it with the data provider.
	/// </summary>
	[Serializable]
	public class CSException : ApplicationException
	{
		private CSExceptionType exceptionType = CSExceptionType.UnknownError;
		private CreateUserStatus createUserStatus = CreateUserStatus.UnknownFailure;
		private ApplicationType applicationType = ApplicationType.Unknown;
		private string userAgent = string.Empty;
		private string ipAddress = string.Empty;
		private string httpReferrer = string.Empty;
		private string httpVerb = string.Empty;
		private string httpPathAndQuery = string.Empty;

		public CSException(CreateUserStatus status) : base()
		{
			Init();
			// Stays UnknownError: the caller of user creation reads CreateUserStatus instead.
			createUserStatus = status;
		}

		public CSException(CSExceptionType t) : base()
		{
			Init();
			exceptionType = t;
		}

		public CSException(CSExceptionType t, string message) : base(message)
		{
			Init();
			exceptionType = t;
		}

		public CSException(CSExceptionType t, string message, Exception inner) : base(message, inner)
		{
			Init();
			exceptionType = t;
		}

		public CSException(CSExceptionType t, ApplicationType applicationType, string message) : base(message)
		{
			Init();
			exceptionType = t;
			this.applicationType = applicationType;
		}

		/// <summary>
		/// Copies the details of the current web request; outside a request they stay empty.
		/// </summary>
		private void Init()
		{
			HttpContext context = HttpContext.Current;
			if (context == null)
				return;

			try
			{
				HttpRequest request = context.Request;
				userAgent = request.UserAgent ?? string.Empty;
				ipAddress = request.UserHostAddress ?? string.Empty;
				httpReferrer = request.UrlReferrer == null ? string.Empty : request.UrlReferrer.ToString();
				httpVerb = request.HttpMethod ?? string.Empty;
				httpPathAndQuery = request.Url.PathAndQuery;
			}
			catch (HttpException)
			{
				// No request is available (for instance during application start).
			}
		}

		#region Properties

		public CSExceptionType ExceptionType
		{
			get { return exceptionType; }
		}

		public CreateUserStatus CreateUserStatus
		{
			get { return createUserStatus; }
		}

		public ApplicationType ApplicationType
		{
			get { return applicationType; }
		}

		/// <summary>
		/// The exception type as the number stored with the log entry.
		/// </summary>
		public int Category
		{
			get { return (int)exceptionType; }
		}

		public string UserAgent
		{
			get { return userAgent; }
		}

		public string IPAddress
		{
			get { return ipAddress; }
		}

		public string HttpReferrer
		{
			get { return httpReferrer; }
		}

		public string HttpVerb
		{
			get { return httpVerb; }
		}

		public string HttpPathAndQuery
		{
			get { return httpPathAndQuery; }
		}

		/// <summary>
		/// With no message given, the name of the exception type is the message.
		/// </summary>
		public override string Message
		{
			get
			{
				string message = base.Message;
				if (Globals.IsNullorEmpty(message) || message == DefaultMessage)
					return exceptionType.ToString();
				return message;
			}
		}

		private static readonly string DefaultMessage = new ApplicationException().Message;

		#endregion

		/// <summary>
		/// A hash that groups repeats of the same failure on one site: same site, same category
		/// and same innermost exception text.
		/// </summary>
		public string GetHashCode(int settingsID)
		{
			string source = settingsID.ToString() + "|" + Category.ToString() + "|" + GetBaseException().ToString();
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(source));
				return Convert.ToBase64String(hash);
			}
		}

		/// <summary>
		/// Logs the exception for the current site.
		/// </summary>
		public void Log()
		{
			int settingsID = 0;
			try
			{
				CSContext context = CSContext.Current;
				if (context != null)
					settingsID = context.SettingsID;
			}
			catch
			{
				// The site cannot be told (no settings reachable); the entry goes under site 0.
			}
			Log(settingsID);
		}

		public void Log(int settingsID)
		{
			CommonDataProvider.Instance().LogException(this, settingsID);
		}
	}
}
