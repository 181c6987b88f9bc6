using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using Minonex.WVH;

namespace Minonex.Lib.Backend
{
	/// <summary>
	/// Helpers shared by the back end and its clients.
	/// </summary>
	public class Util
	{
		/// <summary>The key user passwords and secret answers are stored under.</summary>
		public const string USERPWD_KEY = "USERPWD";

		/// <summary>
		/// Reversible encryption of short secrets: the UTF-8 bytes are combined (XOR) with the key
		/// repeated, and the result is written as base64.
		/// </summary>
		public static string SimpleEncrypt(string text, string key)
		{
			return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text), key));
		}

		/// <summary>Undoes SimpleEncrypt with the same key.</summary>
		public static string SimpleDecrypt(string text, string key)
		{
			return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text), key));
		}

		/// <summary>The services of a reseller as AddReseller/SetResellerInfo take them: one per service, in order.</summary>
		public static CreateResellerServiceInfo[] ResellerServiceInfoToCreateResellerServiceInfo(ResellerServiceInfo[] services)
		{
			CreateResellerServiceInfo[] result = new CreateResellerServiceInfo[services.Length];
			for (int i = 0; i < services.Length; i++)
			{
				result[i] = new CreateResellerServiceInfo();
				result[i].ServiceID = services[i].Data.ServiceID;
				result[i].config = services[i].Data.config;
			}
			return result;
		}

		/// <summary>Runs a program and returns its output (see the full form).</summary>
		public static string Run(string program, string args)
		{
			return Run(program, null, args, null, 0);
		}

		public static string Run(string program, string args, int timeout)
		{
			return Run(program, null, args, null, timeout);
		}

		/// <summary>
		/// Runs a program with the arguments, the text on its standard input (none for null) and
		/// the extra environment variables (none for null), waits for it (timeout in ms, 0 = no
		/// limit) and returns its standard output. A program that runs too long is killed and
		/// that throws; an exit code other than 0 throws with its error output.
		/// </summary>
		public static string Run(string program, string stdin, string args, IDictionary env, int timeout)
		{
			ProcessStartInfo psi = new ProcessStartInfo(program, args);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			psi.RedirectStandardInput = stdin != null;
			if (env != null)
			{
				foreach (DictionaryEntry e in env)
					psi.EnvironmentVariables[e.Key.ToString()] = (e.Value == null) ? null : e.Value.ToString();
			}
			using (Process p = Process.Start(psi))
			{
				Task<string> output = p.StandardOutput.ReadToEndAsync();
				Task<string> error = p.StandardError.ReadToEndAsync();
				if (stdin != null)
				{
					p.StandardInput.Write(stdin);
					p.StandardInput.Close();
				}
				if (!p.WaitForExit(timeout > 0 ? timeout : -1))
				{
					p.Kill();
					throw new Exception(program + " did not finish within " + timeout + " ms.");
				}
				p.WaitForExit();
				if (p.ExitCode != 0)
					throw new Exception(program + " failed (exit code " + p.ExitCode + "): " + error.Result);
				return output.Result;
			}
		}

		private static byte[] Xor(byte[] data, string key)
		{
			byte[] k = Encoding.UTF8.GetBytes(key);
			byte[] result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				result[i] = (byte)(data[i] ^ k[i % k.Length]);
			}
			return result;
		}
	}
}
