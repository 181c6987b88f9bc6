using Minonex.WVH.ServiceFrontendPlugin ;
using Minonex.Lib.WVH ;

namespace Minonex.Services.w3svc
{
	/// <summary>
	///	This class communicates with the service backend component.
	///	in case it needs some data from there.
	/// </summary>
	public class W3SvcSCBackend : ServiceComponentBackendWrapper
	{
		/// <summary> Contains the collection of all the service plan
		///	level properties.
		/// </summary>
		public W3SvcSCConfig Config ;

		/// <summary> This is the constructor method. It does nothing.
		/// </summary>
		public W3SvcSCBackend  ()
		{
		}
		
		//----------------------- Service Level Parked Domain functions ------//

		/// <summary> This method lists the already parked virtual host
		///	for the given working domain. 
		///
		/// <param name="WorkingDomain">Working Domain of the organization.
		/// </param>
		/// <returns> EDictionary containing the list of parked domains.
		///	Please read more about EDictionary's representation at
		///	Error.cs definitinon. </returns>
		/// </summary>
        public EDictionary ListParkedDomains 
                (string WorkingDomain)
        {
				// The method name string and the argument order must match the backend method. A
				// non-EDictionary result throws InvalidCastException on the cast, and a null
				// result comes back as null.
				return (EDictionary) Invoke ("ListParkedDomains", 
					new object [] {WorkingDomain});
        }

		/// <summary> This method adds a parked domain to the windows pool.
		///
		/// <param name="servername">Serve name of the contents</param>
		/// <param name="pdhname">Name of the parked virtual host</param>
		/// <param name="domainname">Domain name of the parked virtual host</param>
		/// <param name="WorkingDomain">Working Domain of the organization.
		/// </param>
        /// </summary>
        public void AddParkedDomain 
                (string servername, string pdhname, string domainname, string WorkingDomain)
        {
				// All four arguments are strings, so reordering them would not fail to compile but
				// would hand the backend swapped values. The order is servername, pdhname,
				// domainname, WorkingDomain.
				Invoke ("AddParkedDomain", 
					new object [] {servername, pdhname, domainname, WorkingDomain});
        }
		
		/// <summary> This method removes a parked domain from the windows advance pool.
		///
		/// <param name="servername">Serve name of the contents</param>
		/// <param name="pdhname">Name of the parked virtual host</param>
		/// <param name="domainname">Domain name of the parked virtual host</param>
		/// <param name="WorkingDomain">Working Domain of the organization.
		/// </param>
        /// </summary>
        public void RemoveParkedDomain 
                (string servername, string pdhname, string domainname, string WorkingDomain)
        {
				// Uses the same four-argument order as AddParkedDomain. Any value returned by the
				// backend is discarded.
				Invoke ("RemoveParkedDomain", 
					new object [] {servername, pdhname, domainname, WorkingDomain});
        }
       
	}
}
