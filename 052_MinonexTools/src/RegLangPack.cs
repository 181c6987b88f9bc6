/*
 * Turns .po translation files, kept in one subdirectory per culture, into .resources files and can
 * also load the same strings into a SQL Server LanguageStrings table. RegLangPack reads the
 * command-line switches into static fields and passes them to ResourceBuilder. The builder's
 * constructor builds a table of known culture names and opens the database connection when a
 * server is given. BuildResources clears the table inside one transaction and sends each culture
 * directory through CreateResources, ProcessPOFiles and ProcessPOFile, which share the writer and
 * the insert command. It then commits the transaction.
 */
using System;
using System.IO;
using System.Resources;
using System.Collections;
using System.Globalization;
using System.Data.SqlClient;

namespace Minonex.Tools
{
	class RegLangPack
	{
		/// <summary>
		/// These settings are filled in by ParseArgs and stay null or false when their switch is
		/// absent. ResourceBuilder then applies its own defaults.
		/// </summary>
		static string outputFolderName = null;
		static string resourcesFolderName = null;
		static string[] cultureNames;
		static string sqlServerName = null;
		static bool verbose = false;

		[STAThread]
		static void Main(string[] args)
		{
			// ParseArgs returns false after -l has listed the cultures, or when a switch is
			// missing its value. In both cases nothing is built. When -s is not given, the server
			// name stays null and only resource files are written.
			if(!ParseArgs(args))
			{
				return;
			}

			ResourceBuilder rb = new ResourceBuilder(resourcesFolderName, outputFolderName, cultureNames, sqlServerName);
			rb.Verbose = verbose;
            rb.BuildResources();
        }

		static void Usage()
		{
			System.Console.WriteLine(String.Format("Usage: reglangpack  -s SQL_Server [-d <basedirname>] [-o <outputfoldername>] [-c <culturename>[,culturename]]"));
			System.Console.WriteLine(String.Format("Usage: reglangpack -l to list all the supported locales"));
		}

		static bool ParseArgs(string[] args)
		{
			// Switches are matched without regard to case, and unknown arguments are ignored. If a
			// switch is repeated, the later value overwrites the earlier one.
			for(int i = 0; i < args.Length; i++)
			{
				string arg = args[i];
				switch(arg.ToLower())
				{
					case "-l" :	//list the supported locales 
									// Passing all nulls only fills the culture table. No
									// connection is opened and no folder is used.
									ResourceBuilder rb = new ResourceBuilder(null, null, null, null);
									Hashtable cultures = rb.Cultures;
									foreach(string name in cultures.Keys)
									{
										System.Console.WriteLine(cultures[name] + " " + name);
									}
									return false;
									
					// If a switch that takes a value is the last argument, usage is printed and
					// parsing fails. Otherwise ++i consumes the next argument so the loop skips
					// it.
					case "-o" :	if(i == args.Length-1)
									{
										Usage();
										return false;
									}
									else
									{
										outputFolderName = args[++i];
									}
									break;

					case "-c" :	if(i == args.Length-1)
									{
										Usage();
										return false;
									}
									else
									{
										string culture = args[++i];
										// For example, "-c en,fr-CA" gives {"en","fr-CA"}, and "-c
										// fr" gives {"fr"}.
										if(culture.IndexOf(",") != -1)
										{
											cultureNames = culture.Split(',');
										}
										else
										{
											cultureNames = new string[] { culture };
										}
									}
									break;

					case "-d" :	if(i == args.Length-1)
									{
										Usage();
										return false;
									}
									else
									{
										resourcesFolderName = args[++i];
									}
									break;

					case "-s" :	if(i == args.Length-1)
									{
										Usage();
										return false;
									}
									else
									{
										sqlServerName = args[++i];
									}
									break;
							
					case "-v" :
					case "-verbose":
									verbose = true;
									break;
				}
			}
			
			return true;
		}
	}

	class ResourceBuilder
	{

		public bool Verbose = false;

		public Hashtable Cultures
		{
			get{ return cultures; }
		}

		string resourcesFilePath;
		string outputFolderPath;
		string[] cultureNames;
		/// <summary>
		/// Maps each culture Name to its DisplayName. It is used to accept only directories named
		/// like a culture, and to print the -l listing.
		/// </summary>
		Hashtable cultures;
        SqlConnection sqlConn = null;
		SqlTransaction sqlTrans = null;
		
		public ResourceBuilder(string resourcespath, string outputpath, string[] cnames, string sqlsvr)
		{
			// The resources folder defaults to the current directory, and the output folder
			// defaults to the resources folder. So "-d res" alone writes its output into res.
			resourcesFilePath = resourcespath == null ? "." : resourcespath;
			outputFolderPath = outputpath == null ? resourcesFilePath : outputpath;
			cultureNames = cnames;
			cultures = new Hashtable();
			CultureInfo[] cultureInfoCollection = CultureInfo.GetCultures(CultureTypes.AllCultures);
			foreach(CultureInfo cultureInfo in cultureInfoCollection)
			{
				cultures.Add(cultureInfo.Name, cultureInfo.DisplayName);   
			}

			if(sqlsvr != null)
			{
                // Uses Windows integrated authentication. The connection stays open until
                // BuildResources commits or rolls back.
                sqlConn = new SqlConnection("Data Source=" + sqlsvr + ";Initial Catalog=Minonex_WVH_Configuration;Trusted_Connection=Yes");
                sqlConn.Open();
			}
		}

