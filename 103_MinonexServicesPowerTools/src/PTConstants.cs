/*
 * Fixed identity of the Power Tools component. Each read of ServiceComponentID builds a new
 * ServiceComponentID from ComponentName and ComponentVersion.
 */
using Minonex.WVH;

namespace Minonex.Services.PowerTools
{
	public class PTConstants
	{
		public static string ComponentName
		{
			get { return "powertools"; }
		}

		public static string ComponentVersion
		{
			get { return "1.0.0"; }
		}

		public static string DisplayName
		{
			get { return "Power Tools"; }
		}

		public static ServiceComponentID ServiceComponentID
		{
			get { return new ServiceComponentID(ComponentName, ComponentVersion); }
		}
	}
}
