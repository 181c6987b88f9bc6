/*
 * Holds the WebHosting quota group identifier string used by PowerToolsVSCConfig.
 */
namespace Minonex.Services.PowerTools
{
	public class QuotaGroupID
	{
		public const string WebHosting		= "A053B184-325C-4f0b-9F45-0A3E095667CE";

		public QuotaGroupID()
		{
		}
	}
}