		public void BuildResources()
		{
			// The constructor already turns null into ".", so only an empty -d value can reach
			// this throw.
			if(resourcesFilePath == null || resourcesFilePath == "")
			{
				throw new SystemException("Resources File Path cannot be Empty");
			}

			DirectoryInfo dirInfo = new DirectoryInfo(resourcesFilePath);
			DirectoryInfo[] cultureDirs;
            SqlCommand insertCmd = null;

            // All existing rows are deleted inside the transaction before any insert. On commit,
            // the table holds only this run's strings. The same command object is later reused for
            // every insert.
            if (sqlConn != null)
			{
				sqlTrans = sqlConn.BeginTransaction();
				insertCmd = new SqlCommand("delete from LanguageStrings", sqlConn);
				insertCmd.Transaction = sqlTrans;
				insertCmd.ExecuteNonQuery();
				if(Verbose)
				{
					Console.WriteLine("Cleaned up existing language strings from database");
				}
			}
            
			try
			{
				// If the folder is missing, no culture is processed, but finally still commits the
				// deletion.
				if(dirInfo.Exists)
				{
					if(cultureNames == null)
					{//if culture not specified, determine it based on the directory name
						// Subdirectories whose names are not culture names, such as "bin", are
						// skipped.
						cultureDirs = dirInfo.GetDirectories();

						foreach(DirectoryInfo item in cultureDirs)
						{
							//verify that the director spels a valid culture (e.g. en, fr, en-US, fr-CA etc.)
                            if (cultures.ContainsKey(item.Name))
							{
								// A failure in one culture is printed and the loop moves on, so it
								// does not roll back the others.
								try
								{
									CreateResources(item, outputFolderPath, insertCmd);
								}
								catch(Exception e)
								{
									System.Console.WriteLine("ResourceBuilder failed with error: " + e.Message);
								}
							}
						}
					}
					else
					{//using the -c switch
						foreach(string cname in cultureNames)
						{
							// The culture name is used as a search pattern, so a name with no
							// matching directory produces nothing.
							cultureDirs = dirInfo.GetDirectories(cname);

							foreach(DirectoryInfo item in cultureDirs)
							{
								if(cultures.ContainsKey(item.Name))
								{
									try
									{
										CreateResources(item, outputFolderPath, insertCmd);
									}
									catch(Exception e)
									{
										System.Console.WriteLine("ResourceBuilder failed with error: " + e.Message);
									}
								}
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				// Setting sqlTrans to null keeps finally from committing a transaction that has
				// already been rolled back. The failure message is printed only when a database is
				// in use.
				if(sqlTrans != null)
				{
					sqlTrans.Rollback();
					sqlTrans.Dispose();
					sqlConn.Close();
					sqlTrans = null;
					Console.WriteLine("Resource generation failed: " + e.Message);
				}
			}
			finally
			{
				if(sqlTrans != null)
				{
					sqlTrans.Commit();
					sqlTrans.Dispose();
					sqlConn.Close();
				}
			}
		}

		void CreateResources(DirectoryInfo dirInfo, string filePath, SqlCommand insertCmd)
		{
			// For example, directory "fr" produces unify.fr.resources. FileMode.Create overwrites
			// an existing file.
			string outputFileName = "unify." + dirInfo.Name+ ".resources";
			
			FileStream outputFileStr = new FileStream(filePath + "\\" + outputFileName, FileMode.Create, FileAccess.Write);
			IResourceWriter writer = new ResourceWriter(outputFileStr);

			bool sourceFilesFound = false;
			
			// Files are added in order: user.*.po, then wwp.*.po, then the other .po files. A
			// duplicate key is skipped, so the first file holding a key wins and custom strings
			// take priority over general ones.
			FileInfo[] customPOFileInfoCollection = dirInfo.GetFiles("user.*.po");
			FileInfo[] customWebPOFileInfoCollection = dirInfo.GetFiles("wwp.*.po");
			FileInfo[] POFileInfoCollection = dirInfo.GetFiles("*.po");

			ArrayList allFiles = new ArrayList();
			if(customPOFileInfoCollection != null && customPOFileInfoCollection.Length > 0)
			{
				foreach (FileInfo fi in customPOFileInfoCollection)
				{
					allFiles.Add(fi);	
				}	
			}
			if(customWebPOFileInfoCollection != null && customWebPOFileInfoCollection.Length >0)
			{
				foreach(FileInfo fi in customWebPOFileInfoCollection)
				{
					allFiles.Add(fi);
				}
			}
			foreach (FileInfo fi in POFileInfoCollection)
			{
				//we dont want the custom po files (user.fr.po etc.) to be part of the normal resource file
				if (!fi.Name.StartsWith("user.") && !fi.Name.StartsWith("wwp."))
				{
					allFiles.Add(fi);	
				}	
			}

			// Returns true if at least one file was read without an exception.
			sourceFilesFound = ProcessPOFiles((FileInfo[]) allFiles.ToArray(typeof(FileInfo)), writer, dirInfo.Name, insertCmd);
				
			writer.Close();
			outputFileStr.Close();

			if(!sourceFilesFound)
			{
				// Removes the resource file just created, since it holds no entries.
				FileInfo emptyFile = new FileInfo(filePath + "\\" + outputFileName);
				emptyFile.Delete();
				System.Console.WriteLine(String.Format("No resources processed in: {0}", dirInfo.Name));
			}
			else
			{
				System.Console.WriteLine(String.Format("Created resources file: {0}", outputFileName));
			}
		}

		bool ProcessPOFiles(FileInfo[] files, IResourceWriter writer, string dirName, SqlCommand insertCmd)
		{
			bool bProcessedFiles = false;
			
			if(files != null && files.Length > 0)
			{
				foreach(FileInfo fi in files)
				{
					try
					{
						// The stream opened here is closed by ProcessPOFile's reader.
						ProcessPOFile(fi.OpenRead(), writer, dirName, insertCmd);
					
						if(!bProcessedFiles)
						{
							bProcessedFiles = true;
						}
					}
					catch(Exception e)
					{
						System.Console.WriteLine(String.Format("Error Processing file: {0} Error: {1}", fi.FullName, e.Message));
					}
				}
			}

			return bProcessedFiles;
		}

		void ProcessPOFile(FileStream inputFileStr, IResourceWriter writer, string culturename, SqlCommand insertCmd)
		{
			// Only the text between the first two double quotes of a line is kept. So `msgid
			// "Save"` yields "Save", and a line without a quote throws and ends the file in
			// ProcessPOFiles. A new msgid line discards any pending msgstr.
			StreamReader reader = new StreamReader(inputFileStr, System.Text.Encoding.UTF8);

			string line = null;
			string msgid = null;
			string msgstr = null;


			do
			{
				line = reader.ReadLine();

                if (line == null) //EOF mark as determined by the specs
				{
					reader.Close();
					break;
				}
				
				if(line.StartsWith("msgid"))
				{
					msgid = line.Split('"')[1];
					msgstr = null;
				}
				else if(line.StartsWith("msgstr"))
				{
					msgstr = line.Split('"')[1];;
				}

				// A pair is written once msgstr has been read for a nonempty msgid. An empty
				// msgid, such as the .po header entry, is never written. An empty msgstr is
				// written.
				if(msgid != null && msgid != "" && msgstr != null)
				{	
					try
					{
						writer.AddResource(msgid, msgstr);	

						if(insertCmd != null)
						{
							WriteToDatabase(msgid, msgstr, culturename, insertCmd); 
						}
					}
					catch(ArgumentException)
					{
						if(Verbose)
						{
							Console.WriteLine("Skipping Duplicate Key " + msgid);
						}
					}

					msgid = null;
					msgstr = null;
				}
			}while(line!=null);

			reader.Close();
		}
		
		void WriteToDatabase(string msgid, string msgstr, string culturename, SqlCommand insertCmd)
		{
			// Parameters are cleared on every call so that only these three are bound. The command
			// runs in the transaction attached in BuildResources.
			insertCmd.CommandText = "insert into LanguageStrings (MsgId, Locale, MsgStr) values (@MsgId, @Locale, @MsgStr)";
			insertCmd.Parameters.Clear();
			insertCmd.Parameters.Add(new SqlParameter("@MsgId", msgid));
			insertCmd.Parameters.Add(new SqlParameter("@Locale", culturename));
			insertCmd.Parameters.Add(new SqlParameter("@MsgStr", msgstr));
			insertCmd.ExecuteNonQuery();
		}
		
        /// <summary>
        /// Copies the entries of a compiled resource file into the writer, skipping empty keys and
        /// keys the writer rejects.
        /// </summary>
        void ProcessResourceFile(FileStream inputFileStr, IResourceWriter writer)
		{
			IResourceReader reader = new ResourceReader(inputFileStr);

			IDictionaryEnumerator iter = reader.GetEnumerator();
			while(iter.MoveNext())
			{
				try
				{
					if(iter.Key == null || (string)iter.Key == "")
					{
						Console.WriteLine("Key cannot be null or Empty. Skipping entry");
						continue;
					}
                    
					writer.AddResource((string)iter.Key, iter.Value);
				}
				catch(ArgumentNullException argNullExc)
				{
					Console.WriteLine(String.Format("Skipping Key: {0} as EMPTY values are not allowed. Exception: {1}", 
						iter.Key, argNullExc.Message));
					continue;
				}
				catch(ArgumentException argExc)
				{
					Console.WriteLine(String.Format("Skipping Key: {0} as it is a duplicate key. Exception: {1}",
						iter.Key, argExc.Message));
					continue;
				}
			}

			reader.Close();
		}
	}
}
