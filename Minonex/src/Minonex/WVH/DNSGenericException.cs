namespace Minonex.WVH
{
	/// <summary>A wrong DNS input the DNS pages find (zone, record or pointer name); its message is shown to the user.</summary>
	public class DNSGenericException : SDPException
	{
		public DNSGenericException(string message) : base(message, "") {}
	}
}
