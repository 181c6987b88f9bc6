using System;
using System.Net;
using System.Web;
using System.Collections;

using CommunityServer.Components;
using CommunityServer.WebServices;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Common.Rest;
using CommunityServer.Messages;
using CommunityServer.Discussions.Components;
using Valbeto.Common.Components;

namespace CommunityServer.WebServices.Services.Membership
{
	/// <summary>
	/// The membership Service is the users portion of the API.  Support operations to create, read, update and delete users.
	/// It also has sub resources to retrieve roles as well as messages and friends
	/// </summary>
	public class CSMembershipService : FileService
	{
        private readonly ServiceUrls urls = new ServiceUrls(CSContext.Current.FullSiteUrl);

        // Users CRUD
        #region Users Implementation

        [RestMethod("users", RequestType.Read, false)]
        public virtual ResourceResponse UsersGet(RequestInfo ri)
        {
            ResourceResponse response = new ResourceResponse();

            if (UserSerialized.HasId(ri.QueryOptions))
            {
                // Handle Request for User by ID
                UserSerialized u = UsersFactory.GetUser(int.Parse(ri.QueryOptions[0]));
                if (u == null || u.Id == 0)
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "An existing user was not found at this location, invalid Uri");
                }
                response.Body = u;
            }
            else if (UserSerialized.HasKey(ri.QueryOptions))
            {
                // Handle Request for User by UserName
                UserSerialized u = UsersFactory.GetUser(ri.QueryOptions[0]);
                if (u == null || u.Id == 0)
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "An existing user was not found at this location, invalid Uri");
                }
                response.Body = u;
            }
            else
            {
                // Handle Requested for all users and paging
                response.Body = UsersFactory.GetUsers(ri.QueryOptions);
            }

            return response;
        }

        [RestMethod("users", RequestType.Create, true)]
        public virtual ResourceResponse UsersPost(RequestInfo ri)
        {
            // Verify we aren't trying to POST the URL - that should be PUT
            if ( UserSerialized.HasId(ri.QueryOptions) || UserSerialized.HasKey(ri.QueryOptions) )
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Cannot create a new user on an existing ID (use PUT to update this user), invalid Uri");
            }

            // Basic validity test - is this a UserSerialized object
            UserSerialized userPosted = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(UserSerialized)) as UserSerialized;
            if (userPosted == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid user.");
            }

            // Validate Edit Permissions
            if (!CSContext.Current.User.IsMembershipAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to create user denied.");
            }

            // Validate required inputs
            if (string.IsNullOrEmpty(userPosted.Username) ||
                userPosted.Settings == null ||
                string.IsNullOrEmpty(userPosted.Settings.Password) ||
                string.IsNullOrEmpty(userPosted.Settings.Email))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The basic necessary information for a user was not included.  This includes username, password, and private email address.");
            }

            // Create the user
            CSContext context = CSContext.Current;
            User newUser = new User();
            newUser.Username = userPosted.Username;
            newUser.Password = userPosted.Settings.Password;
            newUser.Email = userPosted.Settings.Email;
            newUser.IsAnonymous = false;

            CreateUserStatus status;
            ResourceResponse response;
            try
            {
                // Create the new user
                status = Users.Create(newUser, false);
                switch (status)
                {
                    case CreateUserStatus.Created:
                        // Now update it
                        newUser = Users.GetUserWithWriteableProfile(0, userPosted.Username, false);
                        newUser = UsersFactory.PopulateCSUserFromUser(newUser, userPosted);
                        Users.UpdateUser(newUser);
                        Moderate.ToggleUserSettings(ModerateUserSetting.IsApproved, newUser, context.User.UserID);

                        newUser = Users.GetUser(0, userPosted.Username, false, true, false);

                        response = new ResourceResponse();
                        response.StatusCode = HttpStatusCode.Created;
                        response.NewLocation = this.urls.UserUrl(newUser.UserID);
                        response.Body = UsersFactory.GetUser(newUser);
                        break;

                    case CreateUserStatus.DuplicateUsername:
                        return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Specified username is already in use");

                    case CreateUserStatus.DuplicateEmail:
                        return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Specified email address is already in use");

                    case CreateUserStatus.InvalidUsername:
                        return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Specified username matched list of disallowed usernames");

                    case CreateUserStatus.InvalidEmail:
                        return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Specified email address was in the wrong format.  Please ensure it is in the proper user@domain.com format.");

                    case CreateUserStatus.InvalidUserName:
                        return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Specified username was invalid");

                    default:
                        return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "An unknown error occurred while creating the user");

               }
            }
            catch (Exception ex)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, ex);
            }

            return response;
        }

        [RestMethod("users", RequestType.Update, true)]
        public virtual ResourceResponse UsersPut(RequestInfo ri)
        {
            // Make sure we have something to UPDATE
            if (!UserSerialized.HasId(ri.QueryOptions) && !UserSerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "An existing user ID was not found at it this location.  Use POST to create this user.");
            }

            // Basic validity test - is this a UserSerialized object
            UserSerialized userPosted = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(UserSerialized)) as UserSerialized;
            if (userPosted == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid user.");
            }

            // Verify the specified user exists and is not anonymous
            User user = null;
            if (UserSerialized.HasId(ri.QueryOptions))
            {
                user = Users.GetUserWithWriteableProfile(int.Parse(ri.QueryOptions[0]), null, false);
            }
            else if (UserSerialized.HasKey(ri.QueryOptions))
            {
                user = Users.GetUserWithWriteableProfile(0, ri.QueryOptions[0], false);
            }

            // Verify this is a valid user
            if (user == null || user.UserID <= 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified user does not exist.  Invalid URI.");
            }

            // Validate Edit Permissions
            if ((!CSContext.Current.User.IsMembershipAdministrator) && (user.UserID != CSContext.Current.User.UserID))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to update user denied.");
            }

            // Verify ID in URL and otherwise match
            if (UserSerialized.HasId(ri.QueryOptions) && (int.Parse(ri.QueryOptions[0]) != userPosted.Id))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The ID from the URI and the object do not match.");
            }

            // Handle renames
            bool rename = false;
            if (user.Username != userPosted.Username)
            {
                if (!CSContext.Current.User.IsMembershipAdministrator)
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to rename user denied.");
                }
                rename = true;
            }

            CSContext context = CSContext.Current;
            RenameUserStatus status;
            ResourceResponse response;
            try
            {
                if (!CSContext.Current.User.IsMembershipAdministrator)
                {
                    userPosted.Status = null;
                }

                // First Handle renaming if we need to
                if (rename)
                {
                    status = Users.RenameUser(user, userPosted.Username, false);
                    switch (status)
                    {
                        case RenameUserStatus.DisallowedUsername:
                            return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Renaming user failed, desired username is disallowed.");
                        case RenameUserStatus.DuplicateUsername:
                            return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Renaming user failed, username is already taken.");
                        case RenameUserStatus.InsufficientPermissions:
                            return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Renaming user failed, insufficient permissions.");
                        case RenameUserStatus.Unknown:
                            return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Renaming user failed, unknown failure.");
                    }
                    user = Users.GetUser(user.UserID, null, false, true, false);
                }

                // Save it
                user = UsersFactory.PopulateCSUserFromUser(user, userPosted);
                Users.UpdateUser(user);
                if (CSContext.Current.User.IsMembershipAdministrator)
                {
                    Moderate.ToggleUserSettings(ModerateUserSetting.IsApproved, user, context.User.UserID);
                }
                // Get the updated user and return it
                user = Users.GetUser(0, user.Username, false, true, false);
                response = new ResourceResponse();
                response.StatusCode = HttpStatusCode.OK;
                response.Body = UsersFactory.GetUser(user);
            }
            catch (Exception ex)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, ex);
            }
			return response;
		}

        [RestMethod("users", RequestType.Delete, true)]
        public virtual ResourceResponse UsersDelete(RequestInfo ri)
        {
            // Make sure we have something to DELETE
            if (!UserSerialized.HasId(ri.QueryOptions) && !UserSerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "An existing user ID was not found at it this location.");
            }

            // Verify the specified user exists and is not anonymous
            User user = null;
            if (UserSerialized.HasId(ri.QueryOptions))
            {
                user = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
            }
            else if (UserSerialized.HasKey(ri.QueryOptions))
            {
                user = Users.GetUser(ri.QueryOptions[0]);
            }

            // Verify this is a valid user
            if (user == null || user.UserID <= 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified user does not exist.  Invalid URI.");
            }

            // Validate Edit Permissions
            if ((!CSContext.Current.User.IsMembershipAdministrator))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to delete user denied.");
            }

            // Can't delete Anonymous
            if (user.UserID == Users.GetAnonymousUser().UserID)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Deleting the anonymous user is not permitted.");
            }

            // Can't Delete Yourself
            if (user.UserID == CSContext.Current.User.UserID)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "You are not permitted to delete yourself through this service");
            }

            // Delete the requested user
            Users.DeleteUser(user);

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.OK;
            return response;
        }
        #endregion 

        // User Roles
        #region /users/{username}/roles Implementation
        [RestMethod("roles", RequestType.Read, true)]
        public ResourceResponse RolesGet(RequestInfo ri)
        {
            // Sub Resource for User Role
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("users"))
            {
                return RoleUserGet(ri);
            }
            // Resource for all Roles
            return RolesManagementGet(ri);
        }

        [RestMethod("roles", RequestType.Create, true)]
        public ResourceResponse RolesPost(RequestInfo ri)
        {
            // Sub Resource for putting User
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("users"))
            {
                return RolesUserPost(ri);
            }
            // Resource for adding a role
            return RolesManagementPost(ri);
        }

        [RestMethod("roles", RequestType.Update, true)]
        public ResourceResponse RolesPut(RequestInfo ri)
        {
            // Sub Resource for putting User
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("users"))
            {
                return RolesUserPut(ri);
            }
            // Resource for updating a Role
            return RolesManagementPut(ri);
        }

        [RestMethod("roles", RequestType.Delete, true)]
        public ResourceResponse RolesDelete(RequestInfo ri)
        {
            // Sub Resource for deleting User
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("users"))
            {
                return RolesUserDelete(ri);
            }
            // Resource for deleting a role
            return RolesManagementDelete(ri);
        }

        // Roles
        #region /roles/{rolename} Implementation
        private ResourceResponse RolesManagementGet(RequestInfo ri)
        {
            // Verify permission
            if ((!CSContext.Current.User.IsMembershipAdministrator))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get the site roles denied.");
            }

            // Return the roleListSerialized
            ResourceResponse response = new ResourceResponse();
            if (RoleSerialized.HasKey(ri.QueryOptions))
            {
                RoleSerialized role = UsersFactory.GetRole(ri.QueryOptions[0]);
                if (role == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }
                response.Body = UsersFactory.GetRole(ri.QueryOptions[0]);
            }
            else
            {
                response.Body = UsersFactory.GetRoles();
            }
            return response;
        }
        #endregion

        // User Roles
        #region /users/{username}/roles Implementation
        private ResourceResponse RoleUserGet(RequestInfo ri)
        {
            // Get Specifed User
            User user;
            RequestInfo sub = ParseSubRequest(ri);
            if (UserSerialized.HasId(sub.QueryOptions))
            {
                user = Users.GetUser(int.Parse(sub.QueryOptions[0]), false);
            }
            else if (UserSerialized.HasKey(sub.QueryOptions))
            {
                user = Users.GetUser(sub.QueryOptions[0]);
            }
            else
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to determine the user to retrieve.  Invalid URI.");
            }
            // Verify this is a valid user
            if (user == null || user.UserID <= 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified user does not exist.  Invalid URI.");
            }

            // Verify permission - only valid if they are a membership admin or tyring to get their own roles
            if ((!CSContext.Current.User.IsMembershipAdministrator) && (user.UserID != CSContext.Current.User.UserID))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get user roles denied.");
            }

            // Return requested user role
            ResourceResponse response = new ResourceResponse();
            if (RoleSerialized.HasKey(ri.QueryOptions))
            {
                string requestedRole = ri.QueryOptions[0];
                RoleSerialized role = UsersFactory.GetUserRole(user, requestedRole);
                if (role == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }
                response.Body = role;
            }
            else
            {
                RoleListSerialized roles = UsersFactory.GetUserRoles(user);
                response.Body = roles;
            }
            return response;
        }
        #endregion 

        // Could take one of two forms
        // users/{username}/roles - where we add an existing role to this user
        // roles - where we create a new role
        [RestMethod("roles", RequestType.Create, true)]
        public virtual ResourceResponse RolesManagementPost(RequestInfo ri)
        {
            // PUT if updating
            if (RoleSerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }
            // Deserialize the incoming RoleSerialized
            RoleSerialized roleCreate = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(RoleSerialized)) as RoleSerialized;
            if (roleCreate == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid role.");
            }

            // Verify permission - only valid if they are a membership admin
            if (!CSContext.Current.User.IsMembershipAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get the site roles denied.");
            }

            // Post to NEW
            if ( (roleCreate.Name == string.Empty) )
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Invalid role name specified");
            }

            // Retrieve the roles so we can validate the add role
            ArrayList nRoles = Roles.GetRoles();

            foreach (Role rc in nRoles)
            {
                if (rc.Name.ToLower() == roleCreate.Name.ToLower())
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "A role by the name of '" + roleCreate.Name + "' already exists, Use PUT to update.");
                }
            }

            // At this point we are inserting a new one
            Roles.AddRole(roleCreate.Name, roleCreate.Description);
            RoleSerialized roleRet = UsersFactory.GetRole(Roles.GetRole(roleCreate.Name));

            // Send the updated to the user
            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.Created;
            response.Body = roleRet;
            return response;
        }

        public virtual ResourceResponse RolesUserPost(RequestInfo ri)
        {
            // PUT if updating
            if (RoleSerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            // Get Specifed User
            User user;
            RequestInfo sub = ParseSubRequest(ri);
            if (UserSerialized.HasId(sub.QueryOptions))
            {
                user = Users.GetUser(int.Parse(sub.QueryOptions[0]), false);
            }
            else if (UserSerialized.HasKey(sub.QueryOptions))
            {
                user = Users.GetUser(sub.QueryOptions[0]);
            }
            else
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to determine the user to retrieve.  Invalid URI.");
            }

            // Verify this is a valid user
            if (user == null || user.UserID <= 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified user does not exist.  Invalid URI.");
            }

            // Verify permission - only valid if they are a membership admin
            if (!CSContext.Current.User.IsMembershipAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to update user roles denied.");
            }

            // Deserialize the incoming RoleSerialized
            RoleSerialized roleAsk = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(RoleSerialized)) as RoleSerialized;
            if (roleAsk == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid role.");
            }

            // Retrieve the roles so we can validate the requested role to add
            ArrayList nRoles = Roles.GetRoles();

            // Make sure they requested a valid role, grab the internal object so we can retrieve the name
            Role roleFound = null;
            foreach (Role rc in nRoles)
            {
                if (rc.RoleID == roleAsk.Id || (roleAsk.Id == Guid.Empty && rc.Name.ToLower() == roleAsk.Name.ToLower()))
                {
                    roleFound = rc;
                }
            }
            if (roleFound == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The role '" + roleAsk.Name + "' you attempted to add does not exist.");
            }

            // At this point we are adding a role to a user
            Roles.AddUserToRole(user.Username, roleFound.Name, true);

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.Created;
            response.Body = UsersFactory.GetRole(roleFound);
            return response;
        }

        public virtual ResourceResponse RolesManagementPut(RequestInfo ri)
        {
            // POST if making it new
            if (!RoleSerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorPostToCreate;
            }

            // Deserialize the incoming RoleSerialized
            RoleSerialized roleUpdate = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(RoleSerialized)) as RoleSerialized;
            if (roleUpdate == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid role.");
            }

            // Verify permission - only valid if they are a membership admin
            if (!CSContext.Current.User.IsMembershipAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get the site roles denied.");
            }

            // PUT to update
            if ((roleUpdate.Name == string.Empty))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Invalid role name specified");
            }

            // Retrieve the roles so we can validate updating
            ArrayList nRoles = Roles.GetRoles();
            bool exists = false;
            foreach (Role rc in nRoles)
            {
                if (rc.RoleID == roleUpdate.Id)
                {
                    exists = true;
                }
                if ((rc.Name.ToLower() == roleUpdate.Name.ToLower()) && (rc.RoleID != roleUpdate.Id))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "A role by the name of '" + roleUpdate.Name + "' already exists.");
                }
            }

            // At this point we are updating a given role
            if (!exists)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The role '" + roleUpdate.Name + "' you attempted to update by ID '" + roleUpdate.Id + "' does not exist.");
            }
            Role role = Roles.GetRole(roleUpdate.Id, false, false);
            role.Name = roleUpdate.Name;
            role.Description = roleUpdate.Description;
            Roles.UpdateRole(role);

            // Send the updated to the user
            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.OK;
            response.Body = UsersFactory.GetRole(role);
            return response;

        }

        public virtual ResourceResponse RolesUserPut(RequestInfo ri)
        {
            return RequestHandler.ErrorResponse(HttpStatusCode.MethodNotAllowed, "You can only add or remove roles on a user");
        }

        public virtual ResourceResponse RolesManagementDelete(RequestInfo ri)
        {
            if (!RoleSerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }

            // Verify permission - only valid if they are a membership admin
            if (!CSContext.Current.User.IsMembershipAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to delete site roles denied.");
            }

            // Retrieve the roles so we can validate the delete
            ArrayList nRoles = Roles.GetRoles();
            Role roleFound = null;
            foreach (Role rc in nRoles)
            {
                if (rc.Name.ToLower() == ri.QueryOptions[0].ToLower())
                {
                    roleFound = rc;
                }
            }

            if (roleFound == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            // At this point we are deleting a given role
            Roles.DeleteRole(roleFound);

            // Send the updated to the user
            return new ResourceResponse();
        }

        public virtual ResourceResponse RolesUserDelete(RequestInfo ri)
        {
            if (!RoleSerialized.HasKey(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }

            // Get Specifed User
            User user;
            RequestInfo sub = ParseSubRequest(ri);
            if (UserSerialized.HasId(sub.QueryOptions))
            {
                user = Users.GetUser(int.Parse(sub.QueryOptions[0]), false);
            }
            else if (UserSerialized.HasKey(sub.QueryOptions))
            {
                user = Users.GetUser(sub.QueryOptions[0]);
            }
            else
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to determine the user to retrieve.  Invalid URI.");
            }

            // Verify this is a valid user
            if (user == null || user.UserID <= 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified user does not exist.  Invalid URI.");
            }

            // Verify permission - only valid if they are a membership admin
            if (!CSContext.Current.User.IsMembershipAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to update user roles denied.");
            }

            // Retrieve the roles so we can validate the requested role to remove
            ArrayList nRoles = Roles.GetRoles();

            // Make sure they requested a valid role, grab the internal object so we can retrieve the name
            Role roleFound = null;
            foreach (Role rc in nRoles)
            {
                if (rc.Name.ToLower() == ri.QueryOptions[0].ToLower())
                {
                    roleFound = rc;
                }
            }
            if (roleFound == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            // At this point we are deleting a role from a user
            Roles.RemoveUserFromRole(user.Username, roleFound.Name, true);

            // Send the updated to the user
            return new ResourceResponse();
        }
        #endregion

        // Friendships for User-User friendships
        // Allows an admin to perform full CRUD operations on friendships
        // Allows a user to perform full CRUD operations on their own friendships
        #region /friends Implementation
        [RestMethod("friends", RequestType.Read, true)]
        public ResourceResponse FriendsGet(RequestInfo ri)
        {
            ResourceResponse response = new ResourceResponse();

            // Handle Request for Friend by ID - /friends/{id}
            if (UserSerialized.HasId(ri.QueryOptions))
            {
                int id = int.Parse(ri.QueryOptions[0]);
                FriendshipSerialized requestedFriend = Friendships.GetFriendship(id);

                // Verify that this is an existing friendship
                if (requestedFriend == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // Verify that we have permission to see the list
                if ((!CSContext.Current.User.IsMembershipAdministrator) && (CSContext.Current.User.UserID != requestedFriend.Requestee.Id) && (CSContext.Current.User.UserID != requestedFriend.Requestor.Id))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get user's friends denied.");
                }

                // Verify the request isn't pending
                if (requestedFriend.FriendshipState == Components.FriendshipState.Requested)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                response.Body = requestedFriend;
                return response;
            }

            // Sub of User - /users/{username}/friends
            else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("users"))
            {
                // Get the specified parent user
                RequestInfo userParent = ParseSubRequest(ri);
                User user;
                if (UserSerialized.HasId(userParent.QueryOptions))
                {
                    user = Users.GetUser(int.Parse(userParent.QueryOptions[0]), false);
                }
                else if (UserSerialized.HasKey(userParent.QueryOptions))
                {
                    user = Users.GetUser(userParent.QueryOptions[0]);
                }
                else
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // Verify this is a valid user
                if (user == null || user.UserID <= 0)
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified user does not exist.  Invalid URI.");
                }

                // Verify permission - only valid if they are a membership admin or tyring to delete their own friend requests
                if ((!CSContext.Current.User.IsMembershipAdministrator) && (user.UserID != CSContext.Current.User.UserID))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get user's friends denied.");
                }

                // Handle Request for Friend by ID - /users/{username}/friends/{id}
                if (UserSerialized.HasId(ri.QueryOptions))
                {
                    int id = int.Parse(ri.QueryOptions[0]);
                    FriendshipSerialized requestedFriend = Friendships.GetFriendship(id);

                    // Verify that this is an existing friendship
                    if (requestedFriend == null)
                    {
                        return RequestHandler.ErrorObjectNotFound;
                    }
                    response.Body = requestedFriend;
                }

                // Handle Request for Friends with Query Options
                else
                {
                    response.Body = Friendships.GetFriendships(user, ri.QueryOptions);
                }
                return response;
            }
            else
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Unable to process request");
            }
        }

        [RestMethod("friends", RequestType.Create, true)]
        public ResourceResponse FriendsPost(RequestInfo ri)
        {
            // PUT is used to accept a friend request completing the friend relationship
            if (UserSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

			// See if a parent user was provided
			string name = string.Empty;
			User user;
			RequestInfo userParent = ParseSubRequest(ri);
			if (UserSerialized.HasId(userParent.QueryOptions))
			{
				user = Users.GetUser(int.Parse(userParent.QueryOptions[0]), false);
				name = userParent.QueryOptions[0];
			}
			else if (UserSerialized.HasKey(userParent.QueryOptions))
			{
				user = Users.GetUser(userParent.QueryOptions[0]);
				name = userParent.QueryOptions[0];
			}				
			else
			{
				user = null;
			}

			// If a parent user was specified, verify it matches the enclosed user ID
			CSContext context = CSContext.Current;
			FriendshipSerialized friendCreate = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(FriendshipSerialized)) as FriendshipSerialized;
			if (friendCreate == null)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid friendship.");
			}
			if (user != null)
			{
				if (user.UserID != friendCreate.Requestee.Id)
				{
					return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Requestee does not match the specified User");
				}
			}
			else
			{
				name = friendCreate.Requestee.Name;
			}

			int userId = GetUserId(name, friendCreate.Requestee.Id);
			if (userId < 1)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "User not found");
			}
			user = Users.GetUser(userId, false);

			// Verify permission - only valid if they are a membership admin or tyring to send their own friend requests
			if ((!context.User.IsMembershipAdministrator) && (context.User.UserID != friendCreate.Requestor.Id))
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to update user friends denied.");
			}
			
			// Request the Friendship
            if (user == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Requestee not found in this system");
            }

            // As an Admin we can create pending or approved states
            // Otherwise we are required to start as a normal friend request
            if (CSContext.Current.User.IsMembershipAdministrator)
            {
                Components.Friendships.InsertFriendship(user.UserID, friendCreate.Requestor.Id, friendCreate.RequestMessage, friendCreate.FriendshipState);
            }
            else
            {
                Components.Friendships.RequestFriendship(user.UserID, friendCreate.Requestor.Id, friendCreate.RequestMessage);
            }

			// Send the new Friendship to the user
			ResourceResponse response = new ResourceResponse();
			response.StatusCode = HttpStatusCode.Created;
			response.Body = Friendships.GetFriendship(Components.Friendships.GetFriendship(user.UserID, friendCreate.Requestor.Id));
			return response;
		}

        [RestMethod("friends", RequestType.Update, true)]
        public ResourceResponse FriendsPut(RequestInfo ri)
        {
            // POST is used to create friend requests - there is no "editing" of relationships, if the type is changing you must DELETE and POST to create it again
            if (!UserSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPostToCreate;
            }

            // Deserialize the incoming FriendshipSerialized
            FriendshipSerialized friendUpdate = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(FriendshipSerialized)) as FriendshipSerialized;
            if (friendUpdate == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid friendship.");
            }

            // Find the friendship being referenced by the URI
            int friendId = int.Parse(ri.QueryOptions[0]);
            Friendship friendship = Components.Friendships.GetFriendship(friendId);

            // Verify that this is an existing friendship, and verify permissions - only valid if they are a membership admin or tyring to delete their own friend requests
            if (friendship == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }
            if ((!CSContext.Current.User.IsMembershipAdministrator) && (CSContext.Current.User.UserID != friendship.RequesteeID) && (CSContext.Current.User.UserID != friendship.RequestorID))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to update user's friends denied.");
            }

            // Set the state of the friend request
            if (friendship.FriendshipState != (Components.FriendshipState)friendUpdate.FriendshipState)
            {
                switch (friendUpdate.FriendshipState)
                {
                    // Accept the friend request
                    case Components.FriendshipState.Accepted:
                        // Verify permission - only valid if they are a membership admin or tyring to delete their own friend requests
                        if ((CSContext.Current.User.UserID == friendship.RequestorID) && (!CSContext.Current.User.IsMembershipAdministrator))
                        {
                            return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to approve the friendship denied.  The requestee must approve the friendship.");
                        }
                        Components.Friendships.ApproveFriendship(friendship.RequestorID, friendship.RequesteeID);
                        break;

                    // Break the friend request
                    case Components.FriendshipState.Broken:
                        // Delete the request
                        Components.Friendships.DeleteFriendship(friendship);
                        break;
                }
            }

            // Send the updated friendship to the user
            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.OK;
            response.Body = Friendships.GetFriendship(Components.Friendships.GetFriendship(friendship.RequesteeID, friendship.RequestorID));
            return response;

        }

        [RestMethod("friends", RequestType.Delete, true)]
        public ResourceResponse FriendsDelete(RequestInfo ri)
        {
            // This is used to delete friend requests - there is no "editing" of relationships, if the type is changing you must DELETE and POST to create it again
            if (!UserSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }

            // Find the friendship being referenced by the URI
            int friendId = int.Parse(ri.QueryOptions[0]);
            Friendship friendship = Components.Friendships.GetFriendship(friendId);

            // Verify that this is an existing friendship, and verify permissions - only valid if they are a membership admin or tyring to delete their own friend requests
            if (friendship == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }
            if ((!CSContext.Current.User.IsMembershipAdministrator) && (CSContext.Current.User.UserID != friendship.RequesteeID) && (CSContext.Current.User.UserID != friendship.RequestorID))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to update user's friends denied.");
            }

            // Delete the friendship relationship
            Components.Friendships.DeleteFriendship(friendship);

            return new ResourceResponse();
        }
        #endregion

        // Membership Settings
        #region /settings Implementation

        [RestMethod("settings", RequestType.Read, true)]
        public virtual ResourceResponse SettingsGet(RequestInfo ri)
        {
            // Validate Edit Permissions
            if (!CSContext.Current.User.IsMembershipAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get membership settings denied.");
            }

            ResourceResponse response = new ResourceResponse();
            response.Body = UsersFactory.GetMembershipSettings(CSContext.Current.SiteSettings);
            return response;
        }

        [RestMethod("settings", RequestType.Create | RequestType.Update, true)]
        public virtual ResourceResponse SettingsPost(RequestInfo ri)
        {
            // Basic validity test - is this a MembershipSettingsSerialized object
            MembershipSettingsSerialized settingsPost = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(MembershipSettingsSerialized)) as MembershipSettingsSerialized;
            if (settingsPost == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid membership settings.");
            }

            // Validate Permissions
            if (!CSContext.Current.User.IsMembershipAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get membership settings denied.");
            }

            // Populate the site settings with the posted settings
            SiteSettings settings = CSContext.Current.SiteSettings;
            settings = UsersFactory.PopulateSiteSettingsFromMembershipSettings(settings, settingsPost);

            // Save the site settings
            SiteSettingsManager.Save(settings);
            settings = SiteSettingsManager.GetSiteSettings(settings.ApplicationName, true);
            CSContext.Current.SiteSettings = settings;
            settingsPost = UsersFactory.GetMembershipSettings(settings);

            ResourceResponse response = new ResourceResponse();
            response.Body = settingsPost;
            return response;
        }

        #endregion

        // Conversations
        #region /conversations Implementation

        [RestMethod("conversations", RequestType.Read, true)]
        public ResourceResponse ConversationsGet(RequestInfo ri)
        {
            ResourceResponse response = new ResourceResponse();

            // Retrieve a specific conversation by ID, /conversations/{id}
            if (ConversationSerialized.HasId(ri.QueryOptions))
            {
                Conversation conversation = Messaging.GetConversation(new Guid(ri.QueryOptions[0]));
                if (!Conversations.IsMember(conversation))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not a member of this conversation");
                }
                response.Body = Conversations.GetConversation(conversation);
                return response;
            }
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("users"))
            {
                // Retrieve a specific user to list conversations for
                RequestInfo sub = ParseSubRequest(ri);
                User user;
                if (UserSerialized.HasId(sub.QueryOptions))
                {
                    user = Users.GetUser(int.Parse(sub.QueryOptions[0]), false);
                }
                else if (UserSerialized.HasKey(sub.QueryOptions))
                {
                    user = Users.GetUser(sub.QueryOptions[0]);
                }
                else
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // Verify this is a valid user
                if (user == null || user.UserID <= 0)
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified user does not exist.  Invalid URI.");
                }

                // Verify permission - only valid if they are a membership admin or tyring to get their own activity messages
                if (user.UserID != CSContext.Current.User.UserID)
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to retrieve this user's conversations");
                }

                // Return requested user messages
                response.Body = Conversations.GetConversations(user, ri.QueryOptions);
                return response;
            }

            return RequestHandler.ErrorObjectNotFound;
        }

        [RestMethod("conversations", RequestType.Create, true)]
        public ResourceResponse ConversationsPost(RequestInfo ri)
        {
            // PUT is used to update conversations
            if (ConversationSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            // Create conversation for all of the given participants

            ArrayList participants = new ArrayList();

            // Add any participants specified in the URI /users/{userNameList}/conversations
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("users"))
            {
                RequestInfo sub = ParseSubRequest(ri);

                // Comma seperated list of names in the URI
                if (sub.QueryOptions[0].Length > 0)
                {
                    string[] userList = sub.QueryOptions[0].Split(',');
                    foreach (string who in userList)
                    {
                        User user = null;
                        if (Globals.SafeInt(who, -1) > 0)
                        {
                            user = Users.GetUser(int.Parse(who), false);
                        }
                        else
                        {
                            user = Users.GetUser(who);
                        }

                        if (user != null && !user.IsAnonymous)
                        {
                            participants.Add(user.UserID);
                        }
                        else
                        {
                            return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "One or more participents could not be found, invalid URI.");
                        }
                    }
                }
            }
            if (participants.Count == 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "One or more participents could not be found, invalid URI.");
            }

            ConversationMessageSerialized messagePosted = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(ConversationMessageSerialized)) as ConversationMessageSerialized;
            if (messagePosted == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid message.");
            }
            
            ConversationMessage message = (ConversationMessage)MessagesFactory.PopulateMessageBasefromMessage(new ConversationMessage(), messagePosted);
            
            Conversation conversation = Messaging.StartConversation(message, (int[])participants.ToArray(typeof(int)));
            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.Created;
            response.NewLocation = this.urls.UserConversationUrl(conversation.Id);
            response.Body = Conversations.GetConversation(conversation);
            return response;
        }

        #endregion

        // Messages (conversations, comments, announcements)
        #region /messages & /activitymessages Implementation

        [RestMethod("comments", RequestType.Read)]
        [RestMethod("messages", RequestType.Read, true)]
        [RestMethod("activitymessages", RequestType.Read, true)]
        [RestMethod("announcements", RequestType.Read)]
        public ResourceResponse MessagesGet(RequestInfo ri)
        {
            ResourceResponse response = new ResourceResponse();

            // Retrieve a specific message, /(messages|comments|activitymessages|announcements)/{id}
            if (MessageSerialized.HasId(ri.QueryOptions))
            {
                Guid id = new Guid(ri.QueryOptions[0]);
                MessageBase message = null;
                switch (ri.Method)
                {
                    case "messages":
                        message = Messaging.GetConversationMessage(id);
                        break;
                    case "comments":
                    case "announcements":
                        message = Messaging.GetProfileMessage(id);
                        break;
                    case "activitymessages":
                        message = Messaging.GetActivityMessage(id);
                        break;
                }
                if (message == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // Verify that they are a member of the conversation specified
                if (ri.Method == "messages")
                {
                    Conversation conversation = Messaging.GetConversation((ConversationMessage)message);
                    if (!Conversations.IsMember(conversation))
                    {
                        return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not a member of this conversation");
                    }
                }

                // Verify that this is a published ActivityMessage
                if (ri.Method == "activitymessages")
                {
                    ActivityMessage amsg = (ActivityMessage)message;
                    User user = CSContext.Current.User;
                    if ((amsg.Author.UserID != user.UserID) && (!user.IsMembershipAdministrator) && !Components.Friendships.IsFriend(amsg.Author.UserID, user.UserID))
                    {
                        return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get user's activity message denied.");
                    }
                }

                switch (ri.Method)
                {
                    case "messages":
                        response.Body = MessagesFactory.GetConversationMessage(message);
                        break;
                    case "announcements":
                        response.Body = MessagesFactory.GetProfileAnnouncement(message);
                        break;
                    case "comments":
                        response.Body = MessagesFactory.GetProfileComment(message);
                        break;
                    case "activitymessages":
                        response.Body = MessagesFactory.GetActivityMessage(message);
                        break;
                }
                return response;
            }

            // Retrieve a the messages in a conversation, /conversations/{id}/messages
            if ((ri.Method == "messages") && ri.PreConditions.Count > 0 && ri.PreConditions.Contains("conversations"))
            {
                RequestInfo convRi = ParseSubRequest(ri);
                Conversation conv = null;
                if (ConversationSerialized.HasId(convRi.QueryOptions))
                {
                    conv = Messaging.GetConversation(new Guid(convRi.QueryOptions[0]));
                }
                if (conv == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // Verify permission
                if (!Conversations.IsMember(conv))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not a member of this conversation");
                }

                // Return conversation messages
                response.Body = MessagesFactory.GetConversationMessages(conv, ri.QueryOptions);
                return response;
            }

            // Retrieve all the published ActivityMessages for a user's friends, /users/{id}/friends/activitymessages
            if ((ri.Method == "activitymessages") && ri.PreConditions.Count > 0 && ri.PreConditions.Contains("users") && ri.PreConditions.Contains("friends"))
            {
                // All the activities for friends in which I am a participant
                RequestInfo friends = ParseSubRequest(ri);
                RequestInfo parent = ParseSubRequest(friends);
                User user;
                if (UserSerialized.HasId(parent.QueryOptions))
                {
                    user = Users.GetUser(int.Parse(parent.QueryOptions[0]), false);
                }
                else if (UserSerialized.HasKey(parent.QueryOptions))
                {
                    user = Users.GetUser(parent.QueryOptions[0]);
                }
                else
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // Verify this is a valid user
                if (user == null || user.UserID <= 0)
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified user does not exist.  Invalid URI.");
                }

                // Only true for me - Verify permission - only valid if they are a membership admin or tyring to get their own activity messages
                User current = CSContext.Current.User;
                if ((user.UserID != current.UserID) && (!current.IsMembershipAdministrator))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get user's friends activity messages denied.");
                }

                // Return requested user comments
                response.Body = MessagesFactory.GetActivityMessagesForFriends(user, ri.QueryOptions);
                return response;
            }

            // Sub of User - /users/{username}/(comments|announcements|activitymessages)
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("users"))
            {
                // Get the specified parent user
                RequestInfo userParent = ParseSubRequest(ri);
                User user;
                if (UserSerialized.HasId(userParent.QueryOptions))
                {
                    user = Users.GetUser(int.Parse(userParent.QueryOptions[0]), false);
                }
                else if (UserSerialized.HasKey(userParent.QueryOptions))
                {
                    user = Users.GetUser(userParent.QueryOptions[0]);
                }
                else
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // Verify this is a valid user
                if (user == null || user.UserID <= 0)
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified user does not exist.  Invalid URI.");
                }

                // Verify permission - only for activity messages do we have to be a member of the user
                if (ri.Method == "announcements")
                {
                    response.Body = MessagesFactory.GetAnnouncements(user, ri.QueryOptions);
                }
                if (ri.Method == "comments")
                {
                    response.Body = MessagesFactory.GetComments(user, ri.QueryOptions);
                }
                if (ri.Method == "activitymessages")
                {
                    User current = CSContext.Current.User;
                    if ((user.UserID != current.UserID) && (!current.IsMembershipAdministrator) && !Components.Friendships.IsFriend(user.UserID, current.UserID))
                    {
                        return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "Permission to get user's activity messages denied.");
                    }
                    response.Body = MessagesFactory.GetActivityMessages(user, ri.QueryOptions);
                }

                // Return requested user messages
                return response;
            }

            // /comments/GetProfileComments? Handle the anonymous retrieval of all profile comments
            if (ri.Method == "comments" && ri.QueryOptions.Count > 0)
            {
                try
                {
                    response.Body = MessagesFactory.GetComments(ri.QueryOptions);
                }
                catch (Exception ex)
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Error trying to query profile comments: " + ex.Message);
                }
                return response;
            }

            return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Unable to process request");

        }

        [RestMethod("messages", RequestType.Create, true)]
        public ResourceResponse MessagesPost(RequestInfo ri)
        {
            // PUT if updating
            if (MessageSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            // Create post to /conversations/{id}/messages
            if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("conversations"))
            {
                // Get the specified conversation
                RequestInfo subRi = ParseSubRequest(ri);
                Conversation conv = null;
                if (ConversationSerialized.HasId(subRi.QueryOptions))
                {
                    conv = Messaging.GetConversation(new Guid(subRi.QueryOptions[0]));
                }
                if (conv == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // Verify this person is allowed to participate
                if (!Conversations.IsMember(conv))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not a member of this conversation");
                }

                // Now create the object
                ConversationMessageSerialized posted = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(ConversationMessageSerialized)) as ConversationMessageSerialized;
                if (posted == null)
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid message.");
                }
                ConversationMessage message = (ConversationMessage)MessagesFactory.PopulateMessageBasefromMessage(new ConversationMessage(), posted);
                conv = Messaging.ReplyToConversation(message, conv);

                ResourceResponse response = new ResourceResponse();
                response.StatusCode = HttpStatusCode.Created;
                response.Body = MessagesFactory.GetConversationMessage(conv.LastMessage);
                return response;

            }

            return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to determine the conversation, Invalid URI.");
        }

        // Announcements
        #region /announcements Implementation
        [RestMethod("announcements", RequestType.Create, true)]
        public ResourceResponse ProfileAnnouncementsPost(RequestInfo ri)
        {
            // PUT is used to update announcements
            if (MessageSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            // Create an announcement for the specified User
            User user;
            RequestInfo sub = ParseSubRequest(ri);
            if (UserSerialized.HasId(sub.QueryOptions))
            {
                user = Users.GetUser(int.Parse(sub.QueryOptions[0]), false);
            }
            else if (UserSerialized.HasKey(sub.QueryOptions))
            {
                user = Users.GetUser(sub.QueryOptions[0]);
            }
            else
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to determine the user to retrieve.  Invalid URI.");
            }

            // Verify this is a valid user
            if (user == null || user.UserID <= 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified user does not exist.  Invalid URI.");
            }

            ProfileAnnouncementSerialized message = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(ProfileAnnouncementSerialized)) as ProfileAnnouncementSerialized;
            if (message == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid message.");
            }
            if (message.Id.HasValue)
            {
                return RequestHandler.ErrorPutToUpdate;
            }
            if (message.Author == null)
            {
                message.Author = UsersFactory.GetUserInfo(CSContext.Current.User);
            }

            // Verify the author matches the current user
            if (user.UserID != message.Author.Id)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Announcements can only be created by the current user for their own profile");
            }
            if (message.Author.Id != CSContext.Current.User.UserID)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Messages must use the current user for the author.");
            }


            ProfileMessage pm = new ProfileMessage();
            pm = (ProfileMessage)MessagesFactory.PopulateMessageBasefromMessage(pm, message);
            pm.PublishTo(user);

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.Created;
            response.Body = MessagesFactory.GetProfileAnnouncement(pm);
            return response;
        }
        #endregion

        // Comments
        #region /comments Implementation
        [RestMethod("comments", RequestType.Create, true)]
        public ResourceResponse ProfileCommentsPost(RequestInfo ri)
        {
            // PUT is used to update comments
            if (MessageSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            // Create an comment for the specified User
            User user;
            RequestInfo sub = ParseSubRequest(ri);
            if (UserSerialized.HasId(sub.QueryOptions))
            {
                user = Users.GetUser(int.Parse(sub.QueryOptions[0]), false);
            }
            else if (UserSerialized.HasKey(sub.QueryOptions))
            {
                user = Users.GetUser(sub.QueryOptions[0]);
            }
            else
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to determine the user to retrieve.  Invalid URI.");
            }

            // Verify this is a valid user
            if (user == null || user.UserID <= 0)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified user does not exist.  Invalid URI.");
            }

            ProfileCommentSerialized message = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(ProfileCommentSerialized)) as ProfileCommentSerialized;
            if (message == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid message.");
            }
            if (message.Id.HasValue)
            {
                return RequestHandler.ErrorPutToUpdate;
            }
            if (message.Author == null)
            {
                message.Author = UsersFactory.GetUserInfo(CSContext.Current.User);
            }

            // Verify the author matches the current user
            if (user.UserID == message.Author.Id)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Comments cannot be created by the current user for their own profile");
            }
            if (message.Author.Id != CSContext.Current.User.UserID)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Messages must use the current user for the author.");
            }

            ProfileMessage pm = new ProfileMessage();
            pm = (ProfileMessage)MessagesFactory.PopulateMessageBasefromMessage(pm, message);
            pm.PublishTo(user);

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.Created;
            response.Body = MessagesFactory.GetProfileComment(pm);
            return response;
        }
        #endregion

        // ActivityMessages
        #region /activitymessages Implementation
        [RestMethod("activitymessages", RequestType.Create, true)]
        public ResourceResponse ActivityMessagesPost(RequestInfo ri)
        {
            // PUT if updating
            if (MessageSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPutToUpdate;
            }

            // Create an activity message for this specified user, this can be generated for "others" only via anonymous actions
            User user;
			RequestInfo sub = ParseSubRequest(ri);
			if (UserSerialized.HasId(sub.QueryOptions))
			{
				user = Users.GetUser(int.Parse(sub.QueryOptions[0]), false);
			}
			else if (UserSerialized.HasKey(sub.QueryOptions))
			{
				user = Users.GetUser(sub.QueryOptions[0]);
			}
			else
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to determine the user to retrieve.  Invalid URI.");
			}

			if (user == null || user.UserID <= 0)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified user does not exist.  Invalid URI.");
			}

            ActivityMessageSerialized message = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(ActivityMessageSerialized)) as ActivityMessageSerialized;
            if (message == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid message.");
            }
            if (message.Id.HasValue)
            {
                return RequestHandler.ErrorPutToUpdate;
            }
            if (!CSContext.Current.User.IsAdministrator)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Activity Messages can only be created by a system administrator");
            }
            if (message.Author == null)
            {
                message.Author = UsersFactory.GetUserInfo(user);
            }
            if (message.Author.Id != user.UserID)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "The author of the activity message does not match the current user specified in the Url; Invalid Uri");
            }

            // Pretty neat - this will log the activity and respect privacy settings
            ActivityMessage activity = new ActivityMessage();
            activity = MessagesFactory.PopulateActivityMessagefromMessage(activity, message);
            if (!string.IsNullOrEmpty(activity.Subject))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Activity Messages dont support the Message Subject property, it must be null or empty");
            }
            activity.LogActivity();

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.Created;
            response.Body = MessagesFactory.GetActivityMessage(activity);
            return response;
        }

        #endregion

        [RestMethod("announcements", RequestType.Update, true)]
        public ResourceResponse MessagesPut(RequestInfo ri)
        {
            // POST if making it new
            if (!MessageSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorPostToCreate;
            }

            ProfileMessage message = Messaging.GetProfileAnnouncement(new Guid(ri.QueryOptions[0]));
            if (message == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            ProfileAnnouncementSerialized messagePosted = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(ProfileAnnouncementSerialized)) as ProfileAnnouncementSerialized;
            if (messagePosted == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.BadRequest, "The enclosed object is not a valid message.");
            }
            if (messagePosted.Author == null)
            {
                messagePosted.Author = UsersFactory.GetUserInfo(CSContext.Current.User);
            }
            if (messagePosted.Author.Id != CSContext.Current.User.UserID)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Messages must use the current user for the author.");
            }
            if (message.Author.UserID != messagePosted.Author.Id)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "You cannot change the author of an existing message.");
            }

            message = (ProfileMessage)MessagesFactory.PopulateMessageBasefromMessage(message, messagePosted);
            Messaging.UpdateProfileAnnouncement(message);

            ResourceResponse response = new ResourceResponse();
            response.StatusCode = HttpStatusCode.OK;
            response.Body = MessagesFactory.GetProfileAnnouncement(message);
            return response;
        }

        [RestMethod("announcements", RequestType.Delete, true)]
        [RestMethod("comments", RequestType.Delete, true)]
        public ResourceResponse MessagesDelete(RequestInfo ri)
        {
            if (!MessageSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }

            Guid id = new Guid(ri.QueryOptions[0]);
            ProfileMessage message = null;
            if (ri.Method == "announcements")
            {
                message = Messaging.GetProfileAnnouncement(id);
            }
            else if (ri.Method == "comments")
            {
                message = Messaging.GetProfileMessage(id);
            }
            if (message == null)
            {
                return RequestHandler.ErrorObjectNotFound;
            }
            
            // Verify Permissions
            if ((!CSContext.Current.User.IsMembershipAdministrator) && (message.Author.UserID != CSContext.Current.User.UserID))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "You are not authorized to delete this message.");
            }
            
            if (ri.Method == "announcements")
            {
                Messaging.DeleteProfileAnnouncement(id);
            }
            else if (ri.Method == "comments")
            {
                Messaging.DeleteProfileComment(id, CSContext.Current.User.UserID);
            }
            
            return new ResourceResponse();
        }
        #endregion

        // Conversation Participants
        #region /conversations/{id}/participants Implementation
        [RestMethod("participants", RequestType.Read, true)]
        public ResourceResponse ConversationParticipantsGet(RequestInfo ri)
        {
            ResourceResponse response = new ResourceResponse();
            Conversation conversation = GetConversation(ri);
            if (conversation == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified conversation could not be found, Invalid Uri.");
            }

            // Verify this person has access to the conversation
            if (!Conversations.IsMember(conversation))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not a member of this conversation");
            }

            // Either Retrieve a specific User ID
            if (UserSerialized.HasId(ri.QueryOptions))
            {
                User user = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
                if (user == null || !Conversations.IsMember(conversation, user))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified participant could not be found, Invalid Uri.");
                }
                response.Body = UsersFactory.GetUserInfo(user);
                return response;
            }

            // Or return the current list of participants
            response.Body = Conversations.GetConversationParticipants(conversation, new ParticipantListSerialized());
            return response;
        }

        [RestMethod("participants", RequestType.Delete, true)]
        public ResourceResponse ConversationsParticipantDelete(RequestInfo ri)
        {
            // Verify the conversation and participants are valid
            Conversation conversation = GetConversation(ri);
            if (conversation == null)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified conversation could not be found, Invalid Uri.");
            }

            // Verify this person has access to the conversation
            if (!Conversations.IsMember(conversation))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not a member of this conversation");
            }

            // Have optional ID in the Url
            if (!UserSerialized.HasId(ri.QueryOptions))
            {
                return RequestHandler.ErrorDeleteWithoutID;
            }
            User user = Users.GetUser(int.Parse(ri.QueryOptions[0]), false);
            if (user == null || !Conversations.IsMember(conversation, user))
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified participant could not be found, Invalid Uri.");
            }

            // Verify the user is leaving themselves only
            User current = CSContext.Current.User;
            if (current.UserID != user.UserID)
            {
                return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "You may only delete yourself from the current message.");
            }
            conversation.RemoveParticipant(user);
            return new ResourceResponse();

        }

        #endregion

        #region Overrides

        // Support help for the resource
		/// <summary>
		/// Writes the standardized Help text to the user.
		/// </summary>
		/// <param name="context">HTTP Context contains the full HTTP Request and Response for this request.</param>
		protected override string WriteHelp(HttpContext context)
		{
		    return "<h1>Welcome to the User Rest API</h1>";
		}

		#endregion

		#region ExtendedAttribute Interface

		/// <summary>
		/// Returns the extended attributes for the user
		/// </summary>
		protected override ExtendedAttributePermission GetExtendedAttributeObject(RequestInfo ri, out Components.ExtendedAttributes eaobj)
		{
			User user = null;
			ExtendedAttributePermission permission = ExtendedAttributePermission.None;
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("users"))
			{
				// Get Specifed User
				RequestInfo sub = ParseSubRequest(ri);

				if (UserSerialized.HasId(sub.QueryOptions))
				{
					user = Users.GetUser(int.Parse(sub.QueryOptions[0]), false);
				}
				else if (UserSerialized.HasKey(sub.QueryOptions))
				{
					user = Users.GetUser(sub.QueryOptions[0]);
				}

                if (user != null && CSContext.Current.User.IsMembershipAdministrator)
				{
                    permission = ExtendedAttributePermission.Write;
				}
			}
			eaobj = user;
			return permission;
		}

		/// <summary>
		/// Return the service url for the extended attribute (if it's new we don't know the object so we lookup on keys for verbose URI)
		/// </summary>
		protected override string GetExtendedAttributeUrl(Components.ExtendedAttributes eaobj, string key)
		{
            User user = eaobj as User;
            if (user != null)
            {
                return urls.UserAttributeUrl(user.UserID, key);
            }
            return null;
		}

		/// <summary>
		/// Save Wrapper for the user
		/// </summary>
		protected override void SaveExtendedAttribute(Components.ExtendedAttributes eaobj)
		{
			User user = eaobj as User;
			if ( user != null )
			{
				Users.UpdateUser(user);
			}
		}

		#endregion

		#region File Interface

		/// <summary>
		/// Returns the parent object for this file
		/// </summary>
		protected override Serialization.Common.FilePermission GetFileParentObject(RequestInfo ri, out Object fileParent)
		{
			User user = null;
            Serialization.Common.FilePermission permission = Serialization.Common.FilePermission.Create;
			if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("users"))
			{
				// Get Specifed User
				RequestInfo sub = ParseSubRequest(ri);

				if (UserSerialized.HasId(sub.QueryOptions))
				{
					user = Users.GetUser(int.Parse(sub.QueryOptions[0]), false);
				}
				else if (UserSerialized.HasKey(sub.QueryOptions))
				{
					user = Users.GetUser(sub.QueryOptions[0]);
				}
			}
            if ((user != null && CSContext.Current.User.UserID == user.UserID) ||
                CSContext.Current.User.IsMembershipAdministrator)
            {
                permission = Serialization.Common.FilePermission.Update;
            }

			fileParent = user;
			return permission;
		}

		/// <summary>
		/// Return the full URL given our internal file url
		/// </summary>
		internal string GetFullAvatarUrl(User csUser)
		{
			return GetFileUrl(null, csUser);
		}

		/// <summary>
		/// Returns the full URL given our internal file Url
		/// </summary>
		protected override string GetFileUrl(RequestInfo ri, Object fileParent)
		{
			User user = (User)fileParent;

			if ( String.IsNullOrEmpty(user.AvatarUrl) )
			{
				return WebHelper.HostPath(CSContext.Current.CurrentUri) + VirtualPathUtility.ToAbsolute("~/utility/anonymous.gif");
			}
			else if ( user.AvatarUrl.StartsWith("http") )
			{
				// A remote path is stored in the database
				return user.AvatarUrl;
			}
			else if( user.AvatarUrl.StartsWith("~") )
			{
				// We are storing a virtual relative path in the database
				return WebHelper.HostPath(CSContext.Current.CurrentUri) + VirtualPathUtility.ToAbsolute(user.AvatarUrl);
			}
			else if ( user.AvatarUrl.StartsWith("users/avatar.aspx") )
			{
				// Fix pre-existing (pre-4.1) avatar URLs to use the new
				// app-relative virtual path
				return WebHelper.HostPath(CSContext.Current.CurrentUri) + VirtualPathUtility.ToAbsolute("~/" + user.AvatarUrl);
			}
			return WebHelper.HostPath(CSContext.Current.CurrentUri) + user.AvatarUrl;
		}

		/// <summary>
		/// Any special validation logic goes here for parents
		/// </summary>
		protected override bool ValidateFileParentObject(RequestInfo ri, Object fileParent, out string message)
		{
			message = String.Empty;

			User user = (User)fileParent;
			if ( CSContext.Current.SiteSettings.EnableAvatars == false )
			{
				message = "Avatars are disabled on this server";
			}
			if ( (CSContext.Current.SiteSettings.EnableRemoteAvatars == false) && IsPostedUrl(ri) )
			{
				message = "Linking to remote avatars is disabled on this server, please upload the file directly";
			}
			if ( user.IsAnonymous)
			{
				message = "Avatars are not supported for the anonymous avatar, please change the file in the theme";
			}
			return message.Length == 0;
		}

		/// <summary>
		/// Any special validation logic goes here for dealing with files being uploaded
		/// </summary>
		protected override bool ValidatePostedFile(RequestInfo ri, Object fileParent, out string message)
		{
			message = String.Empty;

			if (IsPostedUrl(ri))
			{
				string url = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(string)) as string;
				if (!Globals.IsValidHttpUrl(url))
				{
					message = "The avatar url provided does not appear to be valid";
				}
			}
			else
			{
				if ( ri.Context.Request.InputStream.Length <= 0 )
				{
					message = "The posted file appears to be empty";
				}

				if ( ri.Context.Request.Files.Count > 1 )
				{
					message = "Avatars only supports a single file";
				}

				if (ri.Context.Request.Files.Count == 0)
				{
					message = "Cannot find a posted file in the request stream";
				}
			}

			return message.Length == 0;
		}

		/// <summary>
		/// Is there an add new operation required on the file
		/// </summary>
		protected override bool FileExists(RequestInfo ri, Object fileParent)
		{
			User user = (User)fileParent;
			return user.HasAvatar;
		}

		/// <summary>
		/// Handles the actual persistence layer of posting the file to virtual storage
		/// </summary>
		protected override object SaveFile(RequestInfo ri, Object fileParent)
		{
			User user = (User)fileParent;

			// Delete Support
			if (ri.RequestType == RequestType.Delete)
			{
				Avatars.DeleteAvatar(user.UserID);
				user.AvatarUrl = null;
				user.EnableAvatar = false;
				Users.UpdateUser(user);
				return null;
			}

			if (IsPostedUrl(ri))
			{
				user.AvatarUrl = Serialization.Common.Serializer.ConvertToObject(ri.Context.Request.InputStream, typeof(string)) as string;
			}
			else
			{
				user.AvatarUrl = Avatars.UpdateAvatar(user.UserID, ri.Context.Request.Files[0].InputStream);
			}

			user.EnableAvatar = true;
			Users.UpdateUser(user);

			return user;
		}

		/// <summary>
		/// Once the file has been stored we may need to clean up old versions after the next 
		/// module reload so we properly mark these settings as dirty
		/// </summary>
		protected override void ClearFileCache(RequestInfo ri, int sectionId, int postId)
		{
			// Not required, this is stored in the user object and we do that explicitly via the callback
		}

		#endregion

		#region Check Validity to help clients verify they are properly signed

		/// <summary>
		/// Handles the retrieval of /services/admin as a quick way to test if a request is valid, this will help customers quickly 
		/// detect if their OAuth request signing is working.
		/// </summary>
		[RestMethod("keytest", RequestType.Get, true)]
		public virtual ResourceResponse CheckGet(RequestInfo ri)
		{
            ResourceResponse response = new ResourceResponse();
			response.Body = true;
			return response;
		}

		#endregion

		#region Static Helper Methods
		/// <summary>
		/// Given a RequestInfo object and current URI context, if there is a parent QueryOption of conversationid it parses the ID and retrieves the
		/// conversation from the Messaging class
		/// </summary>
		public static Conversation GetConversation(RequestInfo ri)
		{
			Guid id = GetConversationId(ri);

			Conversation conv = null;

			if (id != Guid.Empty)
			{
				conv = Messaging.GetConversation(id);
			}

			return conv;
		}

		/// <summary>
		/// Given a RequestInfo object and current URI context, if there is a parent QueryOption of conversationid it parses and returns the ID
		/// </summary>
		public static Guid GetConversationId(RequestInfo ri)
		{
			return RequestHandler.GetGuid(ri, "conversations");
		}
		#endregion

		/// <summary>
		/// The id of the user a request names: by the id when one is given, else by the name; 0 when no
		/// such user exists.
		/// </summary>
		private static int GetUserId(string name, int userId)
		{
			User user = userId > 0 ? Users.GetUser(userId, false) : (string.IsNullOrEmpty(name) ? null : Users.GetUser(name));
			return user == null ? 0 : user.UserID;
		}

    }
}
