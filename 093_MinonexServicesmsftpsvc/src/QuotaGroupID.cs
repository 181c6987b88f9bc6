using Minonex.WVH;
using InstanceQuotaAttribute=Minonex.WVH.InstanceQuotaAttribute;

namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Quota Group parent class
	/// </summary>
	public class QuotaGroupID 
	{
		/// <summary>
		/// Web Hosting
		/// </summary>
		public const string WebHosting = "A053B184-325C-4f0b-9F45-0A3E095667CE";
	}
}
