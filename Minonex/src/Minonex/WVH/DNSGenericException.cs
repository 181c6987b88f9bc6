using System;
using System.Runtime.Serialization;

namespace Minonex.WVH
{
	/// <summary>A wrong DNS input the DNS pages find (zone, record or pointer name); its message is shown to the user.</summary>
	[Serializable]
	public class DNSGenericException : SDPException
	{
		public DNSGenericException(string message) : base(message, "") {}

		protected DNSGenericException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
