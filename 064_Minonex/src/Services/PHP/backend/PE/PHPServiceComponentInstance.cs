/*
 * Wraps instance data in the base ServiceComponentInstance class; the constructor only forwards
 * that data to the base.
 */
using System.DirectoryServices;
using Minonex;
using Minonex.Remoting.PHP;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.Services.PHP.backend.PE
{
	public class PHPServiceComponentInstance : ServiceComponentInstance
	{
		public PHPServiceComponentInstance(ServiceComponentInstanceData data) : base(data)
		{
		}
	}
}
