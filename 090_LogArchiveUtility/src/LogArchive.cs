/*
 * Archives or deletes website log files based on settings stored in a local SQL Server
 * configuration database. Main runs the work only when no other process with the same name is
 * running. ArchiveFiles reads the global settings and the site rows while the connection is open,
 * then closes it and handles each site's log folder. Each site's per-site values are kept in
 * instance fields, which RemoveFiles, CopyFile and DeleteArchivedFolders read, so those fields
 * must be set before the file operations run and cleared afterwards. Each step writes its progress
 * and errors to one log file per run.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Collections;
using System.Data.Sql;

using Minonex.Lib.WVH;

namespace LogArchiveUtility
{
	internal class LogArchive
	{
		#region "Members"
		
		/// <summary>
		/// Number of newest archive folders kept per site, where 0 turns off pruning.
		/// </summary>
		int FileCount = 0;
		
		bool ISPEnableArchive = true;
		
		/// <summary>
		/// Smallest size in bytes a file must have to be moved or deleted, so 0 selects every file.
		/// </summary>
		long LogFileSize = 0;

		String ErrorLogPath = "";
		
		/// <summary>
		/// Timestamp set once per run, so every WriteToLogFile call in that run appends to the same
		/// file.
		/// </summary>
		String ErrorLogTime = "";

		String LOGFILESDIR = "\\LogFiles";
		
		private const int DELETE_FILES = 1;
		
		private const int MOVE_FILES = 2;
		
		private const int NO_ACTION = 0;
		
		private int Action;

		/// <summary>
		/// Open only while GetISPConfigData and GetSiteInfo run.
		/// </summary>
		private SqlConnection dbConn;
		#endregion

		#region "Entry point"
		[STAThread]
		static void Main(string[] args)
		{
			// GetProcessesByName includes this process, so a count above one means another
			// instance is running.
			if (!new LogArchive().IsProcessRunning())
			{
				new LogArchive().ArchiveFiles();
			}
		}

		private static string getOSIndependantRegistryValue(string key)
		{
			string val = null;

			try
			{
				// If the key is missing, GetValue returns null and ToString throws, so the catch
				// tries the Wow6432Node path.
				val = Registry.GetValue ("HKEY_LOCAL_MACHINE\\SOFTWARE\\Minonex\\WEBppliance", key, "").ToString();
				if( val == null || val.Length == 0)
					val = Registry.GetValue ("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Minonex\\WEBppliance", key, "").ToString();
			}
			catch (Exception)
			{
				val = Registry.GetValue ("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Minonex\\WEBppliance", key, "").ToString();
			}

			return val;
		}
		#endregion
		#region "Archive Functions"
        
		#region "Archive Function Main Code"
		
		private void ArchiveFiles()
		{
			try
			{
				EDictionary objISPConfiguration = null;
				bool archiveLog = false;
				String DestFolder = "";
				String LogDir = "";
				string connectionString = "Initial Catalog=Minonex_WVH_Configuration;Data Source=(local);Trusted_Connection=Yes;Pooling=false";
				Action = NO_ACTION;
				this.dbConn = new SqlConnection(connectionString);
				dbConn.Open();
				// GetISPConfigData returns "0" when the query fails.
				objISPConfiguration = new EDictionary((String)GetISPConfigData());
				DataSet dsSiteInfo = GetSiteInfo();
				if(dbConn != null)
					dbConn.Close();

				// Until this runs, ErrorLogPath is empty, so errors from the database step are
				// written under a relative path.
				ErrorLogPath = getOSIndependantRegistryValue ("InstallPath");
				ErrorLogTime = (System.DateTime.Now).ToString("MMM-dd-yyyy_HH-mm-ss").Replace ("/", "-").Replace (":","-").Replace(" ","_");
				if(objISPConfiguration.ContainsKey("EnableArchive"))
					if((bool)objISPConfiguration["EnableArchive"] == true)
						ISPEnableArchive = true;
					else
						ISPEnableArchive = false;
				else
					ISPEnableArchive = false;
				// "DeleteFiles" selects deletion, any other value selects moving to LogFilePath,
				// and a missing key means no action.
				if(objISPConfiguration.ContainsKey("MoveDeleteFiles"))
					if(objISPConfiguration["MoveDeleteFiles"].ToString()  == "DeleteFiles")
					{
						Action = DELETE_FILES;
					}
					else
					{
						Action = MOVE_FILES;
						DestFolder =objISPConfiguration["LogFilePath"].ToString();
					}
				else
					Action = NO_ACTION;
				if((Action != NO_ACTION) && (ISPEnableArchive == true))
				{
					if(dsSiteInfo.Tables.Count > 0)
					{
						foreach (DataRow dr in dsSiteInfo.Tables[0].Rows)
						{
							EDictionary objServiceConfig = new EDictionary(dr["Config"].ToString());
							LogDir = objServiceConfig["homedir"].ToString();
							LogDir = LogDir + LOGFILESDIR;
							objServiceConfig = new EDictionary(dr["data"].ToString());
							if(objServiceConfig.ContainsKey("archiveLog"))
								archiveLog = Boolean.Parse(objServiceConfig["archiveLog"].ToString());
							if(objServiceConfig.ContainsKey("FileCount"))
							{
								if(objServiceConfig["FileCount"].ToString() != "")
									FileCount = Int32.Parse(objServiceConfig["FileCount"].ToString());
								else
									FileCount = 0;
                            }	
							if(objServiceConfig.ContainsKey("LogFileSize"))
							{
								if(objServiceConfig["LogFileSize"].ToString() == "")
									LogFileSize = 0;
								else
								{
									// Converts the setting from megabytes, for example 5 becomes
									// 5242880 bytes.
									LogFileSize = GetLogFileSizeInBytes(Int64.Parse(objServiceConfig["LogFileSize"].ToString()));
								}
							}
							else
								LogFileSize = 0;
							String SiteName = dr["Name"].ToString();
							if((archiveLog == true) && (Directory.Exists(LogDir) == true ))
							{
								if(Action == MOVE_FILES)
								{
									WriteToLogFile("Attempting move log files for the site " + SiteName , "");
									// Moving is done only when the log folder has subfolders.
									if (Directory.GetDirectories(LogDir).Length > 0)
									{
										String sDate_Time = (System.DateTime.Now).ToString("MMM-dd-yyyy_HH-mm-ss").Replace ("/", "-").Replace (":","-").Replace(" ","_");

										if(DestFolder.EndsWith("\\"))
											MoveFiles(LogDir, DestFolder + SiteName + "\\" + sDate_Time );
										else
											MoveFiles(LogDir, DestFolder + "\\" + SiteName + "\\" + sDate_Time );
										}
								}
								else
								{
									WriteToLogFile("Attempting delete log files for the site " + SiteName , "");
									RemoveFiles(LogDir);
								}
									// Runs after both moving and deleting, and trims old
									// timestamped archive folders for this site.
									DeleteArchivedFolders(DestFolder + "\\" + SiteName);
								}
							// Clears the per-site fields so a site without these keys does not
							// reuse the previous site's values.
							archiveLog = false;
							FileCount = 0;
							LogFileSize = 0;
						}
					}
				}
			}
			catch (Exception ex)
			{
				WriteToLogFile("Archive Files :",ex.Message);
			}
		}
		
		#endregion

		#region "Auxilary Functions"
		
		private bool IsProcessRunning()
		{
			try
			{
			String pName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;

			System.Diagnostics.Process[] processes=System.Diagnostics.Process.GetProcessesByName(pName);
			if(processes.Length > 1)
				return true;
			else
				return false;
			}
			catch(Exception ex)
			{
				// If the check fails, the code assumes no other instance is running, so archiving
				// still goes ahead.
				return false;
			}
	
		}
		
		private long GetLogFileSizeInBytes(long size)
		{
			try
			{ 
					
				// Zero or negative values are returned unchanged, so they select every file.
				if(size > 0)
				{
					return size * 1024 * 1024;
				}
				else
					return size;
			}
			catch(Exception ex)
			{
				return size;
			}
		}
		
		/// <summary>
		/// Goes depth-first through subfolders before the files in the current folder. Only files
		/// are deleted and folders are kept. An error on one file is logged and the loop continues.
		/// </summary>
		private void RemoveFiles(string sourcePath)
		{
			try
			{
				// accessing the start folder
				String[] Dirs;
				Dirs = Directory.GetDirectories(sourcePath);
				foreach (String Dir in Dirs)
				{ 
					RemoveFiles(Dir);
				} 
				// No we acces the files of the actual folder
				string[] files;
				files = Directory.GetFiles(sourcePath);
				foreach (String file in files)
				{   
					try
					{
						if((new FileInfo(file)).Length >= LogFileSize )
						{
							File.Delete(file);
							WriteToLogFile("Deleting File : " + file,"");
						}
					}
					catch (Exception ex)
					{
						WriteToLogFile("RemoveFiles() " + file, ex.Message);
					}	
				} 
			}
			catch (Exception ex)
			{
				WriteToLogFile("RemoveFiles()", ex.Message);
			}
		} 
		/// <summary>
		/// Copies the folder tree to the destination, adding each subfolder's last path part to the
		/// destination path. Files at the top level go straight into the destination.
		/// </summary>
		private void MoveFiles(string source, string destination)
		{
			try
			{
				String[] Dirs;
				Dirs = Directory.GetDirectories(source);
				String NewDest = "";
				foreach (String Dir in Dirs)
				{ 
					int dirToAdd = Dir.LastIndexOf("\\");
					NewDest = destination + "\\" + Dir.Substring(dirToAdd);
					MoveFiles (Dir, NewDest);
				} 
				// No we acces the files of the actual folder
				string[] files;
				files = Directory.GetFiles(source);
				foreach (String file in files)
				{
					try{
						CopyFile(file, destination);
					}
					catch (Exception ex)
					{
						WriteToLogFile("MoveFiles()" + file, ex.Message);
					}
				} 
			}
			catch (Exception ex)
			{
				WriteToLogFile("MoveFiles()", ex.Message);
			}
		}
 
		private void CopyFile(String source, String destination)
		{
			try
			{
				// Files below LogFileSize or locked by another process stay where they are.
				if((new FileInfo(source)).Length >= LogFileSize)
				{
					if (!IsFileInUse(source))
					{
						if(!Directory.Exists(destination))
							Directory.CreateDirectory(destination);
						// Copying without overwrite throws if the target exists. The catch then
						// logs the error and the source file is kept.
						File.Copy(source,destination + "\\" + Path.GetFileName(source));
						WriteToLogFile("Moving Files : " + source + " To " + destination, "");
						// The source is deleted only after the copy succeeds, so copying and then
						// deleting acts as a move.
						File.Delete(source);
					}
				}
			}
			catch (Exception ex)
			{
				WriteToLogFile("CopyFile() :" , ex.Message);
			}
		}
		
		private bool IsFileInUse(string filename)
		{
			try
			{
				if(!File.Exists(filename))
				{ 
					return (false);
				}
				// With FileShare.None, the open fails with an IOException if any other handle is
				// open on the file. Other exception types are passed on to the caller.
				using (FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare. None))
				{
					return (false);
				}
			}
			catch (System.IO.IOException)
			{
				return (true);
			}
		}
        
		private void WriteToLogFile(String source, String ErrMsg)
		{
			try
			{
				String sSourcePath = ErrorLogPath + "Logs\\LogArchiveErr";
				if(!Directory.Exists(sSourcePath))
					Directory.CreateDirectory(sSourcePath);
				String sPath = sSourcePath + "\\Err" + ErrorLogTime ;
				FileInfo oErrFile = new FileInfo(sPath);

				StreamWriter sw;
				if(oErrFile.Exists)
					sw = oErrFile.AppendText();
				else
					sw = oErrFile.CreateText();
				// Each entry is three lines: the time, the source text and the message.
				sw.WriteLine(System.DateTime.Now.ToString() + sw.NewLine + source + sw.NewLine + ErrMsg);
				sw.Close();
			}
			catch (Exception sex)
			{
			}
		}
		
		private void DeleteArchivedFolders(String dirPath)
		{
			try
			{
				if(Directory.Exists(dirPath) && FileCount > 0 )
				{
					DirectoryInfo logDirInfo = new DirectoryInfo(dirPath);
					DirectoryInfo[] Dirs;
					Dirs = logDirInfo.GetDirectories();
					if(Dirs.Length > FileCount)
					{
						// SortedList orders by CreationTime with the oldest first. Two folders
						// with the same time make Add throw, so nothing is deleted.
						SortedList archivedFolderList = new SortedList();
						foreach (DirectoryInfo dir in Dirs)
						{
							archivedFolderList.Add(dir.CreationTime,dir);
						}
						// With 7 folders and FileCount 5, this deletes indices 0 and 1, which are
						// the two oldest.
						for (int i = 0 ; i < archivedFolderList.Count - FileCount ; i++ )
						{
							DirectoryInfo ArchDir = (DirectoryInfo)archivedFolderList.GetByIndex(i);
							WriteToLogFile("Deleting old Archive folders : " + ArchDir.ToString(), "");
							ArchDir.Delete(true);
						}
					}									
				}
			}
			catch(Exception ex)
			{
				WriteToLogFile("DeleteArchivedFolder () ", ex.Message);
			}
		}
		#endregion
		#endregion

		#region "DataBase Operations"
		/// <summary>
		/// Get the operations that are to be performed. 
		/// It is nothing but the reading of ISPConfiguration data from database
		/// </summary>
		public Object GetISPConfigData()
		{
			EDictionary objISPConfiguration = new EDictionary();
			try
			{  
				string selString = "select Data from ouconfig where Name = 'Settings' and Category = 'None' and OUID = 1";
				SqlCommand selCommand = new SqlCommand(selString,dbConn);
				// ExecuteScalar returns the first column of the first row.
				return selCommand.ExecuteScalar();
			}
			catch (Exception ex)
			{
				WriteToLogFile("GetISPConfigData()",ex.Message);
				return "0";
			}
		}
		/// <summary>
		/// Get the folder locations of sites
		/// </summary>
		public DataSet GetSiteInfo()
		{
			try
			{
				// Gives one row for each matching OU, OUConfig and VirtualService combination.
				// ArchiveFiles reads the Name, Data and config columns.
				string selString = "SELECT dbo.OU.OUID, dbo.OU.Type, dbo.OU.Name, dbo.OU.DisplayName, dbo.OUConfig.Data, dbo.VirtualService.config ";
				selString += " FROM dbo.OU INNER JOIN dbo.OUConfig ON dbo.OU.OUID = dbo.OUConfig.OUID INNER JOIN ";
				selString += " dbo.VirtualService ON dbo.OU.OUID = dbo.VirtualService.OUID ";
				SqlDataAdapter selCommand = new SqlDataAdapter(selString,dbConn);
				DataSet ds = new DataSet();
				selCommand.Fill(ds);
				return ds;
			}
			catch (Exception ex)
			{
				WriteToLogFile("GetSiteInfo()",ex.Message);
				// An empty DataSet has no tables, so ArchiveFiles skips the site loop.
				return new DataSet();
			}
		}
		#endregion
	}
}
