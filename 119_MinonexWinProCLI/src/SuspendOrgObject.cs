/*
 * Suspends or resumes a site and sets its administrative access from the command line, using only
 * Provision; the other operations are empty. Provision logs in, requires the SP or RS role, and
 * runs SuspendSite, logging any failure rather than rethrowing it. SuspendSite reads the wanted
 * flags and fetches the stored site, then updates administrative access first if it differs.
 * Afterwards it calls the engine's suspend routine only when the wanted EnableServices value
 * differs from the stored one.
 */
using System;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.Exceptions;
using Minonex.WVH;
using Minonex.Client;


namespace Minonex.WinPro.CLI
{
    /// <summary> 
    /// This class is responsible for Suspending and Resuming WinPro Sites
    ///  from  CLI.
    /// </summary>
    public class SuspendOrgObject : IObjectOperations
    {
        
        /// <summary>
        /// The default constructor.
        /// <returns>Nothing.</returns>
        /// </summary>
        public SuspendOrgObject()
        {
        }	
		
					
        /// <summary>
        /// Suspending or resuming a Site.
        /// </summary> 
        public void Provision(EXMLNode root)
        {
            LocalLog.Log("Inside Suspend Object for site.");							
            try
            {
                string username = Operation.UserName;
	            string password = Operation.UserPass;
	            Minonex.WVH.LoginRole[] x	= {LoginRole.SPRole,LoginRole.RSRole};
                Minonex.Client.Backend.LogIn(username,password,x);
                // LogIn is given both roles, and the session role is checked again afterwards; any
                // other role logs out and stops with a logged message.
                if(Minonex.Client.Backend.login.role == LoginRole.SPRole || Minonex.Client.Backend.login.role == LoginRole.RSRole)
	            {
                    LocalLog.Log("Login done");	            
		            SuspendSite (root);	
		            LocalLog.Log("Operation successful.");				   
		        }
		        else
		        {
		            Minonex.Client.Backend.LogOut();
		            LocalLog.Log("This operation can be done using service provider or reseller Credentials.");
		            return;
		        }
		                   
            }
            catch(Exception excp)
            {        
                // Errors from login or from SuspendSite end up only in the local log, so the
                // caller never sees an exception from Provision.
                LocalLog.Log(excp.Message);
            }
        }

       
       
        public void Destroy(EXMLNode root)
        {                      
        }
        

        public void UpdateItems(EXMLNode root) 
        {
        }
        
        
        public void GetInfo(EXMLNode root)
        {
        }
        

        public void Export(EXMLNode root)
        {
        }

        
        public void Import(EXMLNode root)
        {
        }
        
       
        /// <summary>
        /// A wrapper function that maps the suspend/resume and CP Access 
        ///  for the Site. 
        /// </summary>				
		private SiteInfo mapToSiteInfo (bool Suspended, bool CPAccess)
		{
			// Builds a detached SiteInfo holding the wanted flags. EnableServices is always the
			// inverse of Suspended, so Suspended=true gives EnableServices=false.
			SiteInfo siinfo = new SiteInfo ();
			SiteData site = new SiteData ();
			siinfo.Site = site;
			((OUData) site).IsSuspended = Suspended;
			((OUData) site).EnableServices = !Suspended;
			((OUData) site).AdministrativeAccess = CPAccess;			
			return siinfo;
		}
		
		
		/// <summary>
        /// Issue: To suspend,resume and perform operations like enabling CP 
        /// Access for a Site. 
        /// </summary>						
	    private void SuspendSite(EXMLNode root) 
	    {
            try
            {
                string _SiteShortName = ""; 
                int  _ApplyOn = 0; 
                bool _Suspended = false; // this should not be null
                bool _CPAccess = false; // this should not be null

                try
                {
                    _SiteShortName = Operation.GetPropertyValue(root,"SiteShortName");
                    // ApplyOn is fixed at 1 for sites, so the '!= 2' tests below always hold.
                    _ApplyOn = 1;
                    // bool.Parse accepts 'true' or 'false' in any case. Any other value, or a
                    // missing property, fails and is reported as invalid input.
                    _Suspended = bool.Parse(Operation.GetPropertyValue(root,"IsSuspended"));			
                    _CPAccess = bool.Parse(Operation.GetPropertyValue(root,"AdministrativeAccess"));				
                }
                catch(Exception)
                {
                    throw new Exception("Please enter valid input parameters.");					
                }                                            			
                bool success=false;
		        SiteInfo updatedSiteInfo = new SiteInfo ();
		        SiteInfo siNew = mapToSiteInfo(_Suspended, _CPAccess);
                try 
		        { 
		            updatedSiteInfo = Minonex.Client.Backend.ProvEngine.GetSiteInfo(new OUKey(_SiteShortName)); 
		        } 
		        catch (Exception error) 
		        { 
		            //Display Error Message and Exit
		            throw new Exception(String.Format("Could not obtain Site info. Please verify the shortname.{0}", error.Message));                        
		        }
                // oldSuspend holds the stored EnableServices flag, not IsSuspended, and is
                // compared with the wanted EnableServices below.
                bool oldSuspend = ((OUData) updatedSiteInfo.Site).EnableServices;
		        bool old_CPAccess = ((OUData) updatedSiteInfo.Site).AdministrativeAccess;
                        
                // Attempt for an update of Administrative access only if requested
		        if ((((OUData) siNew.Site).AdministrativeAccess != old_CPAccess) && _ApplyOn!=2)
		        {
		            bool new_suspend = ((OUData) siNew.Site).EnableServices;
		            siNew.Site = updatedSiteInfo.Site;
		            ((OUData) siNew.Site).AdministrativeAccess = (bool) _CPAccess;
			        ((OUData) siNew.Site).EnableServices = new_suspend;
                    siNew.Services = updatedSiteInfo.Services;
                    try
                    {
                       Minonex.Client.Backend.ProvEngine.SetSiteData (((OUData) updatedSiteInfo.Site).OUID,siNew.Site);
                       success=true;
                    }
                    catch(Exception excp)
                    {
                       LocalLog.Log(String.Format("Failed to Update Organization. {0}", excp.Message));
                       throw new Exception(excp.Message);
                    }
		        }			

		        // For example, stored EnableServices true with IsSuspended=true gives a wanted
		        // value of false, so the suspend call runs. If the two values already match, no
		        // suspend call is made.
		        if (((OUData) siNew.Site).EnableServices!=oldSuspend)
                {
                    // Attempt to suspend/unsuspend only if requested
		           if (success)
		           {			   
		              //get new info since the Site info has changed
		              updatedSiteInfo = null; //setting to null for garbage collection
		              try 
		              {			
    			          updatedSiteInfo = Minonex.Client.Backend.ProvEngine.GetSiteInfo (new OUKey (_SiteShortName));
		              }
		              catch (Exception error) 
		              {		
                          LocalLog.Log(String.Format("Could not obtain Site info. Please verify the shortname.{0}", error.Message));	                        
		              }
		           }	
                    try
                    {
                        Minonex.Client.Backend.ProvEngine.SuspendSiteServicesForCLI (((OUData) updatedSiteInfo.Site).OUID, _ApplyOn, _Suspended);
		            }
                    catch(System.Threading.ThreadAbortException Ex)
                    {
                        throw Ex;
                    }
		            catch (Exception error)
		            {
                        LocalLog.Log("Failed to perform operation.");
                        throw new Exception(error.Message);
		            }
		        }	    		          
            }
            catch(Exception excp)
            {        
                // The outer catch rewraps every error by its message, and Provision then logs it.
                throw new Exception (excp.Message);
            }
		}	
    } //class    
} // namespace
