/*
 * Connects Perl script-map provisioning to a hosted domain. The constructor picks the
 * PerlInterface backend: a TCP remoting proxy to the server named in vscData when
 * Constants.UNIFY_MODE is set, otherwise a local PerlRemoteService. Provision adds the mappings to
 * the domain's IIS site and then to each subdomain site. The AddedSubDomain and DeletedSubDomain
 * handlers do the same for a single site. These paths throw on failure, while Destroy removes
 * mappings and mostly logs warnings or errors. Site ids come from the imported w3svc Index and
 * SubDomainList properties.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Channels;

using Minonex;
// using Minonex.InterAppComm; (nothing of it is used here)
// using Minonex.Common.ChannelFactory; (nothing of it is used here)
// using Minonex.SysLib.Net.Dns; (nothing of it is used here)
// using Minonex.Utils; (nothing of it is used here)
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
// using Minonex.EventLog; (nothing of it is used here)
using Minonex.Lib.Backend;
using Minonex.Remoting.Perl;

namespace Minonex.Services.Perl.backend.PE
{
	public class  PerlVSCConfig
	{
	}

	/// <summary>
	/// Summary description for PerlVirtualServiceComponent.
	/// </summary>
	public class PerlVirtualServiceComponent : VirtualServiceComponent
	{
		public PerlVSCConfig config;

        SiteData site;
        PerlInterface mRemoteObject;
		[Import("Index", "w3svc")]
		private IntProperty IISIndex;

		[Import("SubDomainList", "w3svc")]
		private StringProperty SubDomainList;

		/// <summary>
		/// Returns -1 when the Index import is null; Provision and Destroy both treat that as an
		/// invalid site id.
		/// </summary>
		private int GetIISIndex()
		{    
			if(IISIndex != null)
			{
				return IISIndex.Invoke();
			}
			return -1;
		}

		public PerlVirtualServiceComponent(VirtualServiceComponentData vscData,
										   IVirtualService vs,
										   SiteData site) : base (vscData, vs, site)
		{

            this.site = site;
            if (Constants.UNIFY_MODE)
            {
                try
                {

                    // Activator.GetObject only builds a proxy, so an unreachable server usually
                    // shows up on the first remote call, not in this try.
                    mRemoteObject = (PerlInterface)Activator.GetObject(typeof(PerlInterface),
                        "tcp://" + vscData.ServerName + ":19638/Perl");

                }
                catch (Exception e)
                {
                    throw new Exception(_("Cannot connect to Perl Remote service"), e);
                }
            }
            else
            {
                // Singled out mode
                mRemoteObject = new PerlRemoteService();
            }

		}

		static public string _(string str) { return str;}

		[Import("AddedSubDomain", PluginType.VirtualService, "w3svc")]
		private void AddedSubDomain (int ind)
		{   
			// Site ids of zero or less are rejected with an exception instead of being sent to the
			// backend.
			if (0 < ind)
			{
				PerlMapping worker;
				try
				{
					worker = mRemoteObject.AddPerl(ind);
				}   
				catch(Exception e)
				{
					throw e;
				}
				if(worker.Number != 0)
				{    
					// Only Message[0], the result of the first mapping in mPerl, becomes the
					// exception text, even when a later mapping is the one that failed.
					throw new Exception (worker.Message[0]);
				}
			}
			else
			{
				throw new Exception(string.Format(_("Virtual Service component ({0}) ev listener: site ID is not >0"), ind.ToString()));
			}
		}

		[Import("DeletedSubDomain", PluginType.VirtualService, "w3svc")]
		private void DeletedSubDomain(int ind)
		{
			if(0 < ind)
			{
				PerlMapping worker;
				try
				{
					worker = mRemoteObject.DeletePerl(ind);
				}   
				catch(Exception e)
				{
					throw e;
				}
				if(worker.Number != 0)
				{    
					throw new Exception(worker.Message[0]);
				}
			}
			else
			{
				throw new Exception(string.Format(_("Virtual Service component ({0}) ev listener: site ID is not >0"), ind.ToString()));
			}
		}

		[ExecutionTimeout(ExecutionTimeoutType.ProvisionExecutionTimeout)]
		public override void Provision()
		{
			PerlMapping worker;
			// Domain
			int domainIndx = GetIISIndex();
			// The parent site is handled first, and any failure throws before any subdomain is
			// touched.
			if (0 < domainIndx)
			{

			   try
				{
					worker = mRemoteObject.AddPerl(domainIndx);
				}   
			   catch(Exception e)
				{
					throw e;
				}
				if(worker.Number != 0)
				{    
					throw new Exception (worker.Message[0]);
				}
			}
			else
			{
				throw new Exception(string.Format(_("Virtual Service component ({0}) ev listener: site ID is not >0"), domainIndx.ToString()));
			}
			ArrayList subDomainsList = GetSubDomainsList();
			for (int i = 0; i < subDomainsList.Count; i++)
			{
				// Each entry from GetSubDomainsList is parsed as an IIS site id; text that isn't
				// numeric makes Convert.ToInt32 throw and ends Provision.
				domainIndx = Convert.ToInt32(subDomainsList[i].ToString());
				if (0 < domainIndx)
				{
					try
					{
						worker = mRemoteObject.AddPerl(domainIndx);
					}   
					catch(Exception e)
					{
						throw e;
					}
					if(worker.Number != 0)
					{    
						throw new Exception (worker.Message[0]);
					}
				}
				else
				{
					// A non-positive subdomain id is logged and skipped, and provisioning
					// continues with the next entry.
					ActionLog.Err(_("Invalid subdomain {0}.  Subdomain will be skipped for domain, continuing."), site.Name);
				}
			}
		}


		private ArrayList GetSubDomainsList()
		{
			ArrayList retList = new ArrayList();
			// An empty string gives an empty list, so only the parent site is processed.
			string strList = SubDomainList.Invoke ();

			if (strList != "")
			{
				try
				{
					 // For example, "12,14" becomes the entries "12" and "14", which are parsed
					 // later by the callers.
					 string[] strSubDomains = strList.Split (new Char[] {','});
					for (int i = 0; i < strSubDomains.Length; i++)
					{
						retList.Add(strSubDomains[i]);
					}
				}
				catch(Exception e)
				{
					throw e;
				}

			}
			return retList;
		}


		/// <summary>
		/// Destroy gets five times the provisioning timeout.
		/// </summary>
		[ExecutionTimeout((ExecutionTimeoutType)((int)ExecutionTimeoutType.ProvisionExecutionTimeout * 5))]
		public override void Destroy()
		{
			PerlMapping worker;
			int domainIndx = GetIISIndex();

			// Delete the parent domain
			if (0 < domainIndx)
			{
				try
				{
					// If removing the parent site's mappings fails, a warning is logged and
					// Destroy returns without touching the subdomains.
					worker = mRemoteObject.DeletePerl(domainIndx);
				}
				catch(Exception e)
				{
					ActionLog.Warn(_("Exception thrown while trying to delete domain Perl extensions: {0}"), e.Message);
					return;
				}
				if(worker.Number != 0)
				{
					// We do not throw - we just warn to the action log
					ActionLog.Warn(_("Failed to delete domain Perl extensions."));
					return;
				}
			}
			else
			{
				// An invalid parent id also skips the subdomains; it is logged as a warning and
				// nothing is thrown.
				ActionLog.Warn(_("Invalid parent domain site ID {0}, not attempting to remove Perl extensions"), domainIndx.ToString());
				return;
			}

			// Then delete the subdomains
			ArrayList subDomainsList = GetSubDomainsList();

			for (int i = 0; i < subDomainsList.Count; i++)
			{
				domainIndx = Convert.ToInt32(subDomainsList[i].ToString());
				// Subdomain ids of zero or less are skipped here without any log entry.
				if (0 < domainIndx)
				{
					try
					{
						// A failure on one subdomain is logged as an error, and the loop moves on
						// to the next entry.
						worker = mRemoteObject.DeletePerl(domainIndx);
					}
					catch(Exception e)
					{
						// We do not throw - we just warn to the action log
						ActionLog.Err(_("Error deleting Perl extensions for subdomain id {0}: {1}"),
							domainIndx.ToString(), e.Message.ToString());
					}
					if(worker.Number != 0)
					{
						// We do not throw - we just warn to the action log
						ActionLog.Err(_("Error deleting Perl extensions for subdomain id {0}"),
							domainIndx.ToString());
					}
				}
			}
		}
	}
}
