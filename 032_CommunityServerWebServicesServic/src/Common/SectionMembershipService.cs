/*
 * Exposes REST endpoints that list, add, update and remove a section's members, and that invite
 * people to the section by email. Subclasses decide how a request maps to a section and to the
 * caller's permission (GetSection), what URL a member gets, and whether a membership is valid.
 * Each handler calls GetSection first and checks the permission before it checks that the section
 * exists. It then takes the target user from the first query option, as a numeric id or as a key.
 * Write handlers go on to deserialize the XML body, validate it, and save the result through
 * SectionMemberships or UserInvitations.
 */
using System;
using System.IO;
using System.Net;

using CommunityServer.Components;
using CommunityServer.WebServices.Serialization;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Membership;
using CommunityServer.WebServices.Services.Common.Rest;
using CommunityServer.WebServices.Services.Membership;
using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;

using RequestType = CommunityServer.WebServices.Serialization.Common.RequestType;


namespace CommunityServer.WebServices.Services.Common
{
    using MembershipType = CommunityServer.Components.SectionMembershipType;

	public abstract class SectionMembershipService : FileService
	{
        #region Methods: Abstract

        /// <summary>
        /// Returns the caller's permission and sets the section, which may be null. Handlers test
        /// the permission before the section, so a missing section with too little permission gets
        /// 403 Forbidden, not 404 Not Found.
        /// </summary>
        protected abstract
        SectionMembershipPermission
        GetSection( RequestInfo ri, out Section section );


        /// <summary>
        /// The returned URL becomes the member's Endpoint in GET responses only.
        /// </summary>
        protected abstract
        string
        GetSectionMembershipUrl( SectionMembership sm );


        /// <summary>
        /// POST and PUT call this after building the membership and before saving it. A false
        /// result returns a validation error carrying the message.
        /// </summary>
        protected abstract
        bool
        ValidateSectionMembership( RequestInfo ri, SectionMembership sm, out string message );

        #endregion

        #region Methods: Virtual

        /// <summary>
        /// The default check only requires a non-empty email address. For example, an EmailAddress
        /// of "" sets the message and returns false. Overrides can add rules by setting the message
        /// in the same way.
        /// </summary>
        protected virtual
        bool
        ValidateMembershipInvitation( RequestInfo ri, MembershipInvitationSerialized invitation, out string message )
        {
            message = string.Empty;

            if( string.IsNullOrEmpty( invitation.EmailAddress ) )
            {
                message = "The invitation must have an email address.";
            }

            // Validity comes from whether any rule set a message, so an empty message means the
            // invitation passed.
            return ( message.Length == 0 );
        }

        #endregion

        #region Methods: Rest Members

		/// <summary>
		/// Any permission except None may read. If the query options carry a user key or id, one
		/// member is returned; otherwise the whole membership list is returned.
		/// </summary>
		[RestMethod( "members", RequestType.Get )]
		public ResourceResponse SectionMemberGet( RequestInfo ri )
		{
            Section section;
            SectionMembershipPermission permissions = GetSection( ri, out section );


            if( permissions == SectionMembershipPermission.None )
            {
                return RequestHandler.ErrorResponse( HttpStatusCode.Forbidden, "You are not authorized to view this sections membership" );
            }

			if( section == null )
            {
				return RequestHandler.ErrorObjectNotFound;
            }


			ResourceResponse response = new ResourceResponse();

            if( UserInfoSerialized.HasKey( ri.QueryOptions ) || UserInfoSerialized.HasId( ri.QueryOptions ) )
            {
                UserSerialized user;


                // The id check comes first, so when both HasId and HasKey match, QueryOptions[0]
                // is parsed as a number.
                if( UserInfoSerialized.HasId( ri.QueryOptions ) )
                {
                    user = UsersFactory.GetUser( int.Parse( ri.QueryOptions[0] ) );
                }
                else
                {
                    user = UsersFactory.GetUser( ri.QueryOptions[0] );
                }


                if( user == null )
                {
                    return RequestHandler.ErrorObjectNotFound;
                }


                // Linear scan of the section's memberships; the first entry whose UserID matches
                // is returned.
                foreach( SectionMembership sm in section.SectionMembership )
                {
                    if( sm.UserID == user.Id )
                    {
                        response.Body = GetSectionMembership( sm, GetSectionMembershipUrl( sm ) );
                        return response;
                    }
                }

                // The user exists but has no membership here, so this 404 carries its own message,
                // unlike the plain not-found for an unknown user.
                return RequestHandler.ErrorResponse( HttpStatusCode.NotFound, "The specified user is not a section member, invalid Uri" );
            }


            // With no user in the query, every membership is serialized with its subclass-supplied
            // URL.
            MembershipListSerialized m = new MembershipListSerialized();

            foreach( SectionMembership sm in section.SectionMembership )
            {
                m.Add( GetSectionMembership( sm, GetSectionMembershipUrl( sm ) ) );
            }

            response.Body = m;

			return response;
		}


