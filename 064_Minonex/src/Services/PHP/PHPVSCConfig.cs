using Minonex.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.PHP
{
	/// <summary>
	/// A site's PHP settings: PhpType picks the IIS handler PHPRemoteService maps .php to
	/// (0: the CGI program php.exe/php-cgi.exe, 1: the ISAPI dll).
	/// </summary>
	public interface PHPVSCConfig : IPluginConfig
	{
		[Default(0)]
		int PhpType { get; set; }
	}
}
