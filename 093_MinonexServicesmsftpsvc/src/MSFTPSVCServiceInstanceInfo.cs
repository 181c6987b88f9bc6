/*
 * Describes one MSFTPSVC instance as version 5.0, startable and configurable; unlike the
 * service-level data, it does not set remote manageability.
 */
using System;
using Minonex.WVH;
using Minonex.WVH.Exceptions;

namespace Minonex.Services.msftpsvc
{
	public class MSFTPSVCServiceInstanceInfo : VirtualServiceComponentData
	{
		public MSFTPSVCServiceInstanceInfo() : base()
		{
			Name = "MSFTPSVC";
			Version = "5.0";
			IsStartable = true;
			IsConfigurable = true;
		}
	}
}
