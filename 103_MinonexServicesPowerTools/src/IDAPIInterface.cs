using System.Collections;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;

using Minonex.Services.PowerTools;

namespace Minonex.Services.PowerTools
{	
	/// <summary>
	/// Implemented by each tool's compiled dapi.cs; the implementing type needs constructors for
	/// the site and tool data, with or without the instance configuration.
	/// </summary>
	public interface IDAPIInterface
	{
		/// <summary>
		///  Install is a DAPI function called by a generic DSP2/3 RPC service to invoke
		///  the actual operations of installing an instance of a powertool.
		///  Any data with a virtual-host scope should be marked as "ObjectLocked".
		///  Any data with a process-wide scope should be written to the registry.
		/// </summary>
		void Install();


		/// <summary>
		///  Reconfigure is a DAPI function called by a generic DSP2/3 RPC service to invoke
		///  the actual operations of reconfiguring an existing instance of a powertool.
		///  Any data with a virtual-host scope should be marked as "ObjectShared".
		///  Any data with a process-wide scope should re-use/overwrite existing registry entries.
		/// </summary>
		void Reconfigure();


		/// <summary>
		///  Upgrade is a DAPI function called by a generic DSP2/3 RPC service to invoke
		///  the actual operations of upgrading an existing instance of a powertool.
		/// </summary>
		void Upgrade();


		/// <summary>
		///  Remove is a DAPI function called by a generic DSP2/3 RPC service to invoke
		///  the actual operations of removing an existing instance of a powertool.
		///  Any data with a process-wide scope should be deleted from the registry.
		/// </summary>
		void Remove();


		/// <summary>
		///  Change the web server admin password for a user.
		/// </summary>
		void ChangePassword(string username, string newpassword);


		/// <summary>
		///  Export's a tool's instance data to a given path.
		///  This data can be imported into another install of PowerTools
		/// </summary>
		void Export(string datafolderpath);


		/// <summary>
		///  Import's a tool's instance data from a given path.
		///	 Data can be from an export or an upgrade.
		/// </summary>
		void Import(string datafolderpath);

		
  		/// <summary>
		///  Return an auditable summary of a given PowerTool Instance.
		///  This is usually just a cleaned-up version of a specific instance's configuration data.
		///  Status may also be reported here.
		/// </summary>
		IDictionary GetInstance();
		

		/// <summary>
		///  Return a dictionary that defines the full set of configuration options that an
		///  instance of this power tool may be configured with.
		///  It should include the values for each option as they are currently configured.
		/// </summary>
		IDictionary GetInstanceConfiguration();

		/// <summary>
		/// This function handles the ASPNetVersionHandling. It checks if the change is to be removed or added
		/// and accordingly.
		/// </summary>
		/// <param name="Add">
		/// When true, the change is for ADD Operation, for Remove otherwise.
		/// </param>  
		void HandleASPNetVersionChange(bool Add);
	}

}
