/*
 * Runs mail vendor scripts as external processes for remote callers. The constructor reads the
 * vendor settings from a registry key and throws if any required value is missing. It then builds
 * the script folder from the install path returned by the backend library. InvokeMailAPI resolves
 * a script name inside that folder and builds a command line, either running the script directly
 * or through an interpreter with its parameters. It quotes each argument, runs the command through
 * the backend library, logs the outcome and throws on a nonzero exit code.
 * NeedBackwardCompatibility reports whether the optional 3xcompliantapi value was present.
 */
using System;
using System.Text;
using Minonex.Services.mail;
using MinonexBackendLib;
using Microsoft.Win32;
using System.IO;

namespace Minonex.Services.mail.Backend
{
public class mailBackendServer : MarshalByRefObject, mailRemotingInterface
{
	string m_vendorname;
	string m_mailservername;
	string m_mailserverversion;
	string m_mailapiextension;
	string m_mailapiinterpreter;
	string m_mailapipath;
	string m_mailapiinterpreterparams;
	bool m_3xcompliantapi;
	MinonexServiceBackend m_eblib;

	public mailBackendServer()
	{
		RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Minonex\WEBppliance\mailaddon");
		
		if(key == null)
		{
			throw new Exception("Mail addon is not installed OR is found to be corrupt");
		}

		m_vendorname 						= (string)key.GetValue("VendorName");
		m_mailservername 					= (string)key.GetValue("MailServerName");
		m_mailserverversion 				= (string)key.GetValue("MailServerVersion");
		m_mailapiextension 					= (string)key.GetValue("MailAPIExtension");
		m_mailapiinterpreter 				= (string)key.GetValue("MailAPIInterpreter");
		m_mailapiinterpreterparams 			= (string)key.GetValue("MailAPIInterpreterParams");
		
		if(m_vendorname == null || m_mailservername == null || m_mailserverversion == null || m_mailapiextension == null || m_mailapiinterpreter == null || m_mailapiinterpreterparams == null)
		{
			throw new Exception("Mail addon is not installed OR is found to be corrupt");
		}

		// Only whether this value exists is checked; its content is never compared, so any string
		// value turns the flag on.
		string not_debug = (string)key.GetValue("3xcompliantapi");
		if(not_debug == null)
		{
			m_3xcompliantapi = false;
		}
		else
		{
			m_3xcompliantapi = true;
		}
		
		m_eblib = new MinonexServiceBackend();
		// Trailing backslashes are trimmed before appending so exactly one separator remains, e.g.
		// "C:\Host\\" becomes "C:\Host\mailapi\".
		m_mailapipath = m_eblib.GetWebhostingInstallPath().TrimEnd(new char[]{'\\'}) + @"\mailapi\";
	}

	/// <summary>
	/// Appends the message and a blank line to Logs\mailapi.log under the registered install path;
	/// any failure is swallowed so logging never interrupts a call.
	/// </summary>
	private void Log(string message)
	{
		try
		{
			string logPath;
			RegistryKey key = Registry.LocalMachine.OpenSubKey(Minonex.WVH.Constants.SDPKEY, false);
			logPath = (string) key.GetValue ("InstallPath");
			logPath += @"Logs\mailapi.log";
			key.Close();
			StreamWriter sw = new StreamWriter(logPath, true);
			
			sw.WriteLine(message);
			sw.WriteLine();
			sw.Close();
		}
		catch
		{
		}
	}

	// quotes a single argument so that embedded quotes and backslashes
	// cannot break out of it on the command line
	private static string QuoteArgument(string arg)
	{
		if(arg == null)
			return "\"\"";

		StringBuilder sb = new StringBuilder();
		sb.Append('"');
		// Backslashes are counted and written only once the next character is known: before a
		// quote they are doubled plus one escape, before the closing quote they are doubled,
		// otherwise they are kept as is. E.g. a"b\ becomes "a\"b\\".
		int backslashes = 0;
		foreach(char ch in arg)
		{
			if(ch == '\\')
			{
				backslashes++;
			}
			else if(ch == '"')
			{
				sb.Append('\\', backslashes * 2 + 1);
				sb.Append('"');
				backslashes = 0;
			}
			else
			{
				sb.Append('\\', backslashes);
				sb.Append(ch);
				backslashes = 0;
			}
		}
		sb.Append('\\', backslashes * 2);
		sb.Append('"');
		return sb.ToString();
	}
	
	public void InvokeMailAPI(string mailapiname, string[] args, out string stdout)
	{		
		string exeFile;
		string commandArgs;
		int exitcode;
		string stderr;
		
		string mailapi_file_wext = m_mailapipath + mailapiname + "." + m_mailapiextension;

		string mailapi_basepath = Path.GetFullPath(m_mailapipath);
		// GetFullPath resolves ".." segments, so a name that leads outside the script folder is
		// rejected before the existence check.
		if(!Path.GetFullPath(mailapi_file_wext).StartsWith(mailapi_basepath, StringComparison.OrdinalIgnoreCase))
		{
			throw new Exception(mailapiname + " is not a valid mail API name");
		}

		if(!System.IO.File.Exists(mailapi_file_wext))
		{
			throw new Exception(mailapi_file_wext + " is not implemented by the mail vendor");
		}
				
		// An empty interpreter setting means the script itself is the executable and gets no
		// leading arguments.
		if(m_mailapiinterpreter == "")
		{
			exeFile = mailapi_file_wext;
			commandArgs = "";
		}
		else
		{
			exeFile = m_mailapiinterpreter;
			commandArgs = m_mailapiinterpreterparams + " \"" + mailapi_file_wext + "\"";
		}
		
		// add a white space after `mailapi_file_wext` if there are any other command arguements
		if(commandArgs != "")
			commandArgs += " ";
				
		// Add the preparsed Commandlineparams
		foreach(string arg in args)
		{
			commandArgs = commandArgs + QuoteArgument(arg) + " ";
		}

		// once you are done, delete the last character which will always
		// put a white space at the end of the command line args.
		if(commandArgs != "")
			commandArgs = commandArgs.Substring(0, commandArgs.Length - 1);

		Log("--------------------------------------");
		Log("Executing command: *" + exeFile + "* *" + commandArgs + "*");
		m_eblib.ExecuteCommand(exeFile, commandArgs, out exitcode, out stdout, out stderr);
		Log("Exit code: " + exitcode.ToString());
		Log("Standard out: " + stdout);
		Log("Standard err: " + stderr);
		Log("--------------------------------------");

		// The exception message is stdout and stderr joined by a space.
		if(exitcode != 0)
		{
			throw new Exception(string.Format("{0} {1}", stdout, stderr));
		}
	}

	public bool NeedBackwardCompatibility()
	{
		return this.m_3xcompliantapi;
	}
}

}
