/*
 * Runs once as a console program that asks a license server for a new or renewed license, then
 * logs the outcome. Main builds one CallHomeScheduler and calls MakeCallHome. That method sends a
 * register request when a master key is present and a call-home renewal otherwise, attaching the
 * count of 'Site' rows read by GetDomainCount. Every count method opens its own connection to the
 * configuration database on the local machine and returns the count as a string, or "0" after
 * logging an error.
 */
using System;
using Minonex.Lib;
using System.Data;
using System.Data.SqlClient;
using QuaviRa;
using Minonex.WVH;


namespace ZennoRo
{
	internal class CallHomeScheduler
	{
       private string _dbserver = string.Empty;
       protected string ConnectionString
        {
            get 
            {
                // Connects with Windows integrated authentication and allows up to 90 seconds to
                // open the connection, since the database server is read from DBServer on each
                // access.
                return string.Format("Connect Timeout=90;Data Source={0};Initial Catalog={1};Trusted_Connection=Yes", DBServer, c_dbname );
            }
        }

        protected string DBServer
        {
            get
            {
                // Every read replaces the field with the local machine name, so a value assigned
                // through the setter is gone by the next read and the connection always targets
                // this machine.
                _dbserver = System.Environment.MachineName;
                return  _dbserver ;
            }
            set { _dbserver = value; }
        }
        private const string c_dbname = "Minonex_WVH_Configuration";
        private NewLicenseManager LicenseManager ;
        private License licenseObj;
        [STAThread()]
 		private static void Main(string[] args)
		{
            // The scheduler runs a single pass and then the process exits.
            CallHomeScheduler clhome = new CallHomeScheduler();
            clhome.MakeCallHome();
         	
		}

        /// <summary>
        /// Function to get new license if any reset in wvh
        /// </summary>
        public void MakeCallHome()
        {
            try
            {
                LicenseManager = new NewLicenseManager();
                // Returns a master key when a registration is pending, or null when only a renewal
                // is needed.
                string strMasterKey = LicenseManager.IsRegisterCall();
                licenseObj = new License();
                // The count is set before either branch, so both the renewal and the registration
                // requests carry it; a database error makes it "0" rather than stopping the call.
                licenseObj.ActualDomainCount = GetDomainCount();

                if (strMasterKey == null)
                {
                    // Called with an empty array; the ref argument lets the manager fill the
                    // response fields, such as ResponseMessage, on the same object.
                    LicenseManager.CallHome(ref licenseObj,new string[0]);
                    LocalLog.Log("Called ELS Server to Get ReNew License from CronJob" + licenseObj.ResponseMessage);
                
                }
                else
                {
 
                    
                    licenseObj.MasterLicenseKey = strMasterKey;
                    // The method name and master key have to be on licenseObj before GetLicense
                    // reads it.
                    licenseObj.CallhomeMethod = "Register";
                    LicenseManager.GetLicense(ref licenseObj, false);
                    LocalLog.Log("Called ELS Server to Get New License from CronJob" + licenseObj.ResponseMessage, "");
                }
            }
            catch (Exception exe)
            {
                // Errors are logged and swallowed, so the process ends normally even when the
                // license call fails.
                LocalLog.Log("Failed to Get License" + exe.Message, "");
            }
        }
        /// <summary>
        /// To GET Domain Count
        /// </summary>
        public string GetDomainCount()
        {
            SqlConnection myConnection = null;
            string strDomainCount=string.Empty;
            try
            {
                myConnection = new SqlConnection(this.ConnectionString);
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand();
                myCommand.Connection = myConnection;
                // COUNT always yields one row, so ExecuteScalar returns a value here even when no
                // 'Site' rows exist; for example, zero rows gives "0".
                myCommand.CommandText = @"select Count(ouId) from Ou where type = 'Site'";
                strDomainCount = myCommand.ExecuteScalar().ToString();
                myConnection.Close();
                return strDomainCount;
            }
            catch (Exception Ex)
            {
                LocalLog.Log("Problem in getting domain count" + Ex.Message);
                // "0" is returned for any failure, so a caller cannot tell an error from a real
                // count of zero.
                return "0";
            }
            finally
            {
                // Closes the connection here as well when an exception arose after Open, so it is
                // not left open.
                if (myConnection.State == ConnectionState.Open)
                {
                    myConnection.Close();
                }
            }
        }
        /// <summary>
        /// To Get ResellerCount
        /// </summary>
        public string GetResellerCount()
        {
            SqlConnection myConnection = null;
            string strResellerCount=string.Empty;
            try
            {
                myConnection = new SqlConnection(this.ConnectionString);
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand();
                myCommand.Connection = myConnection;
                // Same pattern as GetDomainCount, with the 'Reseller' type as the filter.
                myCommand.CommandText = "select Count(ouId) from Ou where type = 'Reseller'";
                strResellerCount = myCommand.ExecuteScalar().ToString();
                myConnection.Close();
                return  strResellerCount ;
            }
            catch (Exception Ex)
            {
                LocalLog.Log("Problem in getting reseller count" + Ex.Message);
                return "0";
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                {
                    myConnection.Close();
                }
            }
        }
        /// <summary>
        /// To Get User Count
        /// </summary>
        public string GetUserCount()
        {
            SqlConnection myConnection = null;
            string strUserCount=string.Empty;
            try
            {
                myConnection = new SqlConnection(this.ConnectionString);
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand();
                myCommand.Connection = myConnection;
                // Same pattern as GetDomainCount, with the 'User' type as the filter.
                myCommand.CommandText = "select Count(ouId) from Ou where type = 'User'";
                strUserCount = myCommand.ExecuteScalar().ToString();
                myConnection.Close();
                return strUserCount;
            }
            catch (Exception Ex)
            {

                LocalLog.Log("Problem in getting user count" + Ex.Message);
               return "0";
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                {
                    myConnection.Close();
                }
            }
        }
        /// <summary>
        /// To Get MailBox Count
        /// </summary>
        public string GetMailBoxCount()
        {
            SqlConnection myConnection = null;
            string strMailBoxCount = string.Empty;
            try
            {
                myConnection = new SqlConnection(this.ConnectionString);
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand();
                myCommand.Connection = myConnection;
                // Each nested subquery is compared with '=', so each must return at most one row;
                // if the 'mail' type matches several rows, SQL Server raises an error and the
                // method returns "0".
                myCommand.CommandText = @"SELECT Count(VirtualServiceID) " +
                                      "FROM VirtualServiceComponent " +
                                      "WHERE ServiceComponentInstanceID = (SELECT ServiceComponentInstanceID " +
                                      "FROM ServiceComponent" +
                                      " WHERE ServiceComponentID = (SELECT ServiceComponentID "+
                                      "FROM ServiceComponentType WHERE Name='mail'))";
                // If a subquery finds no row, the comparison matches nothing and the count is 0.
                strMailBoxCount = myCommand.ExecuteScalar().ToString();
                myConnection.Close();
                return strMailBoxCount;
            }
            catch (Exception Ex)
            {
                LocalLog.Log("Problem in getting mailbox count" + Ex.Message);
                return "0";
            }
            finally
            {
                if (myConnection.State == ConnectionState.Open)
                {
                    myConnection.Close();
                }
            }
        }
       
	}//End of class CallHomeScheduler
}//End of namespace ZennoRo
