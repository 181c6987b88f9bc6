/*
 * Moves stored binary content into the platform's newer storage APIs, then adjusts the database
 * after the move. Avatars, role icons and rank icons go through the Users, Roles and Ranks APIs.
 * Post attachments come from the database Content column or from disk and go into the post
 * attachment file store. User files move into user folders. The constructor copies all paths, the
 * connection string and the site id from UpgradeInfo into fields, and it creates the site context
 * before any API call. The attachment queries select pa.Content, so they can only run while
 * ContentColumnExists reports that column. Each database method opens and closes its own
 * connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using CommunityServer.Components;

namespace CommunityServer.Upgrader
{
	/// <summary>
	/// Runs one upgrade step per method and returns either a count of migrated items or nothing;
	/// the caller picks the order of steps.
	/// </summary>
	internal class FileUpgrader
	{
		#region Private Members

		/// <summary>
		/// Filesystem root of the older installation: UpgradeUserFiles reads its filestorage
		/// folder, and MoveUpgradedFiles copies file stores back into it.
		/// </summary>
		string _csPath;
		string _fileGalleriesPath;
		string _photoGalleriesPath;
		string _forumPostAttachmentsPath;
		string _blogPostAttachmentsPath;
		/// <summary>
		/// Folder scanned by both GetRoleIconsCount and UpgradeRoleIcons, so both see the same file
		/// list.
		/// </summary>
		string _roleIconsPath;
		string _connectionString;
		int _siteIdToUpgrade;

		#endregion

		#region Public Properties

		/// <summary>
		/// The count properties cache nothing: each read runs a new query or directory scan, so
		/// reading one in a loop repeats that work.
		/// </summary>
		internal int AvatarsCount
		{
			get { return GetAvatarsCount(); }
		}
		internal int RoleIconsCount
		{
			get { return GetRoleIconsCount(); }
		}
		internal int RankIconsCount
		{
			get { return GetRankIconsCount(); }
		}
		/// <summary>
		/// These four storage counts run the same query as the matching upgrade, so they count
		/// every local attachment row, including rows the upgrade later skips for lack of content.
		/// </summary>
		internal int FileGalleriesCount
		{
			get { return GetStorageTypeCount(ApplicationType.FileGallery); }
		}
		internal int PhotoGalleriesCount
		{
			get { return GetStorageTypeCount(ApplicationType.Gallery); }
		}
		internal int ForumPostAttachmentsCount
		{
			get { return GetStorageTypeCount(ApplicationType.Forum); }
		}
		internal int BlogPostAttachmentsCount
		{
			get { return GetStorageTypeCount(ApplicationType.Weblog); }
		}
		#endregion

		#region Constructors

		/// <summary>
		/// All fields are set here and never change afterwards, so one instance serves only one
		/// site and one set of paths.
		/// </summary>
		internal FileUpgrader(UpgradeInfo upgradeInfo)
		{
			_csPath = upgradeInfo.LocationOfCS;
			_fileGalleriesPath = upgradeInfo.LocationOfFileGalleries;
			_photoGalleriesPath = upgradeInfo.LocationOfPhotoGalleries;
			_forumPostAttachmentsPath = upgradeInfo.LocationOfForumPostAttachments;
			_blogPostAttachmentsPath = upgradeInfo.LocationOfBlogPostAttachments;
			_roleIconsPath = upgradeInfo.LocationOfRoleIcons;
			_connectionString = upgradeInfo.ConnectionString;
			_siteIdToUpgrade = upgradeInfo.SiteIdToUpgrade;

			// Reset the configuration
			ConfigurationManager.RefreshSection("connectionStrings");
			// Runs after the section refresh so that the context is built from the reloaded
			// connection strings before any Users, Roles, Ranks or storage calls below.
			CSContext.Create(upgradeInfo.SiteIdToUpgrade);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Loads every avatar row first, then writes each one through Avatars.UpdateAvatar and
		/// saves the returned URL on the user. A failure on one user is logged and the loop moves
		/// on to the next.
		/// </summary>
		internal int UpgradeAvatars()
		{
			int totalUpgradedCount = 0;

			List<UserAvatar> userAvatars = GetUserAvatars();
			foreach (UserAvatar userAvatar in userAvatars)
			{
				try
				{
					// A null Content makes the MemoryStream constructor throw
					// ArgumentNullException; the catch below logs it and that row is not counted.
					MemoryStream stream = new MemoryStream(userAvatar.Content);
					using (stream)
					{
						if (stream != null && stream.Length > 0)
						{
							User user = Users.GetUser(userAvatar.UserId, false);
							if (user != null)
							{
								Logger.LogMessage("Upgrading avatar for user id " + userAvatar.UserId.ToString());
								user.AvatarUrl = Avatars.UpdateAvatar(userAvatar.UserId, stream);

								Users.UpdateUser(user);

								Logger.LogMessage(string.Format("Avatar url for user id {0} is {1}", userAvatar.UserId.ToString(), user.AvatarUrl));
							}
						}
						// This is reached for empty content and for users that GetUser does not
						// return, so the count includes rows that changed nothing.
						totalUpgradedCount++;
					}
				}
				catch (Exception ex)
				{
					Logger.LogException(ex);
					Logger.LogMessage("Could not upgrade avatar for user id " + userAvatar.UserId.ToString());
				}
			}
			return totalUpgradedCount;
		}

		/// <summary>
		/// Returns the number of icons saved. A FormatException from the Guid parse skips that file
		/// uncounted; any other exception, from GetRole or SaveRoleImage, leaves the method.
		/// </summary>
		internal int UpgradeRoleIcons()
		{
			int totalUpgradedCount = 0;

			string[] roleIconFileNames = Directory.GetFiles(_roleIconsPath);
			foreach (string roleIconFileName in roleIconFileNames)
			{
				try
				{
					byte[] roleIconBytes = File.ReadAllBytes(roleIconFileName);
					Guid roleId = new Guid(roleIconFileName.Split(".".ToCharArray())[0]);
					Role role = Roles.GetRole(roleId);

					Roles.SaveRoleImage(role, roleIconFileName, new MemoryStream(roleIconBytes));
					totalUpgradedCount++;
				}
				catch (FormatException)
				{
					// do nothing
				}
			}

			return totalUpgradedCount;
		}

		/// <summary>
		/// Only ranks with a non-empty icon URL whose file exists locally are saved, so the result
		/// can be lower than RankIconsCount, which counts every rank.
		/// </summary>
		internal int UpgradeRankIcons()
		{
			int totalUpgradedCount = 0;

			ArrayList ranks = Ranks.GetRanks();
			foreach (Rank rank in ranks)
			{
				try
				{
					if (!string.IsNullOrEmpty(rank.RankIconUrl))
					{
						string path = Globals.FullPath(rank.RankIconUrl);
						if (File.Exists(path))
						{
							byte[] rankIconBytes = File.ReadAllBytes(path);
							Ranks.SaveRankImage(rank, path, new MemoryStream(rankIconBytes));
							totalUpgradedCount++;
						}
					}
				}
				catch (Exception ex)
				{
					Logger.LogException(ex);
					Logger.LogMessage("Could not upgrade rank icon with id " + rank.RankId);
				}
			}

			return totalUpgradedCount;
		}

		/// <summary>
		/// Forum, blog and file gallery attachments share one disk layout and go through
		/// UpgradeStorageType; photo galleries use their own flat layout below.
		/// </summary>
		internal int UpgradeForumPostAttachments()
		{
			return UpgradeStorageType(ApplicationType.Forum, _forumPostAttachmentsPath);
		}

		internal int UpgradeBlogPostAttachments()
		{
			return UpgradeStorageType(ApplicationType.Weblog, _blogPostAttachmentsPath);
		}

		internal int UpgradeFileGalleries()
		{
			return UpgradeStorageType(ApplicationType.FileGallery, _fileGalleriesPath);
		}

		/// <summary>
		/// Works like UpgradeStorageType but builds the disk name from four row values. For
		/// example, settings 1, section 12, post 345 and file "a:b.jpg" give sanitized "a_b.jpg"
		/// and look for 1.12.345.a_b.jpg under _photoGalleriesPath.
		/// </summary>
		internal int UpgradePhotoGalleries()
		{
			int totalUpgradedCount = 0;

			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();

				SqlCommand cmdPostAttachments = new SqlCommand(GetPostAttachmentsSql(ApplicationType.Gallery), connection);
				cmdPostAttachments.CommandType = CommandType.Text;
				// A timeout of 0 lets the command run without a time limit, since the result set
				// can be large.
				cmdPostAttachments.CommandTimeout = 0;

				Regex regex = GetRegexForInvalidChars();

				using (SqlDataReader reader = cmdPostAttachments.ExecuteReader(CommandBehavior.SingleResult))
				{
					while (reader.Read())
					{
						int settingId = (int)reader["SettingsID"];
						int sectionId = (int)reader["SectionID"];
						int postId = (int)reader["PostID"];
						string fileName = reader["FileName"] as string;
						byte[] content = reader["Content"] as byte[];

						// The sanitized name is used both for the disk lookup and as the stored
						// file name, so both must match the characters replaced by
						// GetRegexForInvalidChars.
						fileName = regex.Replace(fileName, "_");

						// if it is a remote file, then there won't be any content
						if (content == null || content.Length <= 1)
						{
							// get the file from the file system
							string path = Path.Combine(_photoGalleriesPath, string.Format("{0}.{1}.{2}.{3}", settingId, sectionId, postId, fileName));
							if (File.Exists(path))
							{
								using (Stream stream = new FileInfo(path).OpenRead())
								{
									content = new byte[stream.Length];
									stream.Read(content, 0, content.Length);
									stream.Close();
								}
							}
						}

						// A Content of zero or one byte counts as empty, both when choosing to
						// read from disk and here, so such rows are stored only if the disk lookup
						// filled content.
						if (content != null && content.Length > 1)
						{
							// Files are keyed by the post id path, so attachments of one post
							// share a folder and are told apart by file name.
							string seoPath = PostAttachments.MakePath(postId);
							CentralizedFileStorageProvider.Instance("CommunityServer.Components.PostAttachments").AddUpdateFile(seoPath, fileName, new MemoryStream(content));

							totalUpgradedCount++;
						}
					}
				}
			}

			return totalUpgradedCount;
		}

		/// <summary>
		/// Reports whether cs_PostAttachments still has Content; every attachment query and count
		/// depends on it being there.
		/// </summary>
		internal bool ContentColumnExists()
		{
			bool columnExists = false;

			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();

				if (DatabaseColumnExists("Content", "cs_PostAttachments", connection))
				{
					columnExists = true;
				}
			}

			return columnExists;
		}

		/// <summary>
		/// Any error is swallowed, so callers get no signal; calling ContentColumnExists afterwards
		/// shows whether the column is gone.
		/// </summary>
		internal void DropContentColumnFromPostAttachmentTables()
		{
			try
			{
				using (SqlConnection connection = new SqlConnection(_connectionString))
				{
					connection.Open();

					SqlCommand cmdFileGalleries = new SqlCommand();
					cmdFileGalleries.CommandType = CommandType.Text;
					cmdFileGalleries.CommandTimeout = 0;

					// cs_PostAttachments
					if (DatabaseColumnExists("Content", "cs_PostAttachments", connection))
					{
						// SQL Server refuses to drop a column while a default constraint is bound
						// to it, so the constraint is dropped first in each table.
						Logger.LogMessage("Dropping constraint [DF_cs_PostAttachments_Content] from cs_PostAttachments table");
						cmdFileGalleries.CommandText = "ALTER TABLE cs_PostAttachments DROP CONSTRAINT [DF_cs_PostAttachments_Content]";
						cmdFileGalleries.ExecuteNonQuery();

						Logger.LogMessage("Dropping [Content] colum from cs_PostAttachments table");
						cmdFileGalleries.CommandText = "ALTER TABLE cs_PostAttachments DROP COLUMN [Content]";
						cmdFileGalleries.ExecuteNonQuery();
					}

					// cs_PostAttachments_TEMP
					if (DatabaseColumnExists("Content", "cs_PostAttachments_TEMP", connection))
					{
						Logger.LogMessage("Dropping constraint [DF_cs_PostAttachments_TEMP_Content] from cs_PostAttachments_TEMP table");
						cmdFileGalleries.CommandText = "ALTER TABLE cs_PostAttachments_TEMP DROP CONSTRAINT [DF_cs_PostAttachments_TEMP_Content]";
						cmdFileGalleries.ExecuteNonQuery();

						Logger.LogMessage("Dropping [Content] colum from cs_PostAttachments_TEMP table");
						cmdFileGalleries.CommandText = "ALTER TABLE cs_PostAttachments_TEMP DROP COLUMN [Content]";
						cmdFileGalleries.ExecuteNonQuery();
					}
				}
			}
			catch
			{ } // swallow 
		}

		/// <summary>
		/// Runs after avatars are upgraded, since GetUserAvatars reads this table; any failure is
		/// swallowed.
		/// </summary>
		internal void TruncateUserAvatarTable()
		{
			try
			{
				using (SqlConnection connection = new SqlConnection(_connectionString))
				{
					connection.Open();

					SqlCommand cmdTruncateUserAvatar = new SqlCommand("TRUNCATE TABLE cs_UserAvatar", connection);
					cmdTruncateUserAvatar.CommandType = CommandType.Text;
					cmdTruncateUserAvatar.CommandTimeout = 0;
					cmdTruncateUserAvatar.ExecuteNonQuery();
				}
			}
			catch
			{ } // swallow
		}

		internal void MergeGalleries()
		{
			string contents = Utils.GetEmbeddedFileContents(_scriptMergeGalleries);

			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();

				SqlTransaction transaction = null;
				try
				{
					transaction = connection.BeginTransaction();

					SqlCommand command = new SqlCommand(contents, connection, transaction);
					command.CommandType = CommandType.Text;
					command.CommandTimeout = 0;
					command.Parameters.Add("@SettingsID", SqlDbType.Int).Value = _siteIdToUpgrade;
					command.ExecuteNonQuery();

					transaction.Commit();
				}
				catch
				{
					transaction.Rollback();
					throw;
				}
			}
		}

		internal void UpdatePostsForReindexingAndSearch()
		{
			string contents = Utils.GetEmbeddedFileContents(_scriptUpdatePostsForReindexingAndSearch);

			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();

				SqlTransaction transaction = null;
				try
				{
					transaction = connection.BeginTransaction();

					SqlCommand command = new SqlCommand(contents, connection, transaction);
					command.CommandType = CommandType.Text;
					command.CommandTimeout = 0;
					command.Parameters.Add("@SettingsID", SqlDbType.Int).Value = _siteIdToUpgrade;
					command.ExecuteNonQuery();

					transaction.Commit();
				}
				catch
				{
					transaction.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// For each folder under &lt;csPath&gt;\filestorage whose path contains the user files
		/// store name, copies it to the application's filestorage folder and deletes the source. It
		/// then migrates each top-level store path that IsUnupgradedPath accepts into per-user
		/// folders.
		/// </summary>
		internal void UpgradeUserFiles()
		{
			// the installer will be modified to have exactly this location, so not expecting this to ever change
			string fromPath = Path.Combine(_csPath, "filestorage");
			string toPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "filestorage");

			string[] paths = Directory.GetDirectories(fromPath);
			foreach (string path in paths)
			{
				if (path.Contains("CommunityServer.Components.UserFiles"))
				{
					CopyDirectory(new DirectoryInfo(path), new DirectoryInfo(Path.Combine(toPath, Path.GetFileName(path))));
					// The source is deleted only after CopyDirectory returns without throwing, so
					// a failed copy leaves the original in place.
					Directory.Delete(path, true);
					// This scan runs once per matching folder, so paths migrated in an earlier
					// pass are deleted and not seen again.
					foreach (string userId in CentralizedFileStorageProvider.Instance("CommunityServer.Components.UserFiles").GetPaths())
					{
						// make sure it was not upgraded and is valid
						if (IsUnupgradedPath(userId))
						{
							Logger.LogMessage("Upgrading user files at path " + userId);
							UpgradeUserFiles(userId);
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies in the opposite direction from UpgradeUserFiles: each file store folder named in
		/// communityserver.config is copied from the application folder into _csPath.
		/// </summary>
		internal void MoveUpgradedFiles()
		{
			string sourcePath = AppDomain.CurrentDomain.BaseDirectory;
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading the config does not fetch external DTDs or entities.
			doc.XmlResolver = null;
			doc.Load(sourcePath + "communityserver.config");
			if (doc != null)
			{
				XmlNodeList nodes = doc.SelectNodes("/CommunityServer/CentralizedFileStorage/fileStore");
				foreach (XmlNode node in nodes)
				{
					// Only the last segment of basePath is kept. For example,
					// "~/filestorage/CommunityServer.Components.PostAttachments/" loses its
					// trailing slash, is cut after the last "/", and gives
					// "CommunityServer.Components.PostAttachments".
					string basePath = node.Attributes["basePath"].Value;
					if (basePath.EndsWith("/"))
					{
						basePath = basePath.TrimEnd("/".ToCharArray());
					}
					int indexOfLastDirectorySeparator = 0;
					if (basePath.Contains("/"))
					{
						indexOfLastDirectorySeparator = basePath.LastIndexOf("/");
					}
					// When both separators appear, the last backslash wins over the last forward
					// slash, because this check runs second.
					if (basePath.Contains("\\"))
					{
						indexOfLastDirectorySeparator = basePath.LastIndexOf("\\");					
					}
					if (indexOfLastDirectorySeparator < 0)
					{
						indexOfLastDirectorySeparator = 0;
					}
					string fileDirectory = basePath.Substring(indexOfLastDirectorySeparator + 1);
					string direectoryPath = Path.Combine(sourcePath, fileDirectory);
					string csFileStoragePath = Path.Combine(_csPath, fileDirectory);
					if (Directory.Exists(direectoryPath))
					{
						Logger.LogMessage(string.Format("Copying {0} to {1}", direectoryPath, csFileStoragePath));
						CopyDirectory(new DirectoryInfo(direectoryPath), new DirectoryInfo(csFileStoragePath));
					}
				}
			}
		}

		/// <summary>
		/// Adds every member of FileAdministrator, then of GalleryAdministrator, to
		/// MediaGalleryAdministrator. A role that cannot be looked up is logged and skipped, and
		/// users already in the target role are passed over.
		/// </summary>
		internal void AssignUsersToMediaGalleryAdministratorRole()
		{
			string existingRole = "FileAdministrator";
			string existingRoleOld = "GalleryAdministrator";
			string targetRole = "MediaGalleryAdministrator";
			string[] excludeRoles = new string[] {"MediaGalleryAdministrator"};

			Role role = null;
			try
			{
				role = Roles.GetRole(existingRole);
			}
			catch (Exception)
			{
				Logger.LogMessage(string.Format("Could not find role {0} for updating to {1}.", existingRole, targetRole));
			}

			if (role != null)
			{
				UserQuery query = new UserQuery();
				query.RoleID = role.RoleID;

				UserSet users = Users.GetUsers(query, false);
				if (users.HasResults)
				{
					foreach (User user in users.Users)
					{
						// skip if the user already belongs to the target role
						if (user.IsInRoles(excludeRoles))
						{
							continue;
						}

						Logger.LogMessage(string.Format("Adding user {0} to {1} role", user.UserID, targetRole));
						// Membership is written by username, while the log line above records the
						// numeric user id.
						Roles.AddUserToRole(user.Username, targetRole);
					}
				}
			}

			// Repeat for old role
			role = null;
			try
			{
				role = Roles.GetRole(existingRoleOld);
			}
			catch (Exception)
			{
				Logger.LogMessage(string.Format("Could not find role {0} for updating to {1}.", existingRoleOld, targetRole));
			}

			if (role != null)
			{
				UserQuery query = new UserQuery();
				query.RoleID = role.RoleID;

				UserSet users = Users.GetUsers(query, false);
				if (users.HasResults)
				{
					foreach (User user in users.Users)
					{
						// skip if the user already belongs to the target role
						if (user.IsInRoles(excludeRoles))
						{
							continue;
						}

						Logger.LogMessage(string.Format("Adding user {0} to {1} role", user.UserID, targetRole));
						Roles.AddUserToRole(user.Username, targetRole);
					}
				}
			}
		}

		internal void RemoveDanglingFiles()
		{
			string contents = Utils.GetEmbeddedFileContents(_scriptRemoveDanglingFiles);

			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();

				SqlTransaction transaction = null;
				try
				{
					transaction = connection.BeginTransaction();

					SqlCommand command = new SqlCommand(contents, connection, transaction);
					command.CommandType = CommandType.Text;
					command.CommandTimeout = 0;
					command.ExecuteNonQuery();

					transaction.Commit();
				}
				catch
				{
					transaction.Rollback();
					throw;
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Builds a character class of \ / : ? * " &lt; &gt; | with each escaped. For example,
		/// "a:b?.txt" becomes "a_b_.txt" under Replace with "_".
		/// </summary>
		private Regex GetRegexForInvalidChars()
		{
			StringBuilder filterExpression = new StringBuilder();
			filterExpression.Append("[");
			filterExpression.Append(Regex.Escape(@"\"));
			filterExpression.Append(Regex.Escape("/"));
			filterExpression.Append(Regex.Escape(":"));
			filterExpression.Append(Regex.Escape("?"));
			filterExpression.Append(Regex.Escape("*"));
			filterExpression.Append(Regex.Escape("\""));
			filterExpression.Append(Regex.Escape("<"));
			filterExpression.Append(Regex.Escape(">"));
			filterExpression.Append(Regex.Escape("|"));
			filterExpression.Append("]");

			return new Regex(filterExpression.ToString());
		}

		/// <summary>
		/// Merges source into destination: files with the same name are overwritten, other files
		/// already in the destination stay, and subfolders are handled depth first.
		/// </summary>
		private void CopyDirectory(DirectoryInfo source, DirectoryInfo destination)
		{
			if (!Directory.Exists(destination.FullName))
			{
				Directory.CreateDirectory(destination.FullName);
			}

			// copy all the files from the source directory
			foreach (FileInfo fileInfo in source.GetFiles())
			{
				fileInfo.CopyTo(Path.Combine(destination.ToString(), fileInfo.Name), true);
			}

			// recursively copy the files in the subdirectories, so that the folder structure is maintained
			DirectoryInfo subDirectoryDestination;
			foreach (DirectoryInfo subDirectory in source.GetDirectories())
			{
				// CreateSubdirectory returns the existing folder when it is already there, so
				// repeated copies do not fail on it.
				subDirectoryDestination = destination.CreateSubdirectory(subDirectory.Name);
				CopyDirectory(subDirectory, subDirectoryDestination);
			}
		}

		/// <summary>
		/// Reads each local attachment row for the application type and uses Content when present.
		/// Otherwise it looks on disk for the sanitized file name, then for
		/// &lt;postId&gt;.csattachment. For example, section 7, post 42 and "report?.pdf" try
		/// &lt;filePath&gt;\7\42\report_.pdf, then &lt;filePath&gt;\7\42\42.csattachment.
		/// </summary>
		private int UpgradeStorageType(ApplicationType type, string filePath)
		{
			int totalUpgradedCount = 0;

			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();

				SqlCommand cmdPostAttachments = new SqlCommand(GetPostAttachmentsSql(type), connection);
				cmdPostAttachments.CommandType = CommandType.Text;
				cmdPostAttachments.CommandTimeout = 0;

				Regex regex = GetRegexForInvalidChars();

				using (SqlDataReader reader = cmdPostAttachments.ExecuteReader(CommandBehavior.SingleResult))
				{
					while (reader.Read())
					{
						int sectionId = (int)reader["SectionID"];
						int postId = (int)reader["PostID"];
						string fileName = reader["FileName"] as string;
						byte[] content = reader["Content"] as byte[];

						fileName = regex.Replace(fileName, "_");

						// if it is a remote file, then there won't be any content
						if (content == null || content.Length <= 1)
						{
							// get the file from the file system
							// try to get the file with the actual file name
							string directoryPath = Path.Combine(Path.Combine(filePath, sectionId.ToString()), postId.ToString());
							FileInfo fileInfo = null;
							if (File.Exists(Path.Combine(directoryPath, fileName)))
							{
								fileInfo = new FileInfo(Path.Combine(directoryPath, fileName));
							}
							// if the actual file name could not be found, then it should be in the csattachment file
							else if (File.Exists(Path.Combine(directoryPath, postId.ToString() + ".csattachment")))
							{
								fileInfo = new FileInfo(Path.Combine(directoryPath, postId.ToString() + ".csattachment"));
							}

							if (fileInfo != null)
							{
								using (Stream stream = fileInfo.OpenRead())
								{
									content = new byte[stream.Length];
									stream.Read(content, 0, content.Length);
									stream.Close();
								}
							}
						}

						// Rows with neither usable Content nor a disk file are skipped and not
						// counted.
						if (content != null && content.Length > 1)
						{
							string seoPath = PostAttachments.MakePath(postId);
							CentralizedFileStorageProvider.Instance("CommunityServer.Components.PostAttachments").AddUpdateFile(seoPath, fileName, new MemoryStream(content));

							totalUpgradedCount++;
						}
					}
				}
			}

			return totalUpgradedCount;
		}

		/// <summary>
		/// Matches on table and column name only, without a schema, so a same-named table in any
		/// schema also makes this return true.
		/// </summary>
		private bool DatabaseColumnExists(string columnName, string tableName, SqlConnection connection)
		{
			StringBuilder sqlQuery = new StringBuilder();
			sqlQuery.Append("SELECT COUNT(*) ");
			sqlQuery.Append("FROM INFORMATION_SCHEMA.COLUMNS ");
			sqlQuery.Append("WHERE table_name = @tableName ");
			sqlQuery.Append("AND column_name = @columnName");

			SqlCommand cmdColumnExists = new SqlCommand(sqlQuery.ToString(), connection);
			cmdColumnExists.CommandType = CommandType.Text;
			cmdColumnExists.CommandTimeout = 0;

			cmdColumnExists.Parameters.Add(new SqlParameter("@tableName", tableName));
			cmdColumnExists.Parameters.Add(new SqlParameter("@columnName", columnName));
			int result = (int)cmdColumnExists.ExecuteScalar();

			if (result <= 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Uses the same filter as GetUserAvatars, so AvatarsCount equals the number of rows
		/// UpgradeAvatars will attempt.
		/// </summary>
		private int GetAvatarsCount()
		{
			StringBuilder sqlAvatars = new StringBuilder();
			sqlAvatars.Append("SELECT COUNT(*) ");
			sqlAvatars.Append("FROM cs_UserAvatar a, cs_Users b ");
			sqlAvatars.Append("WHERE a.UserID = b.UserID ");
			sqlAvatars.Append("AND b.Email != '' ");
			sqlAvatars.Append("AND b.Email IS NOT NULL ");
			// The site id is an int field, so concatenating it yields only digits.
			sqlAvatars.Append("AND a.SettingsID = " + _siteIdToUpgrade.ToString());

			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();

				SqlCommand cmdAvatars = new SqlCommand(sqlAvatars.ToString(), connection);
				cmdAvatars.CommandType = CommandType.Text;
				cmdAvatars.CommandTimeout = 0;

				return (int)cmdAvatars.ExecuteScalar();
			}
		}

		private int GetRoleIconsCount()
		{
			return Directory.GetFiles(_roleIconsPath).Length;
		}

		private int GetRankIconsCount()
		{
			return Ranks.GetRanks().Count;
		}

		/// <summary>
		/// Counts by reading every row of the attachment query, Content included, instead of
		/// issuing a COUNT.
		/// </summary>
		private int GetStorageTypeCount(ApplicationType type)
		{
			int totalCount = 0;

			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();

				SqlCommand cmdPostAttachments = new SqlCommand(GetPostAttachmentsSql(type), connection);
				cmdPostAttachments.CommandType = CommandType.Text;
				cmdPostAttachments.CommandTimeout = 0;

				using (SqlDataReader reader = cmdPostAttachments.ExecuteReader(CommandBehavior.SingleResult))
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							totalCount++;
						}
					}
				}
			}

			return totalCount;
		}

		/// <summary>
		/// Selects non-remote attachments whose section has the given application type, inserted as
		/// its integer value. SettingsID comes from the joined section and is read only by
		/// UpgradePhotoGalleries.
		/// </summary>
		private string GetPostAttachmentsSql(ApplicationType type)
		{
			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT s.SettingsID, pa.SectionID, pa.PostID, pa.FileName, pa.Content ");
			sql.Append("FROM cs_PostAttachments pa ");
			sql.Append("INNER JOIN cs_Sections s on pa.SectionID = s.SectionID ");
			sql.Append("WHERE IsRemote = 0 ");
			sql.Append("AND pa.SectionID IN (");
			sql.Append("SELECT SectionID ");
			sql.Append("FROM cs_Sections ");
			sql.Append(string.Format("WHERE ApplicationType = {0})", (int)type));
			return sql.ToString();
		}

		/// <summary>
		/// Materializes all rows before returning, so the reader and connection are closed before
		/// UpgradeAvatars makes its per-user API calls.
		/// </summary>
		private List<UserAvatar> GetUserAvatars()
		{
			List<UserAvatar> userAvatars = new List<UserAvatar>();

			StringBuilder sqlAvatars = new StringBuilder();
			sqlAvatars.Append("SELECT a.UserID, a.SettingsID, a.[Content] ");
			sqlAvatars.Append("FROM cs_UserAvatar a, cs_Users b ");
			sqlAvatars.Append("WHERE a.UserID = b.UserID ");
			sqlAvatars.Append("AND b.Email != '' ");
			sqlAvatars.Append("AND b.Email IS NOT NULL ");
			sqlAvatars.Append("AND a.SettingsID = " + _siteIdToUpgrade.ToString());

			using (SqlConnection connection = new SqlConnection(_connectionString))
			{
				connection.Open();

				SqlCommand cmdAvatars = new SqlCommand(sqlAvatars.ToString(), connection);
				cmdAvatars.CommandType = CommandType.Text;
				cmdAvatars.CommandTimeout = 0;

				using (SqlDataReader reader = cmdAvatars.ExecuteReader(CommandBehavior.SingleResult))
				{
					while (reader.Read())
					{
						UserAvatar ua = new UserAvatar();
						ua.UserId = (int)reader["UserID"];
						ua.SettingsId = (int)reader["SettingsID"];
						ua.Content = reader["Content"] as byte[];

						userAvatars.Add(ua);
					}
				}
			}

			return userAvatars;
		}

		/// <summary>
		/// The path is a user id string that must parse as an int. Each file's folder path is the
		/// text after the first store separator with separators converted. For example,
		/// "15/docs/old" gives folder "docs\old", and a file directly under "15" gives "", the
		/// user's root.
		/// </summary>
		private void UpgradeUserFiles(string path)
		{
			int userId = int.Parse(path);
			Logger.LogMessage("Upgrading user files for user id " + userId.ToString());
			Dictionary<string, UserFolder> migratedPaths = new Dictionary<string, UserFolder>();
			Regex regex = GetRegexForInvalidChars();
			foreach (ICentralizedFile file in CentralizedFileStorageProvider.Instance("CommunityServer.Components.UserFiles").GetFiles(path, PathSearchOption.AllPaths))
			{
				string migratedPath = string.Empty;
				if (file.Path.IndexOf(CentralizedFileStorageProvider.DirectorySeparator) > 0)
				{
					migratedPath = file.Path.Substring(file.Path.IndexOf(CentralizedFileStorageProvider.DirectorySeparator) + 1).Replace(CentralizedFileStorageProvider.DirectorySeparator, Path.DirectorySeparatorChar);
				}
				UserFolder folder = null;
				// Holds the folder already resolved for each relative path, so each user folder is
				// created at most once per user.
				migratedPaths.TryGetValue(migratedPath, out folder);
				if (folder == null)
				{ 
					// make sure that the folder exists
					EnsurePathExists(userId, migratedPath, migratedPaths);
					migratedPaths.TryGetValue(migratedPath, out folder);
				}

				if (folder != null)
				{
					using (Stream stream = file.OpenReadStream())
					{
						try
						{
							string fileName = regex.Replace(file.FileName, "_");
							UserFiles.AddUpdateUserFile(userId, fileName, stream, folder);
						}
						catch (Exception ex)
						{
							Logger.LogMessage(string.Format("Cannot migrate file {0}; {1}", file.FileName, ex.Message));
						}
					}
				}
			}

			// remove all old files
			CentralizedFileStorageProvider.Instance("CommunityServer.Components.UserFiles").Delete(path);
		}

		/// <summary>
		/// Starts from the user's root folder cached under "", then walks each non-empty segment
		/// and creates missing folders under their parent. For example, "docs\old" adds "docs"
		/// under the root and then "old" under "docs", caching the keys "docs" and "docs\old".
		/// </summary>
		private void EnsurePathExists(int userId, string path, Dictionary<string, UserFolder> migratedPaths)
		{
			string currentPath = "";
			if (!migratedPaths.ContainsKey(""))
			{
				migratedPaths[""] = UserFiles.GetUserFolder(userId);
			}
			UserFolder parent = migratedPaths[""];

			foreach (string directory in path.Split(Path.DirectorySeparatorChar))
			{
				if (!string.IsNullOrEmpty(directory))
				{
					if (!string.IsNullOrEmpty(currentPath))
					{
						// Path.Combine builds keys with the same separator that UpgradeUserFiles
						// uses for migratedPath, so cache lookups match.
						currentPath = Path.Combine(currentPath, directory);
					}
					else
					{
						currentPath = directory;
					}
					if (!migratedPaths.ContainsKey(currentPath))
					{
						parent = UserFiles.AddFolder(userId, directory, parent);
						migratedPaths[currentPath] = parent;
					}
					else
					{
						parent = migratedPaths[currentPath];
					}
				}
			}
		}

		/// <summary>
		/// A path whose length is not 2 counts as not yet upgraded. A two-character numeric path
		/// counts as upgraded only when IsSubPathUserId finds four more levels of two-character
		/// numeric subpaths beneath it. A two-character path that is not numeric returns false.
		/// </summary>
		private bool IsUnupgradedPath(string path)
		{	
			if (path.Length != 2)
			{
				return true;
			}
			int id = 0;
			if (int.TryParse(path, out id))
			{
				if (!IsSubPathUserId(path, 4))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Every subpath at a level must be two characters and numeric once separators are removed,
		/// and the check then descends through the first returned subpath until intsToFind reaches
		/// 0. A level with no subpaths fails.
		/// </summary>
		private bool IsSubPathUserId(string path, int intsToFind)
		{
			if (intsToFind == 0)
			{
				return true;
			}

			List<string> subPaths = CentralizedFileStorageProvider.Instance("CommunityServer.Components.UserFiles").GetPaths(path);
			if (subPaths.Count == 0)
			{
				return false;
			}
			foreach (string subPath in subPaths)
			{
				int id = 0;
				if (subPath.Length == 2)
				{
					if (int.TryParse(subPath.Replace(CentralizedFileStorageProvider.DirectorySeparator.ToString(), ""), out id))
					{
						if (IsSubPathUserId(subPaths[0], intsToFind - 1))
						{
							continue;
						}
					}
				}
				return false;
			}

			return true;
		}

		#endregion

		#region SQL Scripts

		/// <summary>
		/// Names of SQL files embedded in this assembly, read by Utils.GetEmbeddedFileContents and
		/// run as single command batches.
		/// </summary>
		string _scriptMergeGalleries = "CommunityServer.Upgrader.Scripts.MergeGalleries.sql";
		string _scriptUpdatePostsForReindexingAndSearch = "CommunityServer.Upgrader.Scripts.UpdatePostsForReindexingAndSearch.sql";
		string _scriptRemoveDanglingFiles = "CommunityServer.Upgrader.Scripts.RemoveDanglingFiles.sql";

		#endregion

		#region Private Classes

		/// <summary>
		/// Holds one row of the avatar query; Content is null when the database value is NULL.
		/// </summary>
		class UserAvatar
		{
			public int UserId;
			public int SettingsId;
			public byte[] Content;
		}

		#endregion
	}
}
