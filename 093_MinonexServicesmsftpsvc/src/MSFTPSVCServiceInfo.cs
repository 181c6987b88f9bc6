/*
 * Describes the MSFTPSVC service component as version 5.0, startable, configurable and remotely
 * manageable, with all values set in the constructor.
 */
using System;
using Minonex.WVH;
using Minonex.WVH.Exceptions;

namespace Minonex.Services.msftpsvc
{
	public class MSFTPSVCServiceInfo : ServiceComponentData
	{
		public MSFTPSVCServiceInfo() : base()
		{
			Name = "MSFTPSVC";
			Version = "5.0";
			IsStartable = true;
			IsConfigurable = true;
			IsRemotelyManagable = true;
		}
	}
}
