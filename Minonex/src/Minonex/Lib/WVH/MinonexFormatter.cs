using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Minonex.Lib.WVH
{
	/// <summary>
	/// Turns an object into a string that can be stored in a text column (for example the
	/// UserDetails of a user) and back. The string is the base64 of the object's binary
	/// serialization, so it keeps the object's type.
	/// </summary>
	public class MinonexFormatter
	{
		public static string Serialize(object o)
		{
			MemoryStream ms = new MemoryStream();
			new BinaryFormatter().Serialize(ms, o);
			return Convert.ToBase64String(ms.ToArray());
		}

		public static object Deserialize(string s)
		{
			MemoryStream ms = new MemoryStream(Convert.FromBase64String(s));
			return new BinaryFormatter().Deserialize(ms);
		}
	}
}
