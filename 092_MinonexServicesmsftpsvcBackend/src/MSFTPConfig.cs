namespace Minonex.Services.msftpsvc.Backend
{
	/// <summary>Fixed FTP settings of the back end (the site settings themselves are Minonex.Services.msftpsvc.MSFTPConfig).</summary>
	public class MSFTPConfig
	{
		/// <summary>The FTP port an IP-based site is bound to (msftpBackendServer binds those to 21).</summary>
		public const int minPort = 21;
	}
}
