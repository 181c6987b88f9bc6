/*
 * Finds every site with an mssql service component, measures its database space (its own database
 * plus each power-tool database), and raises the component's configured database size so it stays
 * under the site's disk quota. Main reads one joined row per site and decodes both SOAP-serialized
 * config strings into Hashtables with GetHashtable. It gets the size from GetDatabaseSize, which
 * calls GetDBSize and GetPowertoolsDBSize, then writes the re-encoded config back through
 * GetConfig. Sites that cannot fit are appended to DatabaseQuota.log on the system drive, and
 * caught exceptions go to DatabaseQuota_Error.log.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Text;
using System.Runtime.Serialization.Formatters.Soap;

namespace DatabaseQuotaFix
{
    class Program
    {
        static void Main(string[] args)
        {
            SqlConnection conn = new SqlConnection("Initial Catalog=Minonex_WVH_Configuration;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
            DataSet ds = new DataSet();
            SqlCommand c;
            SqlDataAdapter da = new SqlDataAdapter();
            string query = "";
            string OUID = "";
            string sitename = "";
            string mssql_vscid = "";
            string mssql_config = "";
            string wh_config = "";
            int databaseSize = 0;
            int spaceAvailable = 0;
            Hashtable config = null;
            int DiskQuota = 0;
            Hashtable WHconfig = null;

            try
            {
                // Opening with append false replaces the previous run's report with this header;
                // Log then appends site lines below it.
                StreamWriter sr = new StreamWriter(System.Environment.GetEnvironmentVariable("SystemDrive")+"\\DatabaseQuota.log", false);
                sr.WriteLine("Some sites database size already exceeds disk quota." +
                    "Please check following sites to fix them manually." + Environment.NewLine +
                    "----------------------------------------------------------------------------------------------" +
                    Environment.NewLine);
                sr.Close();
                
                // The join yields one row per OU, pairing the mssql component's config with the
                // OU's virtual service config and name. The nested subqueries must each return a
                // single value; otherwise SQL Server raises an error, which the outer catch logs
                // as MAINAPP.
                query = "select a.ouid \"OUID\", a.virtualservicecomponentid \"MSSQLVSCID\", a.config \"MSSQLCONFIG\", c.virtualserviceid \"WHVSID\", c.config \"WHCONFIG\", b.name \"SITENAME\" from virtualservicecomponentview a, ou b, virtualservice c where a.ouid=b.ouid and a.ouid=c.ouid and servicecomponentinstanceid = (select ServiceComponentInstanceID from servicecomponent " +
                    "\t\t\t\t\t\t\twhere ServiceComponentID = (select ServiceComponentID " +
                            "\t\t\t\t\t\t\t\t\tfrom servicecomponenttype where name='mssql'))";
                // The adapter runs on a connection opened and closed explicitly around Fill, so
                // the rows are fully buffered before the loop issues updates.
                da.SelectCommand = new SqlCommand(query, conn);
                conn.Open();
                da.Fill(ds);
                conn.Close();
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow r in ds.Tables[0].Rows)
                    {
                        try
                        {
                            OUID = r["OUID"].ToString();
                            sitename = (string)r["SITENAME"].ToString();
                            mssql_vscid = (string)r["MSSQLVSCID"].ToString();
                            mssql_config = (string)r["MSSQLCONFIG"].ToString();
                            
                            wh_config = (string)r["WHCONFIG"].ToString();
                            
                            config = GetHashtable(mssql_config);
                            WHconfig = GetHashtable(wh_config);

                            // The site's database name is its site name with dots turned into
                            // underscores, and the fractional total is rounded up, so 12.3 becomes
                            // 13.
                            databaseSize = (int)Math.Ceiling(GetDatabaseSize(OUID, sitename.Replace(".", "_")));
                            // spaceAvailable keeps the measured size for CurrentDatabaseSize,
                            // while databaseSize is reworked below into the new TotalDatabaseSize.
                            spaceAvailable = databaseSize;
                            
                            // Unboxing needs the stored value to be an int; a missing key or a
                            // null WHconfig throws, and the per-row catch logs it.
                            DiskQuota = (int)(WHconfig["DiskQuota"]);

                            #region Fix Database Size
                            // A quota of -1 bypasses every quota comparison. A site already at or
                            // over a real quota is logged with its unadjusted size and its config
                            // is left unchanged.
                            if ((databaseSize >= DiskQuota) && (DiskQuota!=-1))
                            {
                                Log(sitename, DiskQuota.ToString(), databaseSize.ToString());
                            }
                            else
                            {
                                if (DiskQuota == -1)
                                {
                                    // With no quota the target is at least 20, otherwise size plus
                                    // 5: size 8 gives 20, size 30 gives 35.
                                    if (databaseSize + 5 > 20)
                                    {
                                        databaseSize += 5;
                                    }
                                    else
                                    {
                                        databaseSize = 20;
                                    }
                                }
                                else if (databaseSize + 5 > 20)
                                {
                                    // Example with quota 50: size 40 becomes 45, while size 46
                                    // gives 51, which reaches the quota, so the site is logged and
                                    // skipped.
                                    if (databaseSize + 5 >= DiskQuota)
                                    {
                                        Log(sitename, DiskQuota.ToString(), databaseSize.ToString());
                                        continue;
                                    }
                                    else
                                    {
                                        databaseSize += 5;
                                    }
                                }
                                else if ((databaseSize + 5) < DiskQuota)
                                {
                                    // Here size plus 5 is at most 20 and below the quota. With
                                    // quota 100, size 10 becomes 20; with quota 18, size 10
                                    // becomes 15.
                                    if (20 < DiskQuota)
                                    {
                                        databaseSize = 20;
                                    }
                                    else
                                    {
                                        databaseSize += 5;
                                    }
                                }
                                else
                                {
                                    // Reached when size plus 5 is at most 20 but reaches the
                                    // quota, e.g. size 12 with quota 15.
                                    Log(sitename, DiskQuota.ToString(), databaseSize.ToString());
                                    continue;
                                }
                                
                                // Replacing conn also means the outer catch checks the state of
                                // this latest connection.
                                conn = new SqlConnection("Initial Catalog=Minonex_WVH_Configuration;Data Source=(local);Trusted_Connection=Yes;Pooling=false");

                                // If GetHashtable returned null for this row, these assignments
                                // throw and the row is logged as an error without an update.
                                config["CurrentDatabaseSize"] = spaceAvailable;
                                config["TotalDatabaseSize"] = databaseSize;
                                
                                mssql_config = GetConfig(config);
                                c = new SqlCommand("update virtualservicecomponent set config=@config where virtualservicecomponentid=@vscid", conn);
                                c.Parameters.AddWithValue("@config", mssql_config);
                                c.Parameters.AddWithValue("@vscid", mssql_vscid);
                                conn.Open();
                                c.ExecuteNonQuery();
                                conn.Close();
                            }
                            #endregion
                        }
                        catch (Exception e)
                        {
                            // The error is logged under sitename, which still holds the previous
                            // row's name if reading this row's OUID field failed.
                            LogError(sitename, e.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogError("MAINAPP", e.Message);
                if (conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
        }

        /// <summary>
        /// Logs a site whose database size cannot be fitted within its disk quota.
        /// </summary>
        static void Log(string SITENAME, 
            string WHDISKQUOTA,
            string MSSQLDBSIZE)
        {
            // Each call opens in append mode and closes at once, so entries accumulate below the
            // header Main wrote at startup.
            StreamWriter sr = new StreamWriter(System.Environment.GetEnvironmentVariable("SystemDrive") + "\\DatabaseQuota.log", true);
            sr.WriteLine(Environment.NewLine + "SITENAME=" + SITENAME +
                "\t\tDiskQuota=" + WHDISKQUOTA +
                "\t\tCurrent Database Size=" + MSSQLDBSIZE);
            
            sr.Close();
        }

        /// <summary>
        /// Write all the error messages in the log file.
        /// </summary>
        static void LogError(string SITENAME, string error)
        {
            // This file is never truncated, so errors from earlier runs remain ahead of the new
            // ones.
            StreamWriter sr = new StreamWriter(System.Environment.GetEnvironmentVariable("SystemDrive") + "\\DatabaseQuota_Error.log", true);
            sr.WriteLine(Environment.NewLine + "SITENAME=" + SITENAME + "\t\tError="+error);

            sr.Close();
        }

        /// <summary>
        /// Get the size of database being used by powertools
        /// </summary>
        static double GetPowertoolsDBSize(string OUID)
        {
            SqlConnection c = new SqlConnection("Initial Catalog=Minonex_WVH_Configuration;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
            DataSet ds = new DataSet();
            SqlDataAdapter da = new SqlDataAdapter();
            double size = 0;
            string powertool_config = "";
            Hashtable config = null;

            try
            {
                c.Open();
                da.SelectCommand = new SqlCommand("select instancedata from powertoolinstance where ouid=@ouid", c);
                da.SelectCommand.Parameters.AddWithValue("@ouid", OUID);
                da.Fill(ds);
                c.Close();
                if (ds.Tables.Count > 0)
                {
                    // Sizes of every power-tool instance for the OU are summed; an OU with no
                    // instances gives 0.
                    foreach (DataRow r in ds.Tables[0].Rows)
                    {
                        powertool_config = (string)r["instancedata"].ToString();
                        config = GetHashtable(powertool_config);
                        // GetDBSize returns 0 for a database it cannot measure, but a null config
                        // here throws, and the catch discards the whole partial sum, returning 0.
                        size += GetDBSize((string)config["dbname"].ToString());
                    }
                }

                return size;
            }
            catch (Exception e)
            {
                LogError("GETPOWERTOOLDBSIZE", e.Message);
                if (c.State == System.Data.ConnectionState.Open)
                    c.Close();
                return 0;
            }
        }

        /// <summary>
        /// Get the size of the given database
        /// </summary>
        static double GetDBSize(string DBNAME)
        {
            // The builder sets the catalog to the given name, so each measurement connects
            // directly to that database.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder("Data Source=(local);Trusted_Connection=Yes;Pooling=false");
            builder.InitialCatalog = DBNAME;
            SqlConnection c = new SqlConnection(builder.ConnectionString);
            DataSet ds = new DataSet();
            SqlDataAdapter da = new SqlDataAdapter();
            string query = "";
            double database_size=0;

            try
            {
                c.Open();
                da.SelectCommand = new SqlCommand("sp_spaceused", c);
                da.SelectCommand.CommandType = CommandType.StoredProcedure;
                da.Fill(ds);
                c.Close();
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow r in ds.Tables[0].Rows)
                    {
                        // Only the first row of sp_spaceused's first result set is read; its
                        // database_size column is a text value with a unit suffix.
                        query = (string)r["database_size"].ToString();
                        break;
                    }
                }
                // Removing the last three characters drops a suffix such as " MB", so "123.45 MB"
                // parses as 123.45. With no rows the string is empty, Substring throws, and 0 is
                // returned.
                query = query.Substring(0, (query.Length - 3));
                database_size = double.Parse(query);

                return database_size;
            }
            catch (Exception e)
            {
                LogError("GETDBSIZE", e.Message);
                if (c.State == System.Data.ConnectionState.Open)
                    c.Close();
                return 0;
            }
        }

        /// <summary>
        /// get the database size used by given site including its powertools
        /// </summary>
        static double GetDatabaseSize(string OUID, string DBNAME)
        {
            double size = 0;

            try
            {
                // Both callees catch their own errors and return 0, so a failed part simply
                // contributes nothing to the total.
                size += GetDBSize(DBNAME);
                size += GetPowertoolsDBSize(OUID);

                return size;
            }
            catch (Exception e)
            {
                LogError("GETDATABASESIZE", e.Message);
                return 0;
            }
        }

        /// <summary>
        /// Get the hashtable from config string
        /// </summary>
        private static Hashtable GetHashtable(string config)
        {
            Hashtable ht;

            try
            {
                ht = null;
                SoapFormatter soap = new SoapFormatter();
                byte[] configBytes;
                object deserialized;

                configBytes = Encoding.UTF8.GetBytes(config);
                MemoryStream stream = new MemoryStream(configBytes);
                deserialized = soap.Deserialize(stream);
                // A bare object, which GetConfig writes for a null table, is turned into null; the
                // cast below then yields null and the foreach throws, so the catch returns null.
                if (deserialized != null && deserialized.GetType() == typeof(object))
                {
                    deserialized = null;
                }

                if (deserialized is Hashtable)
                {
                    ht = (Hashtable)deserialized;
                }
                else
                {
                    // Any payload that is neither a Hashtable nor a DictionaryEntry array fails
                    // this cast, and the catch makes the method return null.
                    DictionaryEntry[] entries = (DictionaryEntry[])deserialized;
                    ht = new Hashtable();
                    foreach (DictionaryEntry entry in entries)
                    {
                        ht[entry.Key] = entry.Value;
                    }
                }
            }
            catch (Exception e)
            {
                LogError("GETHT", e.Message);
                return null;
            }

            return ht;
        }

        /// <summary>
        /// Encode Hashtable settings
        /// </summary>
        private static string GetConfig(Hashtable config)
        {
            SoapFormatter sf = new SoapFormatter();
            MemoryStream ms = new MemoryStream();
            string configString;

            try
            {
                if (config == null)
                {
                    // A null table is written as a plain object, the form GetHashtable turns back
                    // into null.
                    sf.Serialize(ms, new object());
                }
                else
                {
                    sf.Serialize(ms, config);
                }

                // GetBuffer returns the whole internal buffer, which can be longer than the bytes
                // written; the unused tail holds zero bytes that decode as NUL characters and are
                // trimmed next.
                configString = System.Text.Encoding.UTF8.GetString(ms.GetBuffer(), 0, ms.Capacity);
                return configString.TrimEnd(new char[] { (char)0x00 });
            }
            catch (Exception e)
            {
                LogError("GETCONFIG", e.Message);
                // On failure the empty string is returned, and Main stores it as the component's
                // config.
                return "";
            }
        }
    }
}
