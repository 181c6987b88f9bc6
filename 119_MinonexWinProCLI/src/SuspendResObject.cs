/*
 * Suspends or resumes a reseller and sets its administrative access from the command line, using
 * only Provision; the other operations are empty. Provision logs in with the SP role alone and
 * runs SuspendReseller, logging any failure rather than rethrowing it. Unlike the site variant,
 * the suspend call always runs first, using the caller's ApplySettingsOn value. The reseller is
 * then fetched again, and its access flag is updated afterwards if it differs.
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
    /// This class is responsible for Suspending and Resuming WinPro resellers
    ///  from  CLI.
    /// </summary>
    public class SuspendResObject : IObjectOperations
    {
        
        /// <summary>
        /// The default constructor.
        /// <returns>Nothing.</returns>
        /// </summary>
        public SuspendResObject()
        {
        }	
		
					
        /// <summary>
        /// Suspending or resuming a Reseller.
        /// </summary> 
        public void Provision(EXMLNode root)
        {
            LocalLog.Log("Inside Suspend Object.");							
            try
            {
                string username = Operation.UserName;
	            string password = Operation.UserPass;
	            Minonex.WVH.LoginRole[] x	= {LoginRole.SPRole};
                Minonex.Client.Backend.LogIn(username,password,x);
                // Only a session that ends up in the SP role proceeds; any other role logs out and
                // stops with a message.
                if(Minonex.Client.Backend.login.role == LoginRole.SPRole)
	            {
                    LocalLog.Log("Login done");	            
		            SuspendReseller (root);	
		            LocalLog.Log("Operation successful.");				   
		        }
		        else
		        {
		            Minonex.Client.Backend.LogOut();
		            LocalLog.Log("This operation can be done using Service Provider Credentials");
		            return;
		        }                   
            }
            catch(Exception excp)
            {        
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
        ///  for the Reseller. 
        /// </summary>				
		private ResellerInfo mapToResellerInfo (bool Suspended, bool CPAccess)
		{
			// Builds a detached ResellerInfo holding the wanted IsSuspended and access flags. The
			// access update below replaces its Reseller with the stored record.
			ResellerInfo rsinfo = new ResellerInfo ();
			ResellerData reseller = new ResellerData ();
			rsinfo.Reseller = reseller;
			((OUData) reseller).IsSuspended = Suspended;
			((OUData) reseller).AdministrativeAccess = CPAccess;			
			return rsinfo;
		}
		
		
		/// <summary>
        /// Issue: To suspend,resume and perform operations like enabling CP 
        /// Access for a reseller. 
        /// </summary>						
	    private void SuspendReseller(EXMLNode root) 
	    {
            try
            {
                string _ResShortName = ""; 
                int  _ApplyOn = 0; 
                bool _Suspended = false; // this should not be null
                bool _CPAccess = false; // this should not be null

                try
                {
                    _ResShortName = Operation.GetPropertyValue(root,"ResellerShortName");
                    // ApplySettingsOn is parsed as an integer and must be 0, 1 or 2; the value 2
                    // skips the access update below.
                    _ApplyOn = int.Parse(Operation.GetPropertyValue(root,"ApplySettingsOn"));
                    _Suspended = bool.Parse(Operation.GetPropertyValue(root,"IsSuspended"));			
                    _CPAccess = bool.Parse(Operation.GetPropertyValue(root,"AdministrativeAccess"));				
                }
                catch(Exception)
                {
                    throw new Exception("Please enter valid input parameters.");					
                }                                            			
				
                //Guard against incorrect applyon ("applysettingson")
                if(_ApplyOn!=0 && _ApplyOn!=1 && _ApplyOn!=2)
                {
                    throw new Exception("Please enter valid input for property '" + "ApplySettingsOn" + "'");
                }
											
		        bool success=false;
		        ResellerInfo updatedResellerInfo = new ResellerInfo ();
		        try 
		        { 
		            updatedResellerInfo = Minonex.Client.Backend.ProvEngine.GetResellerInfo(new OUKey(_ResShortName)); 
		        } 
		        catch (Exception) 
		        { 
		            //Display Error Message and Exit
		            throw new Exception("Could not obtain reseller info. Please verify the shortname.");                        
		        }

	            // Access is read before suspending, so the later comparison uses the value held
	            // when the command started.
	            bool old_CPAccess = ((OUData) updatedResellerInfo.Reseller).AdministrativeAccess;				
						
		        try
		        {
		            // The suspend call runs for every valid request, even when the reseller
		            // already has the wanted state. Any error here stops the method before access
		            // is touched.
		            Minonex.Client.Backend.ProvEngine.SuspendResellerForCLI (((OUData) updatedResellerInfo.Reseller).OUID, _ApplyOn, _Suspended);
		            success=true;
		        }
		        catch (Exception error)
		        {
                    throw new Exception(error.Message);
		        }
						
		        if (success)
		        {			   
		            //get new info since the reseller info has changed
		            updatedResellerInfo = null; //setting to null for garbage collection
		            try 
		            {			
			            // The reseller is fetched again after suspending so the access update
			            // works on the current record. A failed refetch aborts the method with the
			            // engine's message.
			            updatedResellerInfo = Minonex.Client.Backend.ProvEngine.GetResellerInfo (new OUKey (_ResShortName));
		            }
		            catch (Exception error) 
		            {		
                        throw new Exception(String.Format("Could not obtain reseller info. {0}", error.Message));                         
		            }
		        }	
					
		        // Attempt for an update of Administrative access only if requested
		        ResellerInfo resNew = mapToResellerInfo(_Suspended, _CPAccess);						
		        // For example, stored access true with AdministrativeAccess=false and
		        // ApplySettingsOn=1 updates the access, while the same request with
		        // ApplySettingsOn=2 leaves it unchanged.
		        if (old_CPAccess!=_CPAccess && _ApplyOn!=2)
		        {
		            resNew.Reseller = updatedResellerInfo.Reseller;
                    ((OUData) resNew.Reseller).AdministrativeAccess = (bool) _CPAccess;
			        // The access update also sets EnableSubResellers to false and passes empty
			        // service-create and key arrays to SetResellerInfo.
			        resNew.Reseller.EnableSubResellers = false;
                    resNew.Services = updatedResellerInfo.Services;
                    try
                    {
                        Minonex.Client.Backend.ProvEngine.SetResellerInfo (((OUData) updatedResellerInfo.Reseller).OUID, resNew.Reseller, new CreateResellerServiceInfo [0], new ResellerServiceKey [0]);
                    }
                    catch(Exception excp)
                    {
                        throw new Exception ("Failed to Update Reseller. " + excp.Message);
                    }
		        }			
            }
            catch(Exception excp)
            {        
                // Every error reaches Provision as a new Exception that carries only the original
                // message.
                throw new Exception(excp.Message);
            }
		}	
		

    } //class    
} // namespace
