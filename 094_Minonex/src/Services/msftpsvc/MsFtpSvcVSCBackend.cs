/*
 * Typed front end for the FTP virtual service component. Each method forwards to the inherited
 * Invoke by remote method name, passing its arguments and casting the returned object to the
 * expected type.
 */
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.WVH;
namespace Minonex.Services.msftpsvc
{
	/// <summary>
	/// Summary description for MsFtpSvcVSCBackend.
	/// </summary>
	public class MsFtpSvcVSCBackend : VirtualServiceComponentBackendWrapper
	{
		public MSFTPVSCConfig Config;
	
		public MsFtpSvcVSCBackend()
		{
			
		}


        public string GetLogFileURL() 
		{
			return (string) Invoke("GetViewLogURL");		
		}

		public EDictionary GetUserDiskUsage() 
		{
			// Passes null as the argument list, where GetLogFileURL passes none at all.
			return (EDictionary) Invoke("GetUserDiskUsage", null);
		}
     
        public void CreateVirtualDirectory(EDictionary ed) 
		{
			// The dictionary is wrapped in a one-element array so it travels as a single argument.
			object [] parms =   {ed};
			Invoke("CreateVirtualDirectory",parms);
		}

		public void SetVirtualDirectoryPath(EDictionary vDirInfo) 
		{
			object [] parms =   {vDirInfo};
			Invoke("SetVirtualDirectoryPath",parms);
		}
		public VirtualDirectoryInfo GetVirtualDirectoryPath(string parentPath, string vDirName) 
		{
			object [] parms =   {parentPath, vDirName};
			return (VirtualDirectoryInfo) Invoke("GetVirtualDirectoryPath",parms);		
		}
		public void RemoveVirtualDirectory(string parentpath, string name) 
		{
			object [] parms =   {parentpath, name};
			Invoke("RemoveVirtualDirectory",parms);
		}
		public EDictionary ListVirtualDirectory(string currdir) 
		{
			object [] parms =   { currdir };
			return (EDictionary) Invoke("ListVirtualDirectory",parms);		
		}


        public void SetLogSchedule(int intSiteIndex, int intLogFilePeriod, int intFileSize) 
        {
            // Here the arguments are listed directly instead of being packed into an array.
            Invoke("SetLogSchedule", intSiteIndex, intLogFilePeriod, intFileSize);
        }

        public int GetLogSchedule(int intSiteIndex) 
        {
            // The unboxing cast needs the remote result to be a boxed int, and anything else
            // throws InvalidCastException.
            return (int)Invoke("GetLogSchedule", intSiteIndex);
        }

        public int GetLogFileSize(int intSiteIndex) 
        {
            return (int)Invoke("GetLogFileSize", intSiteIndex);
        }
    }
}
