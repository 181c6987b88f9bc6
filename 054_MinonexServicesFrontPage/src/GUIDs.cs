/*
 * Holds the constant GUID string that both FrontPage config interfaces pass to InstanceQuota.
 */
namespace Minonex.Services.FrontPage
{
	public struct GUIDs
	{
		public const string Instance	=	"BCC9DC65-4228-4109-97B8-4DA9DE2157C5";	//FrontPageSCIConfig and FrontPageVSCConfig
	}
}
