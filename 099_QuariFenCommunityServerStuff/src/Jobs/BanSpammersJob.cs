/*
 * Scheduled task that runs the stored procedure csStuff_Referrers_Clean with no parameters against
 * the SiteSqlServer connection string. Any failure is logged as a CSException instead of being
 * thrown back to the scheduler.
 */
using System;
using Valbeto.Tasks;
using System.Xml;
using CommunityServer.Components;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;

namespace QuariFen.CommunityServerStuff.Jobs
{
    public class BanSpammersJob : ITask
    {
        private int _daysToRetain = 7;

        public BanSpammersJob()
        { }

        public void Execute(XmlNode node)
        {
            try
            {
                // The using blocks dispose the command and connection even when the call throws.
                using (SqlConnection connection = new SqlConnection(ConfigurationSettings.AppSettings["SiteSqlServer"]))
                using (SqlCommand command = new SqlCommand("csStuff_Referrers_Clean", connection))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The inner exception, when present, is logged as the cause instead of the outer
                // one.
                CSException csEx = new CSException(CSExceptionType.UnknownError,
                    "The job QuariFen.CommunityServerStuff.Jobs.BanSpammersJob failed."
                    + Environment.NewLine + ex.Message,
                    ex.InnerException != null ? ex.InnerException : ex);
                csEx.Log();
            }
        }
    }
}
