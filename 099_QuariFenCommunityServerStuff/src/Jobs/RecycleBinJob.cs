/*
 * Deletes rows from cs_posts_deleted_archive whose DeletedDate is older than a retention period in
 * days, read from the task node's daysToRetain attribute. The retention defaults to 7. Any failure
 * is logged as a CSException instead of being thrown.
 */
using System;
using System.Xml;
using Valbeto.Tasks;
using CommunityServer.Components;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;

namespace QuariFen.CommunityServerStuff.Jobs
{
    /// <summary>
    /// This job clears out the Posts_Archive Recycle Bin
    /// </summary>
    public class RecycleBinJob : ITask
    {
        /// <summary>
        /// Default retention in days; a daysToRetain attribute on the task node replaces it for a
        /// run.
        /// </summary>
        private int _daysToRetain = 7;

        /// <summary>
        /// Constructor
        /// </summary>
        public RecycleBinJob()
        {
        }

        /// <summary>
        /// Job execution
        /// </summary>
        /// <param name="node"></param>
        public void Execute(XmlNode node)
        {
            XmlAttribute attr;

            try
            {
                // get the node info
                attr = node.Attributes["daysToRetain"];
                // If the attribute is missing, the field keeps whatever value it already holds; a
                // value that is not an integer resets it to 7.
                if (attr != null)
                {
                    try { _daysToRetain = int.Parse(attr.Value); }
                    catch { _daysToRetain = 7; }
                }

                // clear out old posts
                using (SqlConnection connection = new SqlConnection(ConfigurationSettings.AppSettings["SiteSqlServer"]))
                {
                    string sql = "DELETE FROM cs_posts_deleted_archive WHERE DeletedDate < @EarlierThan";

                    using (SqlCommand command = new SqlCommand(sql, connection))
                    {
                        command.CommandType = CommandType.Text;
                        // The cutoff is local time minus the retention, so daysToRetain="30"
                        // removes rows deleted more than 30 days ago; a negative value puts the
                        // cutoff in the future, so every row dated before it is removed.
                        command.Parameters.AddWithValue("@EarlierThan", DateTime.Now.Subtract(new TimeSpan(_daysToRetain, 0, 0, 0)));
                        connection.Open();
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // The inner exception, when present, is logged as the cause.
                CSException csEx = new CSException(CSExceptionType.UnknownError,
                    "The job QuariFen.CommunityServerStuff.Jobs.RecycleBinJob failed."
                    + Environment.NewLine + ex.Message,
                    ex.InnerException != null ? ex.InnerException : ex);
                csEx.Log();
            }
        }
    }
}
