// Stands in for the vendor's licence server (ELS): every registration or renewal is refused, no licence is issued.
namespace LicenseServer
{
	public class ElsServer
	{
		/// <summary>The server's answer to a registration ("Register") or renewal ("CallHome") of a master licence key.</summary>
		public string Request(string method, string masterLicenseKey, string domainCount)
		{
			return method + " refused: the licence server issues no licence here.";
		}
	}
}
