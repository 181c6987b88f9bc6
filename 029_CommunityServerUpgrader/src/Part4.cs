/*
 * Runs a database and file upgrade from a WinForms page, doing the work on a BackgroundWorker so
 * the window stays responsive. The constructor counts patch, sproc and view files, private message
 * threads and step icons to size the progress bar. The Upgrade button starts the worker, whose
 * DoWork runs the steps in a fixed order. Each step reports through UpdateProgress, which hands a
 * ProgressInfo to ProgressChanged on the UI thread to move the bar and set that step's arrow, tick
 * or cross icon. Most steps log and rethrow, so the first failure ends the run and
 * RunWorkerCompleted shows it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CommunityServer.Components;
using Microsoft.ApplicationBlocks.Data;

namespace CommunityServer.Upgrader
{
    public partial class Part4 : Base
    {
        #region Declarations

        /// <summary>
        /// Holds what every step runs against: the connection string, the Sites table, the ID of
        /// the site to keep, and the source and destination config paths. It is set once in the
        /// constructor and only read afterwards.
        /// </summary>
        private UpgradeInfo _upgradeInfo;
        /// <summary>
        /// Thread count taken at construction. It only adds one progress unit per thread to
        /// GetProgressBarMax, matching the single report ConvertPrivateMessagesIntoConversations
        /// makes after each thread.
        /// </summary>
        private int _numberOfPrivateMessageThreads = 0;
        /// <summary>
        /// File counts from the constructor. They size the progress bar and serve as the "of N" in
        /// each step's summary log line, while the files themselves are listed again when the step
        /// runs.
        /// </summary>
        private int _numberOfPatches = 0;
        private int _numberOfSprocs = 0;
        private int _numberOfViews = 0;
        /// <summary>
        /// Number of top-level controls whose name starts with "pic", added to the progress maximum
        /// next to the per-item counts.
        /// </summary>
        private int _numberOfSteps = 0;
        /// <summary>
        /// Set by UpdateSiteTheme when the theme already is, or becomes, hawaii. If it is still
        /// false when the run succeeds, the completion message adds a warning about the current
        /// theme.
        /// </summary>
        private bool _upgradedToHawaii = false;

        /// <summary>
        /// Manifest resource names read with Utils.GetEmbeddedFileContents. The three parts run in
        /// order inside one transaction in RemoveVirtualization, with part 2 repeated per removed
        /// site.
        /// </summary>
        private string _scriptRemoveSiteForVirtualizationPart1 = "CommunityServer.Upgrader.Scripts.RemoveSiteForVirtualizationPart1.sql";
        private string _scriptRemoveSiteForVirtualizationPart2 = "CommunityServer.Upgrader.Scripts.RemoveSiteForVirtualizationPart2.sql";
        private string _scriptRemoveSiteForVirtualizationPart3 = "CommunityServer.Upgrader.Scripts.RemoveSiteForVirtualizationPart3.sql";
        /// <summary>
        /// Run once, after every private message thread has been converted.
        /// </summary>
        private string _scriptDeletePrivateMessages = "CommunityServer.Upgrader.Scripts.DeletePrivateMessages.sql";
        /// <summary>
        /// Embedded icons shown beside a step: arrow while it runs, tick when it finished, cross
        /// when it threw.
        /// </summary>
        private string _arrowPath = "CommunityServer.Upgrader.Images.arrow.png";
        private string _tickPath = "CommunityServer.Upgrader.Images.tick.png";
        private string _crossPath = "CommunityServer.Upgrader.Images.cross.png";

        /// <summary>
        /// Built by plain concatenation onto the application base directory. Directory.GetFiles in
        /// the constructor throws DirectoryNotFoundException if a folder is missing, so the form
        /// cannot be created without all three. Patches are *.sql; sprocs and views are both *.prc.
        /// </summary>
        private string _patchesDir = AppDomain.CurrentDomain.BaseDirectory + @"UpgradeFiles\SchemaPatches";
        private string _sprocsDir = AppDomain.CurrentDomain.BaseDirectory + @"UpgradeFiles\Sprocs";
        private string _viewsDir = AppDomain.CurrentDomain.BaseDirectory + @"UpgradeFiles\Views";

        #endregion

        #region ctor

        /// <summary>
        /// InitializeComponent must run first, because GetNumberOfSteps counts the controls it
        /// creates and the constructor writes into lblSiteToUpgradeValue.
        /// </summary>
        public Part4(UpgradeInfo upgradeInfo)
        {
            InitializeComponent();
            InitializeBackgroundWorker();

            _upgradeInfo = upgradeInfo;
            lblSiteToUpgradeValue.Text = _upgradeInfo.NameAndIdToUpgrade;
            // Opens its own connection while the form is being built, so an unreachable server or
            // bad connection string makes the constructor throw.
            _numberOfPrivateMessageThreads = GetNumberOfPrivateMessageThreads();
            _numberOfSteps = GetNumberOfSteps();
            // These counts are taken once here. The step methods list the folders again when they
            // run.
            _numberOfPatches = Directory.GetFiles(_patchesDir, "*.sql").Length;
            _numberOfSprocs = Directory.GetFiles(_sprocsDir, "*.prc").Length;
            _numberOfViews = Directory.GetFiles(_viewsDir, "*.prc").Length;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// DoWork runs on a pool thread. ProgressChanged and RunWorkerCompleted are raised through
        /// the UI thread's synchronization context, because RunWorkerAsync is called from the
        /// Upgrade click handler. ReportProgress works only because the designer sets
        /// WorkerReportsProgress to true; otherwise it throws InvalidOperationException.
        /// </summary>
        private void InitializeBackgroundWorker()
        {
            bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
            bgWorker.ProgressChanged += new ProgressChangedEventHandler(bgWorker_ProgressChanged);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Steps run strictly in this order on the worker thread. An exception from any step leaves
        /// DoWork, skips the remaining steps and arrives in RunWorkerCompleted as e.Error.
        /// UpdateSiteTheme catches its own errors, so it never stops the chain.
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ApplySchemaPatches();
            UpdateViews();
            UpdateSprocs();
            RemoveVirtualization();
            UpdateSiteTheme();
            ConvertPrivateMessagesIntoConversations();
            // The source and destination config files get the same assembly-name rewrite. A
            // missing file throws here and stops the run before MoveFilesToCfs.
            RenameAssembliesInConfig(_upgradeInfo.CommunityServerConfigSource);
            RenameAssembliesInConfig(_upgradeInfo.CommunityServerConfigDestination);
            MoveFilesToCfs();
        }

        /// <summary>
        /// Runs on the UI thread once for each UpdateProgress call. The percentage argument is
        /// always 0 and ignored; the position comes from ProgressInfo.Step. Step is built by
        /// GetProgressBarValue, which never exceeds Maximum, so assigning Value stays in range.
        /// </summary>
        private void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var progress = e.UserState as ProgressInfo;

            if (progress != null)
            {
                prgProgress.Value = progress.Step;
                // Update forces an immediate repaint of the bar, and later of the icon, instead of
                // waiting for the next paint message.
                prgProgress.Update();
                // The image is loaded from the embedded resource on every report and replaces
                // whatever that step's box showed before.
                progress.PictureBox.Image = Utils.GetEmbeddedImage(progress.ImagePath);
                progress.PictureBox.Update();
            }
        }

        /// <summary>
        /// On success the bar is forced to its maximum, because the reports made need not add up to
        /// the computed maximum. For example, the six gallery reports in MoveFilesToCfs are skipped
        /// when ContentColumnExists is false.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                prgProgress.Value = GetProgressBarMax();

                Logger.LogMessage("Upgrade complete");
                var themeMessage = new StringBuilder("");
                if (!_upgradedToHawaii)
                {
                    Logger.LogMessage("You did not upgrade to hawaii theme. You may need to delete your currently selected site theme folder(s) for the site to work properly.");
                    themeMessage.Append(Environment.NewLine);
                    themeMessage.Append(Environment.NewLine);
                    themeMessage.Append("You either chose not to upgrade to the Hawaii site theme ");
                    themeMessage.Append(Environment.NewLine);
                    themeMessage.Append("or the updater was not able to perform the theme upgrade.");
                    themeMessage.Append(Environment.NewLine);
                    themeMessage.Append("Your site may not work with your currently selected theme.");
                    themeMessage.Append(Environment.NewLine);
                    themeMessage.Append("If it does not work you can delete or rename your currently ");
                    themeMessage.Append(Environment.NewLine);
                    themeMessage.Append("selected theme and the Hawaii theme will be applied by default.");
                }

                // With an empty builder the text is just "Upgrade complete."; otherwise the theme
                // warning follows after a blank line.
                MessageBox.Show(string.Format("Upgrade complete.{0}", themeMessage), "Community Server");
            }
            else
            {
                // On failure only the exception's Message is shown. The failing step already wrote
                // the full exception with Logger.LogException.
                prgProgress.Visible = false;
                MessageBox.Show(
                    string.Format("An error occurred during the upgrade process:\n\n{0}\n\nCheck the log file for details.",
                    e.Error.Message), "Community Server");
            }

            // Both outcomes end here: Cancel becomes Close and is enabled again, while Upgrade
            // stays disabled, so the run cannot be started a second time from this form.
            Cursor.Current = Cursors.Default;
            btnCancel.Text = "Close";
            btnCancel.Enabled = true;
        }

        /// <summary>
        /// Any way of closing the window removes the three config files from the base directory and
        /// ends the whole application, not just this form.
        /// </summary>
        private void Part4_FormClosing(object sender, FormClosingEventArgs e)
        {
            DeleteConfigFiles();
            Application.Exit();
        }

        /// <summary>
        /// Application.Exit raises FormClosing on open forms, so DeleteConfigFiles also runs again
        /// from Part4_FormClosing. The File.Exists checks make that second pass do nothing.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DeleteConfigFiles();
            Application.Exit();
        }

        /// <summary>
        /// Disables both buttons for the whole run. Keeping Upgrade disabled also prevents a second
        /// RunWorkerAsync while the worker is busy, which would throw InvalidOperationException.
        /// </summary>
        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            Logger.LogMessage("Beginning upgrade");
            Logger.LogMessage(string.Format("Using connection string=[{0}]", GetConnectionStringForLog(_upgradeInfo.ConnectionString)));
            Cursor.Current = Cursors.WaitCursor;
            prgProgress.Visible = true;
            btnUpgrade.Enabled = false;
            btnCancel.Enabled = false;
            prgProgress.Minimum = 0;
            // Maximum is fixed before the worker starts; every later report is capped against it
            // by GetProgressBarValue.
            prgProgress.Maximum = GetProgressBarMax();

            bgWorker.RunWorkerAsync();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Parses the string with SqlConnectionStringBuilder and replaces any password with five
        /// asterisks before it is logged. Example: "Data Source=db;User ID=u;Password=p" comes back
        /// with Password=***** in the builder's own keyword formatting. A string the builder cannot
        /// parse throws ArgumentException, and the log then shows empty brackets.
        /// </summary>
        private string GetConnectionStringForLog(string connectionString)
        {
            try
            {
                var builder = new SqlConnectionStringBuilder(connectionString);
                if (!string.IsNullOrEmpty(builder.Password))
                    builder.Password = "*****";
                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs every *.sql file from the patches folder, one file per command, in the key order of
        /// the SortedList from GetSchemaPatches, so 001_a.sql runs before 002_b.sql. All patches
        /// share one open connection, whose InfoMessage handler forwards server messages to the
        /// log.
        /// </summary>
        private void ApplySchemaPatches()
        {
            Logger.LogMessage("Executing " + lblApplySchemaPatches.Text);

            try
            {
                int numCompleted = 0;
                var patches = GetSchemaPatches();

                using (var connection = new SqlConnection(_upgradeInfo.ConnectionString))
                {
                    connection.InfoMessage += new SqlInfoMessageEventHandler(SqlMessageHandler);
                    connection.Open();

                    for (int i = 0; i < patches.Count; i++)
                    {
                        string name = patches.Keys[i];
                        string sql = patches.Values[i];

                        Logger.LogMessage("Executing schema patch " + name);
                        // Reported before the patch executes, so the bar moves one unit per patch
                        // even when that patch then fails.
                        UpdateProgress(GetProgressBarValue(), picApplySchemaPatches, _arrowPath);
                        // The whole file is one batch because its GO lines were dropped when it
                        // was read. A patch text that begins with "--" is skipped entirely by
                        // ExecuteSqlNonQuery.
                        ExecuteSqlNonQuery(sql, connection);

                        numCompleted++;
                    }
                }

                Logger.LogMessage(string.Format("Executed {0} of {1} schema patches", numCompleted, _numberOfPatches));
                // Tick only after every patch ran without an exception.
                UpdateProgress(GetProgressBarValue(), picApplySchemaPatches, _tickPath);
                Logger.LogMessage("Apply schema patches complete");
            }
            catch (Exception ex)
            {
                // Cross icon and log, then rethrow so DoWork stops and no later step runs.
                UpdateProgress(GetProgressBarValue(), picApplySchemaPatches, _crossPath);
                Logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Same flow as ApplySchemaPatches, but each .prc file can hold several batches.
        /// GetFileContentForSprocOrView joins the file's lines into one string and marks each GO
        /// line as "GO#".
        /// </summary>
        private void UpdateSprocs()
        {
            Logger.LogMessage("Executing " + lblUpdateSprocs.Text);

            try
            {
                int numCompleted = 0;
                var sprocs = GetSprocs();

                using (var connection = new SqlConnection(_upgradeInfo.ConnectionString))
                {
                    connection.InfoMessage += new SqlInfoMessageEventHandler(SqlMessageHandler);
                    connection.Open();

                    for (int i = 0; i < sprocs.Count; i++)
                    {
                        string name = sprocs.Keys[i];
                        string sql = sprocs.Values[i];

                        Logger.LogMessage("Executing sproc " + name);
                        UpdateProgress(GetProgressBarValue(), picUpdateSprocs, _arrowPath);

                        // SQL Server does not accept GO, which is a client-side batch separator,
                        // so the text is split on the GO# marker and each piece is sent as its own
                        // command. Example: "CREATE PROC p AS SELECT 1 GO# " splits into "CREATE
                        // PROC p AS SELECT 1 " and " ".
                        var lines = Regex.Split(sql, "GO#");
                        foreach (string line in lines)
                        {
                            ExecuteSqlNonQuery(line, connection);
                        }

                        // Counts files, not batches.
                        numCompleted++;
                    }
                }

                Logger.LogMessage(string.Format("Executed {0} of {1} sprocs", numCompleted, _numberOfSprocs));
                UpdateProgress(GetProgressBarValue(), picUpdateSprocs, _tickPath);
                Logger.LogMessage("Update stored procedures complete");
            }
            catch (Exception ex)
            {
                UpdateProgress(GetProgressBarValue(), picUpdateSprocs, _crossPath);
                Logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Same flow as UpdateSprocs, over the views folder. In DoWork it runs before UpdateSprocs.
        /// </summary>
        private void UpdateViews()
        {
            Logger.LogMessage("Executing " + lblUpdateViews.Text);

            try
            {
                int numCompleted = 0;
                var views = GetViews();

                using (var connection = new SqlConnection(_upgradeInfo.ConnectionString))
                {
                    connection.InfoMessage += new SqlInfoMessageEventHandler(SqlMessageHandler);
                    connection.Open();

                    for (int i = 0; i < views.Count; i++)
                    {
                        string name = views.Keys[i];
                        string sql = views.Values[i];

                        Logger.LogMessage("Executing view " + name);
                        UpdateProgress(GetProgressBarValue(), picUpdateViews, _arrowPath);

                        var lines = Regex.Split(sql, "GO#");
                        foreach (string line in lines)
                        {
                            ExecuteSqlNonQuery(line, connection);
                        }

                        numCompleted++;
                    }
                }

                Logger.LogMessage(string.Format("Executed {0} of {1} views", numCompleted, _numberOfViews));
                UpdateProgress(GetProgressBarValue(), picUpdateViews, _tickPath);
                Logger.LogMessage("Update views complete");
            }
            catch (Exception ex)
            {
                UpdateProgress(GetProgressBarValue(), picUpdateViews, _crossPath);
                Logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes every site in the database except the one being upgraded, with all SQL in a
        /// single transaction.
        /// </summary>
        private void RemoveVirtualization()
        {
            UpdateProgress(GetProgressBarValue(), picRemoveVirtualization, _arrowPath);

            // only need to perform this step when there is more than 1 site to upgrade
            if (_upgradeInfo.Sites.Rows.Count == 1)
            {
                // With exactly one row in Sites there is nothing to remove, so the step shows its
                // tick and returns without touching the database. With zero rows this check fails,
                // and parts 1 and 3 still run with no per-site part 2 in between.
                Logger.LogMessage("Database contains only 1 site; remove virtualization skipped");
                UpdateProgress(GetProgressBarValue(), picRemoveVirtualization, _tickPath);
                return;
            }

            Logger.LogMessage("Executing " + lblRemoveVirtualization.Text);

            // All three scripts are loaded before the connection opens. Part 2 is then run once
            // per removed site, with @SettingsID set to that site's ID.
            string part1 = Utils.GetEmbeddedFileContents(_scriptRemoveSiteForVirtualizationPart1);
            string part2 = Utils.GetEmbeddedFileContents(_scriptRemoveSiteForVirtualizationPart2);
            string part3 = Utils.GetEmbeddedFileContents(_scriptRemoveSiteForVirtualizationPart3);

            try
            {
                using (var connection = new SqlConnection(_upgradeInfo.ConnectionString))
                {
                    connection.InfoMessage += new SqlInfoMessageEventHandler(SqlMessageHandler);
                    connection.Open();
                    SqlTransaction transaction = null;

                    try
                    {
                        // Part 1, each site's part 2 and part 3 all share this transaction. An
                        // exception from part 1 or part 3 rolls all of it back, so the changes are
                        // kept together or not at all.
                        transaction = connection.BeginTransaction();

                        Logger.LogMessage("Disabling foreign key constraints");
                        var removeKeysCommand = new SqlCommand(part1, connection, transaction);
                        removeKeysCommand.CommandType = CommandType.Text;
                        // A CommandTimeout of 0 lets the script run without a time limit.
                        removeKeysCommand.CommandTimeout = 0;
                        removeKeysCommand.ExecuteNonQuery();

                        // Walks every row of Sites. With rows for site IDs 1, 2 and 3 and
                        // SiteIdToUpgrade 2, part 2 runs for 1 and then 3.
                        for (int i = 0; i < _upgradeInfo.Sites.Rows.Count; i++)
                        {
                            // The site ID is read from the row's second column and unboxed as int,
                            // so that column must hold a non-null int.
                            int siteId = (int)_upgradeInfo.Sites.Rows[i].ItemArray[1];
                            if (siteId != _upgradeInfo.SiteIdToUpgrade)
                            {
                                Logger.LogMessage("Removing site ID " + siteId.ToString());

                                // part 2
                                var command = new SqlCommand(part2, connection, transaction);
                                command.CommandType = CommandType.Text;
                                command.CommandTimeout = 0;
                                command.Parameters.Add("@SettingsID", SqlDbType.Int).Value = siteId;
                                try { command.ExecuteNonQuery(); }
                                catch { }

                                // One report per removed site, which GetProgressBarMax allows for
                                // as Sites.Rows.Count − 1.
                                UpdateProgress(GetProgressBarValue(), picRemoveVirtualization, _arrowPath);
                                Logger.LogMessage(string.Format("Site ID {0} removed", siteId.ToString()));
                            }
                        }

                        Logger.LogMessage("Re-enabling foreign key constraints");
                        var addKeysCommand = new SqlCommand(part3, connection, transaction);
                        addKeysCommand.CommandType = CommandType.Text;
                        addKeysCommand.CommandTimeout = 0;
                        addKeysCommand.ExecuteNonQuery();

                        // Commit happens only after part 3 has run.
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }

                UpdateProgress(GetProgressBarValue(), picRemoveVirtualization, _tickPath);
                Logger.LogMessage("Remove virtualization complete");
            }
            catch (Exception ex)
            {
                UpdateProgress(GetProgressBarValue(), picRemoveVirtualization, _crossPath);
                Logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Converts private messages, meaning cs_Posts rows with SectionID 0, into conversations
        /// through the cs_Messaging stored procedures, then deletes the old rows. A thread start is
        /// a row at PostLevel 1 whose PostID equals ParentID. Each thread gets a new conversation
        /// GUID, and its posts become messages linked to that conversation.
        /// </summary>
        private void ConvertPrivateMessagesIntoConversations()
        {
            Logger.LogMessage("Executing " + lblConvertPrivateMessages.Text);
            UpdateProgress(GetProgressBarValue(), picConvertPrivateMessages, _arrowPath);

            try
            {
                using (var connection = new SqlConnection(_upgradeInfo.ConnectionString))
                {
                    connection.InfoMessage += new SqlInfoMessageEventHandler(SqlMessageHandler);
                    connection.Open();

                    // Both counts are taken before anything is converted and are used only for the
                    // two summary log lines.
                    int numberOfMessageThreads = GetPrivateMessageThreadCount(connection);
                    int numberOfMessages = GetPrivateMessageCount(connection);
                    DataTable dt = GetPrivateMessageThreadIds(connection).Tables[0];

                    // Loop thru each thread and insert into conversations and conversation_messages
                    foreach (DataRow drThreadIds in dt.Rows)
                    {
                        int threadId = (int)drThreadIds["ThreadID"];
                        // One GUID per thread, shared by every message converted from that thread.
                        Guid conversationId = Guid.NewGuid();
                        // Every participant is inserted as active.
                        bool active = true;    // conversation participant active status
                        // Total messages in the thread, passed to the insert and to every update,
                        // so the conversation carries its final count from the first row on.
                        int threadMessageCount = GetPrivateMessageThreadMessageCount(connection, threadId);

                        // Get messages in thread                        
                        DataTable dtPrivateMessages = GetPrivateMessagesForThreadId(connection, threadId).Tables[0];

                        Logger.LogMessage(string.Format("Converting private message thread ID {0} into conversation ID {1}", threadId, conversationId.ToString()));

                        // Rows arrive ordered by PostLevel, so the level 1 row inserts the
                        // conversation and its participants before later rows call
                        // UpdateConversations with their own PostDate. Example: posts at levels 1,
                        // 2, 2 insert the conversation with messageCount 3, then update it twice
                        // with the same count of 3.
                        foreach (DataRow drPM in dtPrivateMessages.Rows)
                        {
                            // These unboxing casts need each column to be non-null and of exactly
                            // the cast type; otherwise the cast throws and the step fails.
                            int postId = (int)drPM["PostID"];
                            int dummyThreadId = (int)drPM["ThreadID"];
                            int parentId = (int)drPM["ParentID"];
                            int authorId = (int)drPM["UserID"];
                            int dummySectionId = (int)drPM["SectionID"];
                            int postLevel = (int)drPM["PostLevel"];
                            DateTime postDate = (DateTime)drPM["PostDate"];
                            string subject = (string)drPM["Subject"];
                            string body = (string)drPM["Body"];

                            // Next, determine how many users belong to current pm thread
                            int conversationParticipantCount = GetPrivateMessageThreadParticipantCount(connection, dummyThreadId);
                            // One user ID per cs_PrivateMessages row for the thread, duplicates
                            // kept. The ID list and the participant count are only used when the
                            // row is at PostLevel 1.
                            List<int> participantIds = GetUserIdsForThreadId(connection, dummyThreadId);

                            SqlTransaction transaction = null;

                            try
                            {
                                // One transaction per message. A failure rolls back only the
                                // current message; messages already committed stay, and the
                                // exception ends the step before the delete script runs.
                                transaction = connection.BeginTransaction();

                                // Insert or update into cs_Messaging._Conversations table
                                if (postLevel == 1)
                                    InsertIntoConversationsTable(connection, transaction, conversationId, postDate, postDate, conversationParticipantCount, threadMessageCount);
                                else
                                    UpdateConversationsTable(connection, transaction, conversationId, postDate, threadMessageCount);
                                
                                // Insert into cs_Messaging._Messages table
                                Guid messageId = Guid.NewGuid();
                                // A fresh message GUID per post; it is linked to the conversation
                                // inside the same transaction.
                                InsertIntoMessagesTable(connection, transaction, messageId, authorId, subject, body, postDate);

                                // Insert into cs_Messaging._ConversationMessages table
                                InsertIntoConversationMessages(connection, transaction, conversationId, messageId);

                                // insert into cs_Messaging._ConversationParticipants table
                                if (postLevel == 1)
                                    foreach (int userId in participantIds)
                                        InsertIntoConversationParticipantsTable(connection, transaction, conversationId, userId, active);

                                transaction.Commit();
                            }
                            catch (Exception)
                            {
                                transaction.Rollback();
                                throw;
                            }
                        }
                        // One report per thread, matching the per-thread units in
                        // GetProgressBarMax.
                        UpdateProgress(GetProgressBarValue(), picConvertPrivateMessages, _arrowPath);
                    }

                    Logger.LogMessage(string.Format("Converted {0} private message threads into conversations", numberOfMessageThreads));
                    Logger.LogMessage(string.Format("Converted {0} private messages into conversation messages", numberOfMessages));

                    // Finally, delete pm's from cs_Posts table
                    string deletePmSql = Utils.GetEmbeddedFileContents(_scriptDeletePrivateMessages);
                    // Runs outside any transaction, and only after every thread was converted
                    // without an exception.
                    var command = new SqlCommand(deletePmSql, connection);
                    command.CommandType = CommandType.Text;
                    command.CommandTimeout = 0;
                    command.ExecuteNonQuery();
                }

                Logger.LogMessage("Private messages deleted");
                UpdateProgress(GetProgressBarValue(), picConvertPrivateMessages, _tickPath);
                Logger.LogMessage("Convert private messages into conversations complete");
            }
            catch (Exception ex)
            {
                UpdateProgress(GetProgressBarValue(), picConvertPrivateMessages, _crossPath);
                Logger.LogException(ex);
                throw;
            }
        }

        // Some of the assemblies got renamed after the v2 sites went live
        // Modify the copied config files to reference the renamed assemblies
        // to prevent a runtime error
        private void RenameAssembliesInConfig(string filename)
        {
            // Rewrites the file in place: it reads all the text, replaces every occurrence of the
            // old assembly name with the new one, and writes the text back. The match is a plain
            // substring, so a longer name that starts with the old one keeps its suffix after the
            // new name. A second run changes nothing, because the old name is gone.
            string content;
            using (var sr = new StreamReader(filename))
            {
                content = sr.ReadToEnd();
            }
            content = content.Replace("CommunityServer.SqlDataProvider", "CommunityServer.Data");
            // StreamWriter(string) overwrites the file and writes UTF-8, whatever encoding the
            // StreamReader detected on reading.
            using (var sw = new StreamWriter(filename))
            {
                sw.Write(content);
            }
        }

        /// <summary>
        /// Drives one FileUpgrader through a fixed sequence of calls, reporting an arrow after each
        /// call and a tick after the last. The six gallery and attachment calls run only when
        /// ContentColumnExists returns true; otherwise their reports are skipped too.
        /// </summary>
        private void MoveFilesToCfs()
        {
            Logger.LogMessage("Executing " + lblMoveFilesToCfs.Text);
            UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

            try
            {
                // One instance for the whole step, so count properties such as FileGalleriesCount
                // are read right after the call they are logged with.
                var upgrader = new FileUpgrader(_upgradeInfo);
                int numUpgraded = 0;

                // Remove dangling files                
                Logger.LogMessage("Removing dangling files");
                upgrader.RemoveDanglingFiles();
                UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                // If the content column exists in the file and photo gallery tables, we'll need to
                // move the files in those galleries into CFS and merge the galleries into a unified
                // media gallery
                if (upgrader.ContentColumnExists())
                {
                    Logger.LogMessage("Upgrading file galleries");
                    numUpgraded = upgrader.UpgradeFileGalleries();
                    Logger.LogMessage(string.Format("Moved {0} of {1} files into centralized storage", numUpgraded, upgrader.FileGalleriesCount));
                    UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                    Logger.LogMessage("Upgrading photo galleries");
                    numUpgraded = upgrader.UpgradePhotoGalleries();
                    Logger.LogMessage(string.Format("Moved {0} of {1} photos into centralized storage", numUpgraded, upgrader.PhotoGalleriesCount));
                    UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                    Logger.LogMessage("Upgrading forum post attachments");
                    numUpgraded = upgrader.UpgradeForumPostAttachments();
                    Logger.LogMessage(string.Format("Moved {0} of {1} forum post attachments into centralized storage", numUpgraded, upgrader.ForumPostAttachmentsCount));
                    UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                    Logger.LogMessage("Upgrading blog post attachments");
                    numUpgraded = upgrader.UpgradeBlogPostAttachments();
                    Logger.LogMessage(string.Format("Moved {0} of {1} blog post attachments into centralized storage", numUpgraded, upgrader.BlogPostAttachmentsCount));
                    UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                    Logger.LogMessage("Merging file and photo galleries");
                    upgrader.MergeGalleries();
                    UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                    // This call gets a progress report but no log line of its own.
                    upgrader.DropContentColumnFromPostAttachmentTables();
                    UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);
                }

                // The cs_MediaGalleries table now serves as the master table for file and
                // photo galleries, therefore we don't need the FileAdministrator or
                // GalleryAdministrator roles anymore.  We'll now use the newly introduced
                // MediaGalleryAdministrator role instead.  Assign the MediaGalleryAdministrator
                // role to any member of either the FileAdministrator or GalleryAdministrator roles
                Logger.LogMessage("Assigning users with FileAdministrator and/or GalleryAdministrator roles to MediaGalleryAdmnistrator role");
                upgrader.AssignUsersToMediaGalleryAdministratorRole();
                UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                // Some posts may have files attached to them that aren't indexed in search
                // because the search scripts that index the message body didn't have the 
                // capability to extract text from local files
                Logger.LogMessage("Updating posts for reindexing and search");
                upgrader.UpdatePostsForReindexingAndSearch();
                UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                Logger.LogMessage("Upgrading role icons");
                numUpgraded = upgrader.UpgradeRoleIcons();
                Logger.LogMessage(string.Format("Moved {0} of {1} role icons into centralized storage", numUpgraded, upgrader.RoleIconsCount));
                UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                Logger.LogMessage("Upgrading rank icons");
                numUpgraded = upgrader.UpgradeRankIcons();
                Logger.LogMessage(string.Format("Moved {0} of {1} rank icons into centralized storage", numUpgraded, upgrader.RankIconsCount));
                UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                Logger.LogMessage("Upgrading user avatars");
                numUpgraded = upgrader.UpgradeAvatars();
                Logger.LogMessage(string.Format("Moved {0} of {1} avatars into centralized storage", numUpgraded, upgrader.AvatarsCount));
                UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                // Runs only after UpgradeAvatars returned without an exception.
                upgrader.TruncateUserAvatarTable();
                Logger.LogMessage("cs_UserAvatar table truncated");
                UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                // User files are deprecated, but we still have to loop thru
                // the cs_UserFiles table and move any existing files into centralized storage
                Logger.LogMessage("Upgrading user files");
                upgrader.UpgradeUserFiles();
                UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _arrowPath);

                Logger.LogMessage("Moving upgraded files");
                // Last call of the step; the tick follows it.
                upgrader.MoveUpgradedFiles();
                UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _tickPath);
                Logger.LogMessage("Move existing files into centralized storage complete");
            }
            catch (Exception ex)
            {
                UpdateProgress(GetProgressBarValue(), picMoveFilesToCfs, _crossPath);
                Logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the site's DefaultTheme from the settings XML and, when it is neither empty nor
        /// hawaii, asks the user whether to switch to hawaii. Unlike the other steps its catch
        /// shows a cross and logs but does not rethrow, so a theme failure leaves the upgrade
        /// running and _upgradedToHawaii as it was.
        /// </summary>
        private void UpdateSiteTheme()
        {
            Logger.LogMessage("Executing " + lblUpdateSiteTheme.Text);
            UpdateProgress(GetProgressBarValue(), picUpdateSiteTheme, _arrowPath);
            try
            {
                var skipUpgrade = false;

                // The initial value is always overwritten: GetCurrentTheme returns "" when the
                // tags are missing and null when cs_SiteSettings has no rows.
                var currentTheme = "none";
                using (var connection = new SqlConnection(_upgradeInfo.ConnectionString))
                {
                    connection.InfoMessage += new SqlInfoMessageEventHandler(SqlMessageHandler);
                    connection.Open();
                    currentTheme = GetCurrentTheme(connection);
                }
                UpdateProgress(GetProgressBarValue(), picUpdateSiteTheme, _arrowPath);

                // The comparison is trimmed and lower-cased, so " Hawaii " counts as hawaii. An
                // empty or null theme is also treated as already upgraded, so there is no prompt
                // and no warning at the end.
                if (string.IsNullOrEmpty(currentTheme) || currentTheme.Trim().ToLower() == "hawaii")
                {
                    skipUpgrade = true;
                    _upgradedToHawaii = true;
                }
                UpdateProgress(GetProgressBarValue(), picUpdateSiteTheme, _arrowPath);

                if (!skipUpgrade)
                {
                    Logger.LogMessage("Current site theme is not Hawaii");
                    // The dialog is shown from inside DoWork, so the worker waits here until the
                    // user answers Yes or No.
                    var result = MessageBox.Show(
                                    string.Format("Your selected site theme, {0}, is no longer supported.{1}Do you want to update your theme to Hawaii?", currentTheme, Environment.NewLine),
                                    "Community Server",
                                    MessageBoxButtons.YesNo);

                    if (result == DialogResult.Yes)
                    {
                        // update site theme to hawaii
                        Logger.LogMessage("User chose to change site theme to Hawaii");
                        UpdateProgress(GetProgressBarValue(), picUpdateSiteTheme, _arrowPath);
                        using (var connection = new SqlConnection(_upgradeInfo.ConnectionString))
                        {
                            connection.InfoMessage += new SqlInfoMessageEventHandler(SqlMessageHandler);
                            connection.Open();
                            // On a second connection, replaces the DefaultTheme value equal to
                            // currentTheme with "hawaii" in every settings row that contains it.
                            SetCurrentTheme(connection, currentTheme, "hawaii");
                        }
                        UpdateProgress(GetProgressBarValue(), picUpdateSiteTheme, _arrowPath);
                        _upgradedToHawaii = true;
                    }
                    else
                    {
                        Logger.LogMessage("User chose not to change site theme to Hawaii");
                        UpdateProgress(GetProgressBarValue(), picUpdateSiteTheme, _arrowPath);
                    }
                }
                else
                {
                    Logger.LogMessage("Current site theme is Hawaii");
                    UpdateProgress(GetProgressBarValue(), picUpdateSiteTheme, _arrowPath);
                }
                // The tick is reported after all three branches.
                UpdateProgress(GetProgressBarValue(), picUpdateSiteTheme, _tickPath);

                Logger.LogMessage("Update of Site Theme complete");
            }
            catch (Exception ex)
            {
                UpdateProgress(GetProgressBarValue(), picUpdateSiteTheme, _crossPath);
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Keys are file names, unique within one folder, so Add never meets a duplicate; values
        /// are the prepared SQL. SortedList keeps keys in the default string comparer's order, and
        /// that order is the execution order.
        /// </summary>
        private SortedList<string, string> GetSchemaPatches()
        {
            var result = new SortedList<string, string>();

            var files = Directory.GetFiles(_patchesDir, "*.sql");
            foreach (string file in files)
            {
                string name = GetFileName(file);
                string value = GetFileContentForSchemaPatch(file);
                result.Add(name, value);
            }

            return result;
        }

        /// <summary>
        /// Same as GetSchemaPatches, but over the sprocs folder's *.prc files, prepared by the
        /// comment-stripping reader.
        /// </summary>
        private SortedList<string, string> GetSprocs()
        {
            var result = new SortedList<string, string>();

            var files = Directory.GetFiles(_sprocsDir, "*.prc");
            foreach (string file in files)
            {
                string name = GetFileName(file);
                string value = GetFileContentForSprocOrView(file);
                result.Add(name, value);
            }

            return result;
        }

        /// <summary>
        /// Same as GetSprocs, over the views folder.
        /// </summary>
        private SortedList<string, string> GetViews()
        {
            var result = new SortedList<string, string>();

            var files = Directory.GetFiles(_viewsDir, "*.prc");
            foreach (string file in files)
            {
                string name = GetFileName(file);
                string value = GetFileContentForSprocOrView(file);
                result.Add(name, value);
            }

            return result;
        }

        /// <summary>
        /// Returns the text after the last backslash: "C:\app\UpgradeFiles\Sprocs\cs_x.prc" gives
        /// "cs_x.prc". A path without a backslash makes LastIndexOf return −1, and the whole string
        /// comes back.
        /// </summary>
        private string GetFileName(string file)
        {
            int pos = file.LastIndexOf("\\");
            return file.Substring(pos + 1);
        }

        /// <summary>
        /// Trims each line and drops those equal to GO in any case, keeping the rest on separate
        /// lines. Example: "ALTER TABLE t ...", "go", "UPDATE t ..." become "ALTER TABLE t ..." and
        /// "UPDATE t ..." joined by Environment.NewLine, run as one batch. Keeping the line breaks
        /// means a -- comment still ends at its own line.
        /// </summary>
        private string GetFileContentForSchemaPatch(string file)
        {
            using (var sr = new StreamReader(file))
            {
                var sb = new StringBuilder();

                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine().Trim();

                    // Schema patche files don't have any comments,
                    // so we can just get the line as is
                    if (string.Compare(line, "GO", true) != 0)
                        sb.Append(line + Environment.NewLine);
                }

                return sb.ToString();
            }
        }

        private string GetFileContentForSprocOrView(string file)
        {
            using (var sr = new StreamReader(file))
            {
                var sb = new StringBuilder();

                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine().Trim();

                    // Sproc and View scripts have comments that we don't
                    // want to include in the sql executed using ADO.NET
                    if (line.Contains("--"))
                    {
                        int pos = line.IndexOf("--");
                        line = line.Substring(0, pos);
                    }
                    if (line.Contains("/*"))
                    {
                        int pos = line.IndexOf("/*");
                        line = line.Substring(0, pos);
                    }

                    // Case matters when splitting with Regex.Split
                    // on the GO# delimiter
                    if (string.Compare(line, "GO", true) == 0)
                    {
                        // "go" or "Go" both become "GO#", matching the case-sensitive split in
                        // UpdateSprocs and UpdateViews.
                        line = line.ToUpper() + "#";
                    }

                    sb.Append(line + " ");
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Counts thread starts: SectionID 0 rows at PostLevel 1 whose PostID equals ParentID. It
        /// uses the same filter as GetPrivateMessageThreadIds, so the count matches the rows the
        /// conversion walks when both run against the same data.
        /// </summary>
        private int GetPrivateMessageThreadCount(SqlConnection connection)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT COUNT(*) ");
            sb.Append("FROM cs_Posts ");
            sb.Append("WHERE SectionID = 0 ");
            sb.Append("AND PostLevel = 1 ");
            sb.Append("AND PostID = ParentID");
            return ExecuteSqlScalar(sb.ToString(), connection);
        }

        /// <summary>
        /// Counts every private message row, thread starts and replies alike.
        /// </summary>
        private int GetPrivateMessageCount(SqlConnection connection)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT COUNT(*) ");
            sb.Append("FROM cs_Posts ");
            sb.Append("WHERE SectionID = 0");
            return ExecuteSqlScalar(sb.ToString(), connection);
        }

        private DataSet GetPrivateMessageThreadIds(SqlConnection connection)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT ThreadID ");
            sb.Append("FROM cs_Posts ");
            sb.Append("WHERE SectionID = 0 ");
            sb.Append("AND PostLevel = 1 ");
            sb.Append("AND PostID = ParentID");
            return SqlHelper.ExecuteDataset(connection, CommandType.Text, sb.ToString());
        }

        /// <summary>
        /// Message count for one thread, passed as messageCount to the conversation procedures.
        /// </summary>
        private int GetPrivateMessageThreadMessageCount(SqlConnection connection, int threadId)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT COUNT(*) ");
            sb.Append("FROM cs_Posts ");
            sb.Append("WHERE SectionID = 0 ");
            sb.Append("AND ThreadID = " + threadId);
            return ExecuteSqlScalar(sb.ToString(), connection);
        }

        /// <summary>
        /// ORDER BY PostLevel puts the level 1 row first, which the conversion needs so the
        /// conversation is inserted before any update.
        /// </summary>
        private DataSet GetPrivateMessagesForThreadId(SqlConnection connection, int threadId)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT PostID, ThreadID, ParentID, UserID, SectionID, PostLevel, PostDate, [Subject], Body ");
            sb.Append("FROM cs_Posts ");
            sb.Append("WHERE SectionID = 0 ");
            sb.Append("AND ThreadID = " + threadId + " ");
            sb.Append("ORDER BY PostLevel");
            return SqlHelper.ExecuteDataset(connection, CommandType.Text, sb.ToString());
        }

        /// <summary>
        /// Row count in cs_PrivateMessages for the thread, used as the conversation's
        /// participantCount.
        /// </summary>
        private int GetPrivateMessageThreadParticipantCount(SqlConnection connection, int threadId)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT COUNT(*) ");
            sb.Append("FROM cs_PrivateMessages ");
            sb.Append("WHERE ThreadID = " + threadId);
            return ExecuteSqlScalar(sb.ToString(), connection);
        }

        private List<int> GetUserIdsForThreadId(SqlConnection connection, int threadId)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT UserID ");
            sb.Append("FROM cs_PrivateMessages ");
            sb.Append("WHERE ThreadID = " + threadId);
            // One list entry per row; a user listed twice appears twice and is inserted as a
            // participant twice.
            var dt = SqlHelper.ExecuteDataset(connection, CommandType.Text, sb.ToString()).Tables[0];

            var userIds = new List<int>();
            foreach (DataRow dr in dt.Rows)
                userIds.Add((int)dr["UserID"]);

            return userIds;
        }

        /// <summary>
        /// Takes the text between the first &lt;DefaultTheme&gt; and &lt;/DefaultTheme&gt; in
        /// SettingsXML with SUBSTRING. NULLIF turns a missing tag (patindex 0) into NULL, which
        /// makes SUBSTRING NULL, and COALESCE then returns ''. Example:
        /// "&lt;a&gt;&lt;DefaultTheme&gt;fiji&lt;/DefaultTheme&gt;&lt;/a&gt;" gives start 4+14=18
        /// and length 22−18=4, so "fiji". With several settings rows, ExecuteScalar returns the
        /// first row's value.
        /// </summary>
        private string GetCurrentTheme(SqlConnection connection)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT coalesce(SUBSTRING(");
            sb.Append("		s.SettingsXML, ");
            sb.Append("        NULLIF(patindex('%<DefaultTheme>%', s.SettingsXML) + len('<DefaultTheme>'),0), ");
            sb.Append("        NULLIF(patindex('%</DefaultTheme>%', s.SettingsXML),0) - (NULLIF(patindex('%<DefaultTheme>%', s.SettingsXML),0) + len('<DefaultTheme>'))");
            sb.Append("	), '')");
            sb.Append("FROM cs_SiteSettings s");
            return ExecuteSqlScalarString(sb.ToString(), connection);
        }

        /// <summary>
        /// Builds a T-SQL script that finds each cs_SiteSettings row whose SettingsXML contains
        /// &lt;DefaultTheme&gt;current&lt;/DefaultTheme&gt;. It overwrites just the value through a
        /// text pointer with UPDATETEXT, one table-variable row at a time. TEXTPTR and UPDATETEXT
        /// work only on text, ntext or image columns, so SettingsXML must be one of those.
        /// </summary>
        private void SetCurrentTheme(SqlConnection connection, string currentTheme, string newTheme)
        {
            var sb = new StringBuilder();
            sb.Append("declare @NodeOriginalEscaped nvarchar(128), @NodeNew nvarchar(128), @NodeName nvarchar(128)");
            sb.Append(", @id int, @ptrSettingsXML binary(16), @insert_offset int, @delete_length int; ");
            sb.Append("declare @t table (");
            sb.Append("    id int identity(1, 1) not null, ptrSettingsXML binary(16) not null");
            sb.Append("    , NodeStart int not null, NodeEnd int not null, NodeLength int not null");
            sb.Append("    , insert_offset AS NodeStart + NodeLength - 1");
            // NodeLength is 2 + LEN('DefaultTheme') = 14, the length of "<DefaultTheme>".
            // UPDATETEXT offsets are zero-based, so NodeStart + 14 − 1 points at the value's first
            // character and NodeEnd − (NodeStart + 14) is its length. For
            // "<a><DefaultTheme>fiji</DefaultTheme></a>", NodeStart 4 and NodeEnd 22 give offset
            // 17 and delete length 4.
            sb.Append("    , delete_length AS NodeEnd - (NodeStart + NodeLength)");
            sb.Append(");");
            sb.Append("set nocount on;");
            sb.Append("select ");
            sb.Append("    @NodeOriginalEscaped = @CurrentTheme");
            sb.Append("    , @NodeNew = @NewTheme");
            sb.Append("    , @NodeName = 'DefaultTheme'; ");
            sb.Append("select ");
            sb.Append("    s.SettingsID, s.SettingsXML");
            sb.Append("    , case when patindex(");
            sb.Append("    '%<' + @NodeName + '>'");
            sb.Append("    + @NodeOriginalEscaped");
            sb.Append("    + '</' + @NodeName + '>%'");
            // This select returns one row per settings record marked Updating or No Update;
            // ExecuteNonQuery discards it.
            sb.Append("    , s.SettingsXML )<>0 then 'Updating' else 'No Update' end ");
            sb.Append("from cs_SiteSettings s;");
            sb.Append("insert into @t (ptrSettingsXML, NodeStart, NodeEnd, NodeLength)");
            sb.Append("   select");
            sb.Append("    TEXTPTR( s.SettingsXML )");
            sb.Append("    , patindex( '%<' + @NodeName + '>%', s.SettingsXML )");
            sb.Append("    , patindex( '%</' + @NodeName + '>%', s.SettingsXML )");
            sb.Append("    , 2 + LEN( @NodeName )");
            sb.Append("    from cs_SiteSettings s");
            sb.Append("    where s.SettingsXML IS NOT NULL");
            sb.Append("        and patindex(");
            sb.Append("            '%<' + @NodeName + '>'");
            sb.Append("            + @NodeOriginalEscaped");
            sb.Append("            + '</' + @NodeName + '>%'");
            sb.Append("            , s.SettingsXML ) <> 0; ");
            sb.Append("while 1=1");
            sb.Append("    begin");
            // Takes the lowest remaining id and deletes it after the update, so the loop ends when
            // @t is empty. If no row matched, @id is null at once and nothing changes.
            sb.Append("        select @id = (select min(id) from @t)");
            sb.Append("        if @id is null break");
            sb.Append("        select @ptrSettingsXML = t.ptrSettingsXML, @insert_offset = t.insert_offset, @delete_length = t.delete_length");
            sb.Append("        from @t t where id = @id");
            sb.Append("        UPDATETEXT cs_SiteSettings.SettingsXML @ptrSettingsXML @insert_offset @delete_length @NodeNew");
            sb.Append("        delete from @t where id = @id");
            sb.Append("    end;");

            var command = new SqlCommand(sb.ToString(), connection);
            command.CommandType = CommandType.Text;
            command.CommandTimeout = 0;
            // A null theme is sent as DBNull. Under default null concatenation the search pattern
            // is then null, so no row matches and nothing is updated.
            command.Parameters.Add("@CurrentTheme", SqlDbType.NVarChar, 128).Value = (object)currentTheme ?? DBNull.Value;
            command.Parameters.Add("@NewTheme", SqlDbType.NVarChar, 128).Value = (object)newTheme ?? DBNull.Value;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Every stored procedure call in the conversion goes through here, so each carries the
        /// open transaction; SqlCommand refuses to execute without it while the connection has a
        /// pending local transaction. A timeout of 0 means no limit.
        /// </summary>
        private SqlCommand CreateSprocCommand(string sprocName, SqlConnection connection, SqlTransaction transaction)
        {
            var command = new SqlCommand(sprocName, connection, transaction);
            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = 0;
            return command;
        }

        /// <summary>
        /// The NVarChar parameters have no explicit size, so each takes its size from the value
        /// assigned.
        /// </summary>
        private void InsertIntoMessagesTable(SqlConnection connection, SqlTransaction transaction, Guid messageId, int authorId, string subject, string body, DateTime dateCreated)
        {
            var command = CreateSprocCommand("cs_Messaging_InsertIntoMessages", connection, transaction);
            command.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = messageId;
            command.Parameters.Add("@authorId", SqlDbType.Int).Value = authorId;
            command.Parameters.Add("@subject", SqlDbType.NVarChar).Value = subject;
            command.Parameters.Add("@body", SqlDbType.NVarChar).Value = body;
            command.Parameters.Add("@dateCreated", SqlDbType.DateTime).Value = dateCreated;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Called only for a thread's level 1 row; dateCreated and dateUpdated both receive that
        /// row's PostDate.
        /// </summary>
        private void InsertIntoConversationsTable(SqlConnection connection, SqlTransaction transaction, Guid conversationId, DateTime dateCreated, DateTime dateUpdated, int participantCount, int messageCount)
        {
            var command = CreateSprocCommand("cs_Messaging_InsertIntoConversations", connection, transaction);
            command.Parameters.Add("@conversationId", SqlDbType.UniqueIdentifier).Value = conversationId;
            command.Parameters.Add("@dateCreated", SqlDbType.DateTime).Value = dateCreated;
            command.Parameters.Add("@dateUpdated", SqlDbType.DateTime).Value = dateUpdated;
            command.Parameters.Add("@participantCount", SqlDbType.Int).Value = participantCount;
            command.Parameters.Add("@messageCount", SqlDbType.Int).Value = messageCount;
            command.ExecuteNonQuery();
        }

        private void InsertIntoConversationMessages(SqlConnection connection, SqlTransaction transaction, Guid conversationId, Guid messageId)
        {
            var command = CreateSprocCommand("cs_Messaging_InsertIntoConversationMessages", connection, transaction);
            command.Parameters.Add("@conversationId", SqlDbType.UniqueIdentifier).Value = conversationId;
            command.Parameters.Add("@messageId", SqlDbType.UniqueIdentifier).Value = messageId;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Called for every row after the first; it sets dateUpdated to that row's PostDate and
        /// passes the unchanged thread total.
        /// </summary>
        private void UpdateConversationsTable(SqlConnection connection, SqlTransaction transaction, Guid conversationId, DateTime dateUpdated, int messageCount)
        {
            var command = CreateSprocCommand("cs_Messaging_UpdateConversations", connection, transaction);
            command.Parameters.Add("@conversationId", SqlDbType.UniqueIdentifier).Value = conversationId;
            command.Parameters.Add("@dateUpdated", SqlDbType.DateTime).Value = dateUpdated;
            command.Parameters.Add("@messageCount", SqlDbType.Int).Value = messageCount;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Called once per entry in the participant list, only for the level 1 row.
        /// </summary>
        private void InsertIntoConversationParticipantsTable(SqlConnection connection, SqlTransaction transaction, Guid conversationId, int participantId, bool active)
        {
            var command = CreateSprocCommand("cs_Messaging_InsertIntoConversationParticipants", connection, transaction);
            command.Parameters.Add("@conversationId", SqlDbType.UniqueIdentifier).Value = conversationId;
            command.Parameters.Add("@participantId", SqlDbType.Int).Value = participantId;
            command.Parameters.Add("@active", SqlDbType.Bit).Value = active;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Skips null or empty text and any text starting with "--". Everything else runs as a
        /// plain text command with no timeout and outside any transaction.
        /// </summary>
        private void ExecuteSqlNonQuery(string sql, SqlConnection connection)
        {
            if (!string.IsNullOrEmpty(sql) && !sql.StartsWith("--"))
            {
                var command = new SqlCommand(sql, connection);
                command.CommandType = CommandType.Text;
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Unboxes the first column of the first row as int, which fits the COUNT(*) queries here,
        /// since they always return one int row.
        /// </summary>
        private int ExecuteSqlScalar(string sql, SqlConnection connection)
        {
            var command = new SqlCommand(sql, connection);
            command.CommandType = CommandType.Text;
            command.CommandTimeout = 0;
            return (int)command.ExecuteScalar();
        }

        /// <summary>
        /// The cast yields null when the query returns no rows; GetCurrentTheme's COALESCE keeps a
        /// returned value from being NULL.
        /// </summary>
        private string ExecuteSqlScalarString(string sql, SqlConnection connection)
        {
            var command = new SqlCommand(sql, connection);
            command.CommandType = CommandType.Text;
            command.CommandTimeout = 0;
            return (string)command.ExecuteScalar();
        }

        /// <summary>
        /// Adds the step icons, patch, sproc and view files, thread count, sites other than the
        /// kept one, and a fixed 15. Example: 7 icons + 10 patches + 200 sprocs + 30 views + 50
        /// threads + (3 sites − 1) + 15 = 314.
        /// </summary>
        private int GetProgressBarMax()
        {
            int numAsyncSteps = 15;
            int sites = _upgradeInfo.Sites.Rows.Count - 1;

            return _numberOfSteps + _numberOfPatches + _numberOfSprocs + _numberOfViews + _numberOfPrivateMessageThreads + sites + numAsyncSteps;
        }

        /// <summary>
        /// Next bar position: one above the current value, capped at Maximum. With Value 5 and
        /// Maximum 314 it returns 6; at 314 it returns 314, so reports never push Value past the
        /// range ProgressChanged assigns into.
        /// </summary>
        private int GetProgressBarValue()
        {
            return (prgProgress.Value < prgProgress.Maximum ? prgProgress.Value + 1 : prgProgress.Value);
        }

        private delegate void UpdateProgressDelegate(int step, PictureBox pictureBox, string imagePath);

        /// <summary>
        /// Packs step, icon box and image path into a ProgressInfo for the UI thread. The
        /// percentage argument of 0 is a placeholder that ProgressChanged ignores.
        /// </summary>
        private void UpdateProgress(int step, PictureBox pictureBox, string imagePath)
        {
            bgWorker.ReportProgress(0, new ProgressInfo(step, pictureBox, imagePath));
        }

        /// <summary>
        /// The three file names are appended straight to BaseDirectory, so that value must end with
        /// a path separator. Each file is deleted only if it exists, so repeated calls do nothing.
        /// </summary>
        private void DeleteConfigFiles()
        {
            string siteUrlsConfigPath = BaseDirectory + "SiteUrls.config";
            string connStringsConfigPath = BaseDirectory + "connectionStrings.config";
            string csConfigPath = BaseDirectory + "communityserver.config";

            if (File.Exists(siteUrlsConfigPath))
                File.Delete(siteUrlsConfigPath);

            if (File.Exists(connStringsConfigPath))
                File.Delete(connStringsConfigPath);

            if (File.Exists(csConfigPath))
                File.Delete(csConfigPath);
        }

        /// <summary>
        /// Runs before the form is shown, on its own connection without the InfoMessage logger,
        /// using the same thread-start filter as the conversion.
        /// </summary>
        private int GetNumberOfPrivateMessageThreads()
        {
            using (var connection = new SqlConnection(_upgradeInfo.ConnectionString))
            {
                connection.Open();
                return GetPrivateMessageThreadCount(connection);
            }
        }

        /// <summary>
        /// Controls is not searched recursively, so only top-level controls count. The "pic" prefix
        /// test is case-sensitive, so renaming a step icon changes the progress maximum.
        /// </summary>
        private int GetNumberOfSteps()
        {
            int numberOfSteps = 0;

            foreach (Control c in Controls)
            {
                if (c.Name.StartsWith("pic"))
                    numberOfSteps += 1;
            }

            return numberOfSteps;
        }

        /// <summary>
        /// Attached to every upgrade connection. SqlConnection raises InfoMessage for informational
        /// messages and PRINT output, and each SqlError in the event becomes one log line with its
        /// message, number, procedure, line and class.
        /// </summary>
        private void SqlMessageHandler(object sender, SqlInfoMessageEventArgs e)
        {
            var sb = new StringBuilder();
			foreach (SqlError err in e.Errors)
				sb.Append(string.Format("SQL Message: [message={0}], [number={1}], [procedure={2}], [line number={3}], [class={4}]" + Environment.NewLine,
                    err.Message, err.Number, err.Procedure, err.LineNumber, err.Class));
            Logger.LogMessage(sb.ToString());
        }

        #endregion
    }
}
