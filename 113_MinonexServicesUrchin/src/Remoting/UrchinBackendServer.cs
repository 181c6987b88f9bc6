using System;
using System.IO;
using Microsoft.Win32;
using Minonex.Services.Urchin;
using Minonex.WVH;

namespace Minonex.Remoting.Urchin
{
	/// <summary>The result of an Urchin call: 0, or the exit status of Urchin's tool with what it printed.</summary>
	[Serializable]
	public class UrchinError
	{
		public int ErrorCode;
		public string ErrorMessage;
	}

	/// <summary>Urchin could not be set up for the domain on the server.</summary>
	[Serializable]
	public class UrchinProvisionException : SDPException
	{
		public static readonly string message = _("Urchin could not be set up for {0} on {1}.");
		public static readonly string description = "";

		public UrchinProvisionException(string domain, string server, Exception innerException)
			: base(innerException, message, description, domain, server) {}
	}

	/// <summary>
	/// Keeps a site's Urchin configuration through Urchin's configuration tool (util\uconf-driver
	/// under the UrchinPath of HKLM\Software\Urchin\Urchin4): an account (affiliation) and a
	/// profile named after the domain, the site administrator as the account's user, and one log
	/// source per IIS site (named after its log folder, W3SVC&lt;index&gt;) reading that site's log files.
	/// </summary>
	public class UrchinBackendServer : MarshalByRefObject
	{
		public UrchinError AddOrganization(string domain, string logdir, string homedir, string user, string password, string contactName, string logType)
		{
			UrchinError err = Run("action=add table=affiliation name=" + Quote(domain));
			if (err.ErrorCode == 0)
				err = AddUser(domain, user, password, contactName);
			if (err.ErrorCode == 0)
				err = Run("action=add table=profile name=" + Quote(domain) + " ct_affiliation=" + Quote(domain)
					+ " ct_website=" + Quote("http://" + domain) + " ct_reportdomains=" + Quote(domain));
			if (err.ErrorCode == 0)
				err = AddLogSource(domain, logdir, logType);
			return err;
		}

		public UrchinError DeleteOrganization(string domain, string user, string homedir)
		{
			UrchinError err = DeleteUser(domain, user);
			if (err.ErrorCode == 0)
				err = Run("action=delete table=profile name=" + Quote(domain));
			if (err.ErrorCode == 0)
				err = Run("action=delete table=affiliation name=" + Quote(domain));
			return err;
		}

		/// <summary>Adds the subdomain's IIS site logs (the site's log folder under the main site's log root) to the domain's profile.</summary>
		public UrchinError AddSubDomainLogs(int sdIndex, string domain, string user, string password, string contactName, string homedir, string logType)
		{
			string logdir = Path.Combine(Path.GetDirectoryName(LogLocation(domain)), "W3SVC" + sdIndex);
			return AddLogSource(domain, logdir, logType);
		}

		public UrchinError DeleteSubDomainLogs(int sdIndex, string domain, string homedir)
		{
			return Run("action=delete table=logsource name=W3SVC" + sdIndex);
		}

		/// <summary>
		/// Points the log source of the IIS site at its log folder in the file names of the log
		/// type; with updateTask the profile's processing task is saved again, so that Urchin takes
		/// the new log files at its next run.
		/// </summary>
		public UrchinError UpdateLogFileName(int sdIndex, string domain, string logdir, string logType, bool updateTask)
		{
			UrchinError err = Run("action=set_parameter table=logsource name=W3SVC" + sdIndex + " ct_loglocation=" + Quote(LogFiles(logdir, logType)));
			if (err.ErrorCode == 0 && updateTask && domain != null)
				err = Run("action=set_parameter table=task name=" + Quote(domain) + " ct_profile=" + Quote(domain));
			return err;
		}

		public UrchinError AddUser(string domain, string user, string password, string contactName)
		{
			return Run("action=add table=user name=" + Quote(user) + " ct_password=" + Quote(password)
				+ " ct_fullname=" + Quote(contactName) + " ct_affiliation=" + Quote(domain));
		}

		public UrchinError DeleteUser(string domain, string user)
		{
			return Run("action=delete table=user name=" + Quote(user));
		}

		public UrchinError SetPassword(string domain, string user, string password)
		{
			return Run("action=set_parameter table=user name=" + Quote(user) + " ct_password=" + Quote(password));
		}

		/// <summary>The port of Urchin's web interface (Port of HKLM\Software\Urchin\Urchin4).</summary>
		public int GetUrchinPort()
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Urchin\\Urchin4"))
				return Convert.ToInt32(key.GetValue("Port"));
		}

		private UrchinError AddLogSource(string domain, string logdir, string logType)
		{
			return Run("action=add table=logsource name=" + Quote(Path.GetFileName(logdir)) + " ct_affiliation=" + Quote(domain)
				+ " ct_profile=" + Quote(domain) + " ct_loglocation=" + Quote(LogFiles(logdir, logType)));
		}

		/// <summary>The log files IIS writes in the folder for the log type (W3C ex*.log, IIS in*.log, NCSA nc*.log).</summary>
		private static string LogFiles(string logdir, string logType)
		{
			string prefix = logType.StartsWith("Microsoft") ? "in" : logType.StartsWith("NCSA") ? "nc" : "ex";
			return logdir + "\\" + prefix + "*.log";
		}

		/// <summary>The log files of the domain's own log source, as Urchin keeps them.</summary>
		private string LogLocation(string domain)
		{
			string[] stdout = new string[64];
			string stderr;
			int status = ExecuteCommand.MultiLineExecute(Tool(), "action=list table=logsource ct_profile=" + Quote(domain), ref stdout, out stderr);
			if (status != 0)
				throw new Exception(stderr);
			foreach (string line in stdout)
				if (line != null && line.StartsWith("ct_loglocation="))
					return line.Substring("ct_loglocation=".Length);
			throw new Exception("No log source for " + domain);
		}

		private static string Tool()
		{
			return Minonex.Services.Urchin.backend.PE.UrchinVirtualServiceComponent.GetUrchinPath() + "\\util\\uconf-driver.exe";
		}

		private static string Quote(string value)
		{
			return "\"" + value + "\"";
		}

		private static UrchinError Run(string args)
		{
			string stdout, stderr;
			UrchinError err = new UrchinError();
			err.ErrorCode = ExecuteCommand.Execute(Tool(), args, out stdout, out stderr);
			if (err.ErrorCode != 0)
				err.ErrorMessage = stderr != "" ? stderr : stdout;
			return err;
		}
	}
}