		/// <summary>
		/// Only Admin callers may add a member, and only for a user who is not already a member; an
		/// existing member gets ErrorPutToUpdate. The XML content-type check runs before any
		/// section lookup.
		/// </summary>
		[RestMethod( "members", RequestType.Post, true )]
		public ResourceResponse SectionMemberPost( RequestInfo ri )
		{
			if( !RequestHandler.HasXmlDocType( ri ) )
			{
				return RequestHandler.ErrorXmlDocType;
			}


            Section section;
            SectionMembershipPermission permissions = GetSection( ri, out section );


			if( permissions != SectionMembershipPermission.Admin )
			{
				return RequestHandler.ErrorResponse( HttpStatusCode.Forbidden, "You are not authorized to edit section members" );
			}

			if( section == null )
			{
				return RequestHandler.ErrorObjectNotFound;
			}


            UserSerialized user;

            // Unlike GET, there is no HasKey test here: any QueryOptions[0] that is not an id is
            // treated as a user key.
            if( UserInfoSerialized.HasId( ri.QueryOptions ) )
            {
                user = UsersFactory.GetUser( int.Parse( ri.QueryOptions[0] ) );
            }
            else
            {
                user = UsersFactory.GetUser( ri.QueryOptions[0] );
            }


            if( user == null )
			{
				return RequestHandler.ErrorObjectNotFound;
			}


			foreach( SectionMembership sm in section.SectionMembership )
			{
				if( sm.UserID == user.Id )
				{
					return RequestHandler.ErrorPutToUpdate;
				}
			}


            object o;

            // The body holds only a membership type value, not a full member record; user and
            // section come from the URL and GetSection.
            if( !Serializer.TryConvertToObject( ri.Context.Request.InputStream, typeof( MembershipType ), out o ) )
            {
                return RequestHandler.ErrorDeserializing( typeof( MembershipType ) );
            }

            MembershipType serialized = (MembershipType) o;


            // The record combines the section's id and application type, the resolved user's id
            // and the requested type.
            SectionMembership membership = new SectionMembership( section.SectionID, user.Id, section.ApplicationType, serialized );


            string message;

            if( !ValidateSectionMembership( ri, membership, out message ) )
            {
                return RequestHandler.ErrorValidating( message );
            }


            // Saved only after validation passes. The response is 201 Created, and its body uses
            // the one-argument overload, so Endpoint is empty.
            SectionMemberships.Add( membership );

			ResourceResponse response = new ResourceResponse();

			response.StatusCode = HttpStatusCode.Created;
			response.Body = GetSectionMembership( membership );

			return response;
		}


		/// <summary>
		/// Mirror of POST for an existing member: a user without a membership gets
		/// ErrorPostToCreate instead.
		/// </summary>
		[RestMethod( "members", RequestType.Put, true )]
		public ResourceResponse SectionMemberPut( RequestInfo ri )
		{
			if( !RequestHandler.HasXmlDocType( ri ) )
			{
				return RequestHandler.ErrorXmlDocType;
			}


            Section section;
            SectionMembershipPermission permissions = GetSection( ri, out section );


            if( permissions != SectionMembershipPermission.Admin )
            {
				return RequestHandler.ErrorResponse( HttpStatusCode.Forbidden, "You are not authorized to edit section members" );
            }

			if( section == null )
            {
				return RequestHandler.ErrorObjectNotFound;
            }


            UserSerialized user;

            if( UserInfoSerialized.HasId( ri.QueryOptions ) )
            {
                user = UsersFactory.GetUser( int.Parse( ri.QueryOptions[0] ) );
            }
            else
            {
                user = UsersFactory.GetUser( ri.QueryOptions[0] );
            }


            if( user == null )
            {
                return RequestHandler.ErrorObjectNotFound;
            }

            
            // Only checks that a membership exists. The found record is not reused; a freshly
            // built SectionMembership is passed to Update.
            bool foundUser = false;

            foreach( SectionMembership sm in section.SectionMembership )
			{
				if( sm.UserID == user.Id )
				{
					foundUser = true;
					break;
				}
			}

			if( !foundUser )
			{
				return RequestHandler.ErrorPostToCreate;
			}


            object o;

            if( !Serializer.TryConvertToObject( ri.Context.Request.InputStream, typeof( MembershipType ), out o ) )
            {
                return RequestHandler.ErrorDeserializing( typeof( MembershipType ) );
            }

            MembershipType serialized = (MembershipType) o;


            SectionMembership membership = new SectionMembership( section.SectionID, user.Id, section.ApplicationType, serialized );


            string message;

            if( !ValidateSectionMembership( ri, membership, out message ) )
            {
                return RequestHandler.ErrorValidating( message );
            }


            SectionMemberships.Update( membership );

			ResourceResponse response = new ResourceResponse();

			response.Body = GetSectionMembership( membership );

			return response;
		}


