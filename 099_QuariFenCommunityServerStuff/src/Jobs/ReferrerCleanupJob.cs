/*
 * Scheduled task that calls the stored procedure csStuff_Referrers_Clean with a cutoff date of now
 * minus daysToRetain days. The retention comes from the task node's attribute and defaults to 7.
 * Any failure is logged as a CSException instead of being thrown.
 */
using System;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using Valbeto.Tasks;
using CommunityServer.Components;

namespace QuariFen.CommunityServerStuff.Jobs
{
    public class ReferrerCleanupJob : ITask
    {
        /// <summary>
        /// Default retention in days, replaced by a valid daysToRetain attribute.
        /// </summary>
        private int _daysToRetain = 7;

        public ReferrerCleanupJob()
        {
        }

        public void Execute(System.Xml.XmlNode node)
        {
            XmlAttribute attr;

            try
            {
                // get the node info
                attr = node.Attributes["daysToRetain"];
                if (attr != null)
                {
                    // A value that is not an integer falls back to 7; a missing attribute leaves
                    // the current value in place.
                    try { _daysToRetain = int.Parse(attr.Value); }
                    catch { _daysToRetain = 7; }
                }

                // clear out old referrers
                using (SqlConnection connection = new SqlConnection(ConfigurationSettings.AppSettings["SiteSqlServer"]))
                using (SqlCommand command = new SqlCommand("csStuff_Referrers_Clean", connection))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    // The procedure receives the cutoff as @EarlierThan, for example now minus 7
                    // days with the default retention.
                    command.Parameters.AddWithValue("@EarlierThan", DateTime.Now.Subtract(new TimeSpan(_daysToRetain, 0, 0, 0)));
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                CSException csEx = new CSException(CSExceptionType.UnknownError,
                    "The job QuariFen.CommunityServerStuff.Jobs.ReferralCleanerJob failed."
                    + Environment.NewLine + ex.Message,
                    ex.InnerException != null ? ex.InnerException : ex);
                csEx.Log();
            }
        }
    }
}
