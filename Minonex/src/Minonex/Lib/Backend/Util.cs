using System;
using System.Text;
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