		/// <summary>
		/// No body is read, so there is no XML content-type check. A known user who is not a member
		/// gets 404.
		/// </summary>
		[RestMethod( "members", RequestType.Delete, true )]
		public ResourceResponse SectionMembersDelete( RequestInfo ri )
		{
            Section section;
            SectionMembershipPermission permissions = GetSection( ri, out section );


			if( permissions != SectionMembershipPermission.Admin )
			{
				return RequestHandler.ErrorResponse( HttpStatusCode.Forbidden, "You are not authorized to edit section members" );
			}

			if( section == null )
			{
				return RequestHandler.ErrorObjectNotFound;
			}


            UserSerialized user;

            if( UserInfoSerialized.HasId( ri.QueryOptions ) )
            {
                user = UsersFactory.GetUser( int.Parse( ri.QueryOptions[0] ) );
            }
            else
            {
                user = UsersFactory.GetUser( ri.QueryOptions[0] );
            }


            if( user == null )
			{
				return RequestHandler.ErrorObjectNotFound;
			}


			// Keeps the stored membership object, because DeleteSectionMembership takes the
			// existing record rather than a rebuilt one.
			SectionMembership current = null;

			foreach( SectionMembership sm in section.SectionMembership )
			{
				if( sm.UserID == user.Id )
				{
					current = sm;
					break;
				}
			}


			if( current == null )
			{
				return RequestHandler.ErrorObjectNotFound;
			}
            

			SectionMemberships.DeleteSectionMembership( current );

			ResourceResponse response = new ResourceResponse();

			response.StatusCode = HttpStatusCode.OK;

			return response;
		}

		#endregion

        #region Methods: Rest Invitation

        /// <summary>
        /// Admin-only. Deserializes the invitation, validates it with the overridable
        /// ValidateMembershipInvitation, and records it with the current user as inviter and the
        /// local time as invitation date.
        /// </summary>
        [RestMethod( "invite", RequestType.Post, true )]
        public ResourceResponse InvitationPost( RequestInfo ri )
        {
			if( !RequestHandler.HasXmlDocType( ri ) )
			{
				return RequestHandler.ErrorXmlDocType;
			}


            Section section;
            SectionMembershipPermission permissions = GetSection( ri, out section );

			if( permissions != SectionMembershipPermission.Admin )
			{
				return RequestHandler.ErrorResponse( HttpStatusCode.Forbidden, "You are not authorized to invite users to this section" );
			}

			if( section == null )
			{
				return RequestHandler.ErrorObjectNotFound;
			}


            object o;

            if( !Serializer.TryConvertToObject( ri.Context.Request.InputStream, typeof( MembershipInvitationSerialized ), out o ) )
            {
                return RequestHandler.ErrorDeserializing( typeof( MembershipInvitationSerialized ) );
            }

            MembershipInvitationSerialized invitationData = (MembershipInvitationSerialized) o;


            string message;

            if( !ValidateMembershipInvitation( ri, invitationData, out message ) )
            {
                return RequestHandler.ErrorValidating( message );
            }


            UserInvitation invitation = new UserInvitation();

            invitation.Email = invitationData.EmailAddress;
			invitation.SectionID = section.SectionID;
			invitation.DateInvited = DateTime.Now;
			invitation.UserID = CSContext.Current.User.UserID;
			invitation.Message = invitationData.Message;

            // A missing or zero Type falls back to Member. For example, a body with no Type
            // element stores SectionMembershipType.Member.
            if( invitationData.Type.HasValue && invitationData.Type.Value != 0 )
            {
                invitation.SectionMembershipType = invitationData.Type.Value;
            }
            else
            {
                invitation.SectionMembershipType = SectionMembershipType.Member;
            }

            
            UserInvitations.Create( invitation );


			ResourceResponse response = new ResourceResponse();

			response.StatusCode = HttpStatusCode.Created;
			// Echoes the deserialized request body, not the stored invitation, so the defaulted
			// membership type is not reflected in the response.
			response.Body = invitationData;

			return response;
        }

        #endregion

        #region Methods: Static

		/// <summary>
		/// Builds the member view from the user's info plus the membership type and date added,
		/// with an empty Endpoint. POST and PUT responses use it.
		/// </summary>
		public static MemberSerialized GetSectionMembership( SectionMembership sm )
		{
			MemberSerialized member = (MemberSerialized)UsersFactory.GetUserInfo( sm.User, new MemberSerialized() );

			member.Type = sm.MembershipType;
			member.DateAdded = sm.DateAdded;
            member.Endpoint = string.Empty;

			return member;
		}


		/// <summary>
		/// Same as the overload above, except Endpoint is set to the given URL; GET uses this for
		/// both single and list responses.
		/// </summary>
		public static MemberSerialized GetSectionMembership( SectionMembership sm, string url )
		{
			MemberSerialized member = (MemberSerialized)UsersFactory.GetUserInfo( sm.User, new MemberSerialized() );

			member.Type = sm.MembershipType;
			member.DateAdded = sm.DateAdded;
            member.Endpoint = url;

			return member;
		}

        #endregion
	}
}
