/*
 * Maps data-access calls for addon settings, user invitations, ink data, friendships, forum view
 * options, group ordering, messages and user lookups onto SQL Server stored procedures. Every
 * method opens its own connection from GetSqlConnection inside a using block. It builds a
 * stored-procedure command, binds typed parameters from the caller's object or arguments, runs it,
 * and hands results back through populate helpers, output parameters or a scalar. Most procedure
 * names are prefixed with databaseOwner, and many calls add the shared SettingsIDParameter() so
 * the procedure can scope its work. No state is kept between calls, so the methods can be called
 * in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using CommunityServer.Components;

namespace CommunityServer.Data 
{
    /// <summary>
    /// SQL Server implementation of the abstract DataProvider class.
    /// 
    /// This class is the SQL Server implementation of the abstract Data Access Layer (DAL).  Each method will 
    /// encapsulate SQL functionality as opposed to embedding SQL in the UI code.  
    /// </summary>
    public partial class SqlCommonDataProvider : CommunityServer.Components.CommonDataProvider 
    {
        #region ConfigurableAddon Implementation

        /// <summary>
        /// Updates the configuration data for an addon (either new data, or existing data)
        /// </summary>
        /// <param name="addonConfigurationData"></param>
        public override void UpdateAddonConfigurationData(CommunityServer.Components.ConfigurableAddon addonConfigurationData)
        {
            // The using block disposes the connection even if opening or executing throws, so the
            // explicit Close below only matters on the success path.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_ConfigurableAddonData_CreateUpdate", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                myCommand.Parameters.Add("@AddonID", SqlDbType.UniqueIdentifier).Value = addonConfigurationData.AddonId; 
                // The addon is identified by both its GUID and its name; the name is bound as
                // VarChar, so it is sent as a non-Unicode string of up to 255 characters.
                myCommand.Parameters.Add("@AddonName", SqlDbType.VarChar, 255).Value = addonConfigurationData.AddonName;
                myCommand.Parameters.Add(SettingsIDParameter());

                // The addon's settings are flattened by GetSerializerData into one string of
                // property names and one of property values. The two strings are stored side by
                // side and must stay paired for GetAddonConfigurationData to rebuild them.
                CommunityServer.Components.SerializerData serializerData = addonConfigurationData.GetSerializerData();

                // Both halves are bound as NText, so their length is not capped the way the name
                // column is.
                myCommand.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
                myCommand.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }
        
        /// <summary>
        /// Gets the configuration data for an addon (from an existing database)
        /// </summary>
        /// <param name="configurableAddonData"></param>
        public override void GetAddonConfigurationData(CommunityServer.Components.ConfigurableAddon configurableAddonData)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                // Reads back the rows written by UpdateAddonConfigurationData, keyed by the same
                // addon GUID and settings ID.
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_ConfigurableAddonData_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                myCommand.Parameters.Add("@AddonID", SqlDbType.UniqueIdentifier).Value = configurableAddonData.AddonId;
                myCommand.Parameters.Add(SettingsIDParameter());

                myConnection.Open();

                using(SqlDataReader record = myCommand.ExecuteReader())
                {
                    // Only the first row is used. If the procedure returns nothing,
                    // SetSerializerData is never called, so the passed-in addon keeps whatever
                    // values it already had rather than being reset.
                    if (record.Read()) 
                    {
                        // PopulateSerializerDataIDataRecord rebuilds the paired name/value strings
                        // from the record, and the AddonDataConfiguration type tells it which kind
                        // of serialized data it is reading.
                        CommunityServer.Components.SerializerData serializerData = PopulateSerializerDataIDataRecord(record, CommunityServer.Components.SerializationType.AddonDataConfiguration);
                        configurableAddonData.SetSerializerData(serializerData);
                    }
                    record.Close();
                }

                myConnection.Close();
            }
        }

        #endregion

        #region User Invitations

        /// <summary>
        /// Returns every invitation the procedure selects for the given date, each mapped by
        /// PopulateUserInvitationFromIReader. The result is an empty list, never null, when no rows
        /// match.
        /// </summary>
        public override System.Collections.ArrayList GetUserInvitationsBeforeDate(System.DateTime dateInvited)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_UserInvitations_GetBeforeDate", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                myCommand.Parameters.Add("@DateInvited", SqlDbType.DateTime).Value = dateInvited;

                myConnection.Open();

                System.Collections.ArrayList userInvitations = new System.Collections.ArrayList();

                // CloseConnection makes disposing the reader close the connection too, so the
                // connection is released as soon as the rows are read.
                using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        CommunityServer.Components.UserInvitation userInvitation = new CommunityServer.Components.UserInvitation();
                        // Each row becomes one UserInvitation object, added in the order the
                        // procedure returns the rows.
                        userInvitation = PopulateUserInvitationFromIReader(reader);
                        userInvitations.Add(userInvitation);
                    }
                    reader.Close();
                }

                myConnection.Close();

                return userInvitations;
            }
        }

        /// <summary>
        /// Same shape as GetUserInvitationsBeforeDate, but filtered by the inviting user's ID. A
        /// user with no invitations gets an empty list.
        /// </summary>
        public override System.Collections.ArrayList GetUserInvitationsForUser(int userID)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_UserInvitations_GetByUser", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                myCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                myConnection.Open();

                System.Collections.ArrayList userInvitations = new System.Collections.ArrayList();

                using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        CommunityServer.Components.UserInvitation userInvitation = new CommunityServer.Components.UserInvitation();
                        userInvitation = PopulateUserInvitationFromIReader(reader);
                        userInvitations.Add(userInvitation);
                    }
                    reader.Close();
                }

                myConnection.Close();

                return userInvitations;
            }   
        }

        /// <summary>
        /// Looks up a single invitation by its GUID key, the value CreateUserInvitation reads back
        /// from the database.
        /// </summary>
        public override CommunityServer.Components.UserInvitation GetUserInvitation(System.Guid invitationKey)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_UserInvitation_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                myCommand.Parameters.Add("@InvitationKey", SqlDbType.UniqueIdentifier).Value = invitationKey;

                myConnection.Open();

                // Stays null when no row matches the key, so callers must check for null before
                // using the result.
                CommunityServer.Components.UserInvitation userInvitation = null;

                using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (reader.Read())
                    {
                        userInvitation = PopulateUserInvitationFromIReader(reader);
                    }
                    reader.Close();
                }

                myConnection.Close();

                return userInvitation;
            }
        }


        /// <summary>
        /// Inserts an invitation and writes two values back onto the caller's object: the
        /// invitation date and the generated key.
        /// </summary>
        public override void CreateUserInvitation(CommunityServer.Components.UserInvitation invite)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_UserInvitation_Create", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                invite.DateInvited = System.DateTime.Now;

                myCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = invite.UserID;
                myCommand.Parameters.Add("@Email", SqlDbType.NVarChar, 255).Value = invite.Email;
                myCommand.Parameters.Add("@DateInvited", SqlDbType.DateTime).Value = invite.DateInvited;

                // Extra invitation properties travel as a serialized name string and value string,
                // the same pattern as the addon configuration data.
                CommunityServer.Components.SerializerData serializerData = invite.GetSerializerData();

                myCommand.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
                myCommand.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;
                
                // The key is produced by the procedure rather than supplied by the caller. It is
                // marked Output so its value can be read after execution.
                myCommand.Parameters.Add("@InvitationKey", SqlDbType.UniqueIdentifier).Direction = ParameterDirection.Output;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();

                // The output value is read after ExecuteNonQuery has finished. The cast to Guid
                // assumes the procedure always assigns the key; a DBNull here would throw
                // InvalidCastException.
                invite.InvitationKey = (Guid)myCommand.Parameters["@InvitationKey"].Value;
            }
        }

        /// <summary>
        /// Removes a single invitation identified by its GUID key.
        /// </summary>
        public override void DeleteUserInvitation(System.Guid invitationKey)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_UserInvitation_Delete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                myCommand.Parameters.Add("@InvitationKey", SqlDbType.UniqueIdentifier).Value = invitationKey;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        public override void ExpireUserInvitations(System.DateTime expirationDate)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_UserInvitations_Expire", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                myCommand.Parameters.Add("@DateInvited", SqlDbType.DateTime).Value = expirationDate;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        #endregion

        /// <summary>
        /// Creates, updates or deletes one ink record with a single method, choosing the procedure
        /// and the parameter set from the action. It returns the same InkData instance it was
        /// given; after a Create, that instance carries the new ID.
        /// </summary>
        public override CommunityServer.Components.InkData CreateUpdateDeleteInkData(CommunityServer.Components.InkData data, CommunityServer.Components.DataProviderAction action)
        {
            string storedProcName = null;

            // Any action that is neither Create nor Update falls through to the delete procedure.
            if (action == CommunityServer.Components.DataProviderAction.Create)
            {
                storedProcName = "cs_InkData_Add";
            }
            else if (action == CommunityServer.Components.DataProviderAction.Update)
            {
                storedProcName = "cs_InkData_Update";
            }
            else 
            {
                storedProcName = "cs_InkData_Delete";
            }


            // These procedure names carry no databaseOwner prefix, so they resolve against the
            // connection's default schema.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                using (SqlCommand myCommand = new SqlCommand(storedProcName, myConnection))
                {
                    myCommand.CommandType = CommandType.StoredProcedure;

                    myCommand.Parameters.Add(SettingsIDParameter());

                    myCommand.Parameters.Add("@SectionID", SqlDbType.Int, 4).Value = data.SectionID;
                    // @InkID is added without a value here and finished below: as an output
                    // parameter for Create, or as an input holding the existing ID for Update and
                    // Delete.
                    myCommand.Parameters.Add("@InkID", SqlDbType.Int, 4);

                    // Delete needs only the settings ID, section ID and ink ID, so the ink text
                    // and update date are bound only for Create and Update.
                    if (action != CommunityServer.Components.DataProviderAction.Delete)
                    {
                        myCommand.Parameters.Add("@Ink", SqlDbType.NText).Value = data.InkString;
                        myCommand.Parameters.Add("@DateUpdated", SqlDbType.DateTime).Value = data.DateUpdated;
                    }

                    // Only inserts send the owning user and application type. Updates change just
                    // the ink text and date of an existing row.
                    if (action == CommunityServer.Components.DataProviderAction.Create)
                    {
                        myCommand.Parameters["@InkID"].Direction = ParameterDirection.Output;
                        myCommand.Parameters.Add("@UserID", SqlDbType.Int, 4).Value = data.UserID;
                        myCommand.Parameters.Add("@ApplicationType", SqlDbType.SmallInt).Value = data.ApplicationType;
                    }
                    else
                    {
                        myCommand.Parameters["@InkID"].Value = data.InkID;
                    }

                    myConnection.Open();

                    myCommand.ExecuteNonQuery();

                    myConnection.Close();

                    // The output value is read only for Create. For Update and Delete, data.InkID
                    // keeps the value the caller supplied.
                    if (action == CommunityServer.Components.DataProviderAction.Create)
                    {
                        data.InkID = (int)myCommand.Parameters["@InkID"].Value;
                    }

                    return data;
                }
            }
        }
        
        /// <summary>
        /// Loads one ink record by ID, or returns null when none exists. Like the other ink
        /// procedures, the procedure name has no databaseOwner prefix.
        /// </summary>
        public override CommunityServer.Components.InkData GetInkData(int inkID)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                using (SqlCommand myCommand = new SqlCommand("cs_InkData_Get", myConnection))
                {
                    myCommand.CommandType = CommandType.StoredProcedure;

                    myCommand.Parameters.Add(SettingsIDParameter());

                    myCommand.Parameters.Add("@InkID", SqlDbType.Int, 4).Value = inkID;

                    myConnection.Open();

                    // SingleRow tells the provider at most one row is expected, and
                    // CloseConnection ties the connection's lifetime to the reader.
                    using (SqlDataReader record = myCommand.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
                    {
                        CommunityServer.Components.InkData data = null;

                        if (record.Read())
                        {
                            data = new CommunityServer.Components.InkData();
                            // ApplicationType is read as a 16-bit integer and cast to the enum,
                            // matching the SmallInt used when the record is created.
                            data.ApplicationType = (CommunityServer.Components.ApplicationType)Valbeto.Common.DataRecordHelper.GetInt16(record, "ApplicationType");
                            data.DateUpdated = Valbeto.Common.DataRecordHelper.GetDateTime(record, "DateUpdated");
                            data.InkID = Valbeto.Common.DataRecordHelper.GetInt32(record, "InkID");
                            data.UserID = Valbeto.Common.DataRecordHelper.GetInt32(record, "UserID");
                            data.InkString = Valbeto.Common.DataRecordHelper.GetString(record, "Ink");
                            data.SectionID = Valbeto.Common.DataRecordHelper.GetInt32(record, "SectionID");
                        }
                        record.Close();

                        myConnection.Close();
                        return data;
                    }
                }
            }
        }

        /// <summary>
        /// This method retrieves a Friendship object from the database using the friendshipID 
        /// </summary>
        /// <param name="friendshipID">friendshipID</param>
        /// <returns></returns>
        public override CommunityServer.Components.Friendship GetFriendship(int friendshipID)
        {
            // Declared outside the connection block and left null when no friendship row matches
            // the ID.
            CommunityServer.Components.Friendship friendship = null;
            using (SqlConnection myConnection = GetSqlConnection())
            {
                using (SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_FriendRequest_SelectByID", myConnection))
                {
                    //define the arguements we want to pass into the sproc
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.Add("@FriendshipRequestID", SqlDbType.Int).Value = friendshipID;

                    myConnection.Open();

                    using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        // The result of Read is ignored. HasRows then reports whether the result
                        // set held any row, so a missing friendship leaves friendship null instead
                        // of mapping an empty reader.
                        reader.Read();
                        if (reader.HasRows)
                        {
                            friendship = PopulateFriendshipFromIDataReader(reader);                            
                        }
                    }

                    return friendship;
                }
            }
        }

        /// <summary>
        /// This method retrieves a Friendship object from the database using the userid and friend id
        /// </summary>
        /// <param name="userID">userID</param>
        /// <param name="friendID">friendID</param>
        /// <returns></returns>
        public override CommunityServer.Components.Friendship GetFriendship(int userID, int friendID)
        {
            // Looks up the friendship record linking two users. The procedure decides whether the
            // order of the two user IDs matters.
            CommunityServer.Components.Friendship friendship = null;

            using (SqlConnection myConnection = GetSqlConnection())
            {
                using (SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_FriendRequest_SelectBetweenUsers", myConnection))
                {
                    //define the arguements we want to pass into the sproc
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.Add("@UserID1", SqlDbType.Int).Value = userID;
                    myCommand.Parameters.Add("@UserID2", SqlDbType.Int).Value = friendID;

                    myConnection.Open();

                    using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        reader.Read();
                        if (reader.HasRows)
                        {
                            friendship = PopulateFriendshipFromIDataReader(reader);
                        }
                    }

                    return friendship;
                }
            }
        }

        /// <summary>
        /// This method retrieves a FriendshipCollection from the database using a user ID
        /// </summary>
        /// <param name="userID">userID</param>
        /// <returns></returns>
        public override CommunityServer.Components.FriendshipCollection GetFriendships(int userID)
        {
            // Wraps the query overload. The user is set as the requestee, and State All means no
            // state filter is sent. Paging and sorting keep whatever defaults FriendshipQuery has.
            CommunityServer.Components.FriendshipQuery query = new CommunityServer.Components.FriendshipQuery();
            query.RequesteeUserId = userID;
            query.State = CommunityServer.Components.FriendshipState.All;
            return GetFriendships(query);
        }

        /// <summary>
        /// This method retrieves a FriendshipCollection from the database using a user ID and a FriendshipQuery
        /// </summary>
        /// <param name="query">FriendshipQuery</param>
        /// <returns></returns>
        public override CommunityServer.Components.FriendshipCollection GetFriendships(CommunityServer.Components.FriendshipQuery query) 
        {
            // Returns one page of friendships plus the total match count. It also collects the
            // distinct user IDs seen on the page so those users can be loaded into the user cache
            // in one call.
            CommunityServer.Components.FriendshipCollection friendships = new CommunityServer.Components.FriendshipCollection();

            using (SqlConnection myConnection = GetSqlConnection())
            {
                using (SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_FriendRequest_SelectByUserID", myConnection))
                {
                    //define the arguements we want to pass into the sproc
                    System.Collections.Generic.IList<int> sampleUsers = new System.Collections.Generic.List<int>();
                    
                    myCommand.CommandType = CommandType.StoredProcedure;
                    // The requestee ID is preferred when positive; otherwise the requestor ID is
                    // sent. For example, RequesteeUserId 0 and RequestorUserId 42 send 42, while
                    // RequesteeUserId 7 sends 7 whatever the requestor ID is.
                    myCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = query.RequesteeUserId > 0 ? query.RequesteeUserId : query.RequestorUserId;
                    // For FriendshipState.All, @FriendshipState is left out entirely instead of
                    // being sent with a value, so the procedure falls back to its own default for
                    // that parameter.
                    if (query.State != CommunityServer.Components.FriendshipState.All)
                    {
                        myCommand.Parameters.Add("@FriendshipState", SqlDbType.Int).Value = (int)query.State;
                    }
                    myCommand.Parameters.Add("@pageIndex", SqlDbType.Int).Value = query.PageIndex;
                    myCommand.Parameters.Add("@pageSize", SqlDbType.Int).Value = query.PageSize;
                    myCommand.Parameters.Add("@sortOrder", SqlDbType.Int).Value = query.SortOrder;
                    myCommand.Parameters.Add("@sortBy", SqlDbType.Int).Value = query.SortBy;
                    // The total row count across all pages comes back as an output parameter,
                    // separate from the page of rows in the result set.
                    SqlParameter parameter = new SqlParameter("@totalCount", System.Data.SqlDbType.Int);
                    parameter.Direction = ParameterDirection.Output;
                    myCommand.Parameters.Add(parameter);

                    myConnection.Open();

                    using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            // HasRows is always true inside a successful Read loop, so every row
                            // read is mapped.
                            if (reader.HasRows)
                            {
                                CommunityServer.Components.Friendship friendship = base.PopulateFriendshipFromIDataReader(reader);
                                friendships.Add(friendship);
                                // Both sides of each friendship are collected, skipping 0 and
                                // skipping IDs already present. For example, rows (requestor 3,
                                // requestee 5) and (requestor 5, requestee 9) give [5, 3, 9].
                                if (!sampleUsers.Contains(friendship.RequesteeID) && friendship.RequesteeID != 0)
                                    sampleUsers.Add(friendship.RequesteeID);
                                if (!sampleUsers.Contains(friendship.RequestorID) && friendship.RequestorID != 0)
                                    sampleUsers.Add(friendship.RequestorID);
                            }
                        }
                    }

                    // This read comes after the reader's using block because SQL Server output
                    // parameters are filled in only once the reader is closed. Reading it inside
                    // the loop would give no value. The cast assumes the procedure always sets the
                    // count.
                    friendships.TotalCount = (int)myCommand.Parameters["@totalCount"].Value;
                    //get and cache the user objects here
                    Users.AddUsersToCache(sampleUsers);

                    return friendships;
                }
            }
        }

        /// <summary>
        /// Chooses the requestor-side or requestee-side query. Any other PendingRequestType value
        /// matches neither case and returns the new empty collection with no database call.
        /// </summary>
        public override CommunityServer.Components.FriendshipCollection GetFriendships(CommunityServer.Components.FriendshipQuery query, CommunityServer.Components.PendingRequestType pendingRequestType)
        {
            CommunityServer.Components.FriendshipCollection friendships = new CommunityServer.Components.FriendshipCollection();
            switch (pendingRequestType)
            {
                case CommunityServer.Components.PendingRequestType.Requestor:
                    friendships = GetFriendshipsByRequestor(query);
                    break;
                case CommunityServer.Components.PendingRequestType.Requestee:
                    friendships = GetFriendshipsByRequestee(query);
                    break;
            }
            return friendships;
        }

        private CommunityServer.Components.FriendshipCollection GetFriendshipsByRequestor(CommunityServer.Components.FriendshipQuery query)
        {
            CommunityServer.Components.FriendshipCollection friendships = new CommunityServer.Components.FriendshipCollection();

            using (SqlConnection myConnection = GetSqlConnection())
            {
                using (SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_FriendRequest_SelectByRequestorUserID", myConnection))
                {
                    System.Collections.Generic.IList<int> sampleUsers = new System.Collections.Generic.List<int>();

                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = query.RequesteeUserId > 0 ? query.RequesteeUserId : query.RequestorUserId;
                    if (query.State != CommunityServer.Components.FriendshipState.All)
                    {
                            myCommand.Parameters.Add("@FriendshipState", SqlDbType.Int).Value = (int)query.State;
                    }
                    myCommand.Parameters.Add("@pageIndex", SqlDbType.Int).Value = query.PageIndex;
                    myCommand.Parameters.Add("@pageSize", SqlDbType.Int).Value = query.PageSize;
                    myCommand.Parameters.Add("@sortOrder", SqlDbType.Int).Value = query.SortOrder;
                    myCommand.Parameters.Add("@sortBy", SqlDbType.Int).Value = query.SortBy;
                    SqlParameter parameter = new SqlParameter("@totalCount", System.Data.SqlDbType.Int);
                    parameter.Direction = ParameterDirection.Output;
                    myCommand.Parameters.Add(parameter);

                    myConnection.Open();

                    // As in the general query, the reader must be disposed before the @totalCount
                    // output parameter can be read.
                    using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            if (reader.HasRows)
                            {
                                CommunityServer.Components.Friendship friendship = base.PopulateFriendshipFromIDataReader(reader);
                                friendships.Add(friendship);
                                if (!sampleUsers.Contains(friendship.RequesteeID) && friendship.RequesteeID != 0)
                                    sampleUsers.Add(friendship.RequesteeID);
                                if (!sampleUsers.Contains(friendship.RequestorID) && friendship.RequestorID != 0)
                                    sampleUsers.Add(friendship.RequestorID);
                            }
                        }
                    }

                    // Read after the reader's using block ends so the output value has been filled
                    // in.
                    friendships.TotalCount = (int)myCommand.Parameters["@totalCount"].Value;
                    //get and cache the user objects here
                    Users.AddUsersToCache(sampleUsers);

                    return friendships;                
                }
            }
        }

        /// <summary>
        /// Requestee-side counterpart of GetFriendshipsByRequestor. It keeps the same parameter
        /// rules, the same collection of distinct non-zero user IDs and the same total-count
        /// output.
        /// </summary>
        private CommunityServer.Components.FriendshipCollection GetFriendshipsByRequestee(CommunityServer.Components.FriendshipQuery query)
        {
            CommunityServer.Components.FriendshipCollection friendships = new CommunityServer.Components.FriendshipCollection();

            using (SqlConnection myConnection = GetSqlConnection())
            {
                using (SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_FriendRequest_SelectByRequesteeUserID", myConnection))
                {
                    System.Collections.Generic.IList<int> sampleUsers = new System.Collections.Generic.List<int>();

                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = query.RequesteeUserId > 0 ? query.RequesteeUserId : query.RequestorUserId;
                    if (query.State != CommunityServer.Components.FriendshipState.All)
                    {
                        myCommand.Parameters.Add("@FriendshipState", SqlDbType.Int).Value = (int)query.State;
                    }
                    myCommand.Parameters.Add("@pageIndex", SqlDbType.Int).Value = query.PageIndex;
                    myCommand.Parameters.Add("@pageSize", SqlDbType.Int).Value = query.PageSize;
                    myCommand.Parameters.Add("@sortOrder", SqlDbType.Int).Value = query.SortOrder;
                    myCommand.Parameters.Add("@sortBy", SqlDbType.Int).Value = query.SortBy;
                    SqlParameter parameter = new SqlParameter("@totalCount", System.Data.SqlDbType.Int);
                    parameter.Direction = ParameterDirection.Output;
                    myCommand.Parameters.Add(parameter);

                    myConnection.Open();

                    // The rows are mapped by the base-class PopulateFriendshipFromIDataReader, as
                    // in the other friendship queries.
                    using (SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            if (reader.HasRows)
                            {
                                CommunityServer.Components.Friendship friendship = base.PopulateFriendshipFromIDataReader(reader);
                                friendships.Add(friendship);
                                if (!sampleUsers.Contains(friendship.RequesteeID) && friendship.RequesteeID != 0)
                                    sampleUsers.Add(friendship.RequesteeID);
                                if (!sampleUsers.Contains(friendship.RequestorID) && friendship.RequestorID != 0)
                                    sampleUsers.Add(friendship.RequestorID);
                            }
                        }
                    }

                    // As above, this is valid only after the reader has been disposed.
                    friendships.TotalCount = (int)myCommand.Parameters["@totalCount"].Value;
                    //get and cache the user objects here
                    Users.AddUsersToCache(sampleUsers);

                    return friendships;
                }
            }
        }

        /// <summary>
        /// Removes a friendship from the database. A call to this method will delete a friendship between the two users - whether the request
        /// is pending or not. If a request is pending, it will be removed and will not be sent. 
        /// </summary>
        /// <param name="userID">userID</param>
        /// <param name="friendID">friendID</param>
        public override void DeleteFriendship(int userID, int friendID)
        {
            // The connection is never closed explicitly; disposing it at the end of the using
            // block releases it.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                using (SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_FriendRequest_Delete", myConnection))
                {
                    //define the arguements we want to pass into the sproc
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                    myCommand.Parameters.Add("@FriendID", SqlDbType.Int).Value = friendID;

                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes by the friendship record's own ID instead of by the pair of users.
        /// </summary>
        public override void DeleteFriendship(int friendshipID)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                using (SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_FriendRequest_DeleteByID", myConnection))
                {
                    //define the arguements we want to pass into the sproc
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.Add("@FriendshipRequestID", SqlDbType.Int).Value = friendshipID;

                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// This method saves a friendship request to the database.
        /// </summary>
        /// <param name="friendship">friendship</param>
        /// <returns></returns>
        public override int SaveFriendship(CommunityServer.Components.Friendship friendship)
        {
            // Sends the friendship's existing ID along with both user IDs, the message and the
            // state. It returns the ID the procedure writes to @FriendshipRequestID, so callers
            // should store that return value rather than assume the object was changed.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                using (SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_FriendRequest_Save", myConnection))
                {
                    //define the arguements we want to pass into the sproc

                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.Add("@ID", SqlDbType.Int).Value = friendship.FriendshipID;
                    myCommand.Parameters.Add("@RequestorUserID", SqlDbType.Int).Value = friendship.RequestorID;
                    myCommand.Parameters.Add("@RequesteeUserID", SqlDbType.Int).Value = friendship.RequesteeID;
                    // The message is bound as non-Unicode VarChar with a 2000-character size.
                    myCommand.Parameters.Add("@Message", SqlDbType.VarChar, 2000).Value = friendship.RequestMessage;
                    // The enum is converted to int but bound as TinyInt, so state values must fit
                    // in 0 to 255.
                    myCommand.Parameters.Add("@FriendshipState", SqlDbType.TinyInt).Value = (int)friendship.FriendshipState;

                    SqlParameter parameter = new SqlParameter("@FriendshipRequestID", System.Data.SqlDbType.Int, 4);
                    parameter.Direction = ParameterDirection.Output;
                    myCommand.Parameters.Add(parameter);

                    myConnection.Open();
                    myCommand.ExecuteNonQuery();

                    // The cast to int throws if the procedure leaves the output parameter as
                    // DBNull.
                    int friendshipRequestID = (int)myCommand.Parameters["@FriendshipRequestID"].Value;                    

                    return friendshipRequestID;
                }
            }
        }

        /// <summary>
        /// Stores a user's read-thread hiding choice together with a flat-or-threaded view flag.
        /// </summary>
        public override void ToggleOptions(string username, bool hideReadThreads, CommunityServer.Components.ViewOptions viewOptions)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".forums_ToggleOptions", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                myCommand.Parameters.Add("@UserName", SqlDbType.NVarChar, 50).Value = username;
                myCommand.Parameters.Add("@HideReadThreads", SqlDbType.Bit).Value = hideReadThreads;

                // A view option whose numeric value is -1 sends NULL for @FlatView. Threaded sends
                // false, and every other value sends true. For example, (ViewOptions)(-1) leads to
                // NULL, Threaded leads to 0 and any other defined value leads to 1.
                if (-1 == (int)viewOptions)
                {
                    myCommand.Parameters.Add("@FlatView", SqlDbType.Bit).Value = System.DBNull.Value;
                }
                else if (CommunityServer.Components.ViewOptions.Threaded == viewOptions)
                {
                    myCommand.Parameters.Add("@FlatView", SqlDbType.Bit).Value = false;
                }
                else
                {
                    myCommand.Parameters.Add("@FlatView", SqlDbType.Bit).Value = true;
                }

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }


        /// <summary>
        /// Asks the procedure to move a group to the given index within the current settings.
        /// Shifting the other groups is left to the procedure.
        /// </summary>
        public override void ReOrderGroup(int GroupID, int Index)
        {
            // create a database connection object (standard based upon web.config connection string)
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand;
                myCommand = new SqlCommand( databaseOwner+".cs_Groups_ReOrder", myConnection );
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@GroupID", SqlDbType.Int).Value = GroupID;
                myCommand.Parameters.Add("@Index", SqlDbType.Int).Value = Index;
                myCommand.Parameters.Add(SettingsIDParameter());

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        #region Messages

        /// <summary>
        /// Create, update and delete all go through one procedure. The action enum is passed as an
        /// Int so the procedure can branch on it.
        /// </summary>
        public override void CreateUpdateDeleteMessage(CommunityServer.Components.Message message, CommunityServer.Components.DataProviderAction action)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_Message_CreateUpdateDelete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // Add Parameters to SPROC
                myCommand.Parameters.Add("@MessageID", SqlDbType.Int).Value = message.MessageID;
                myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 1024).Value = message.Title;
                myCommand.Parameters.Add("@Body", SqlDbType.NText).Value = message.Body;
                // Assigning the enum directly leaves SqlClient to convert it to its underlying
                // integer for the Int parameter.
                myCommand.Parameters.Add("@Action", SqlDbType.Int).Value = action;
                myCommand.Parameters.Add(SettingsIDParameter());
                

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        public override ArrayList GetMessages(int messageID)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_forums_GetForumMessages", myConnection);
                ArrayList groups = new ArrayList();                
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@MessageID", SqlDbType.Int).Value = messageID;
                myCommand.Parameters.Add(SettingsIDParameter());
                
                myConnection.Open();

                using(SqlDataReader record = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    do
                    {
                    } while(record.Read());
                }

                myConnection.Close();

                return groups;
            }
        }
        
        /// <summary>
        /// Find a user by their account email address.
        /// </summary>
        /// <param name="emailAddress">Account email address</param>
        /// <returns>user ID</returns>
        public override int GetUserIDByEmail(string emailAddress)
        {
            // Returns 0 when no account has the address.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_User_GetByEmail", myConnection);
                int userID = 0;
                myCommand.CommandType = CommandType.StoredProcedure;
                // Addresses longer than the 64-character parameter size are cut off when sent.
                myCommand.Parameters.Add("@Email", SqlDbType.NVarChar, 64).Value = emailAddress;
                myCommand.Parameters.Add(SettingsIDParameter());

                myConnection.Open();

                using (SqlDataReader record = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // If more than one row comes back, each overwrites userID, so the last row's
                    // UserID is returned.
                    while (record.Read())
                    {
                        userID = Valbeto.Common.DataRecordHelper.GetInt32(record, "UserID");
                    }

                    // close the Recordset
                    record.Close();
                }
                // close the database connection
                myConnection.Close();

                return userID;
            }
        }

        /// <summary>
        /// Find a userID by their application user token.
        /// </summary>
        /// <param name="appUserToken">application user token</param>
        /// <returns></returns>
        public override int GetUserIDByAppUserToken(string appUserToken)
        {
            // Returns 0 when the token maps to no user.
            int userID = 0;

            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".cs_GetUserIDByAppToken", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add("@AppUserToken", SqlDbType.VarChar, 128).Value = appUserToken;
                myCommand.Parameters.Add(SettingsIDParameter());

                myConnection.Open();

                // ExecuteScalar returns the first column of the first row, null when there are no
                // rows, or DBNull.Value when that column is NULL.
                object uid = myCommand.ExecuteScalar();

                myConnection.Close();

                // The null case from an empty result also passes this test, but
                // Convert.ToInt32(null) returns 0, so both "no row" and "NULL column" end with
                // userID 0.
                if (uid != System.DBNull.Value)
                {
                    userID = Convert.ToInt32(uid);
                }
            }

            return userID;
        }

        #endregion
    }
}
