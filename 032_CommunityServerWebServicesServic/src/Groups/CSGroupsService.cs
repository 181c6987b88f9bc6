/*
 * Serves a REST API over HTTP for group categories, groups and group posts, with each handler
 * bound to a resource name and HTTP verb by a RestMethod attribute. Group categories are stored as
 * Group records whose ApplicationType is Hub, and groups are stored as Hub sections. Posts are
 * routed by URI precondition to blog, forum or media-gallery handlers. Write handlers follow one
 * pattern: require an XML doc type, use the id or key in the URI to choose between create and
 * update, deserialize the request input stream, validate, require an administrator, persist, then
 * re-read the stored object for the response body. Exceptions thrown while persisting are caught
 * and returned as error responses.
 */
namespace CommunityServer.WebServices.Services.Groups
{
	using Group = CommunityServer.Components.Group;
	using System;
	using System.Net;
	using System.Text.RegularExpressions;
	using System.Web;

	using CommunityServer.Components;
	using CommunityServer.Discussions.Components;
	using CommunityServer.WebServices.Serialization.Common;
	using CommunityServer.WebServices.Serialization.Blogs;
	using CommunityServer.WebServices.Serialization.Groups;
	using CommunityServer.WebServices.Services.Common;
	using CommunityServer.WebServices.Services.Common.Rest;
	using CommunityServer.Blogs.Components;
	using CommunityServer.Hubs.Components;
	using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;

	public partial class CSGroupsService : SectionMembershipService
	{
		/// <summary>
		/// Returns a fixed HTML heading; the context argument is not read.
		/// </summary>
		protected override string WriteHelp( HttpContext context )
		{

			return "<h1>Welcome to the Groups REST API</h1>";
		}

		#region GroupCategories Service

		[RestMethod("categories", RequestType.GET)]
		public virtual ResourceResponse GroupCategoryGet(RequestInfo ri)
		{
			ResourceResponse response = new ResourceResponse();

			// When the URI carries an id, the first query option is parsed as an int and a single
			// category is returned; otherwise the full category list is returned.
			if( GroupCategorySerialized.HasId(ri.QueryOptions) )
			{
				GroupCategorySerialized gcs = GroupCategories.GetGroupCategory(int.Parse(ri.QueryOptions[0]));

				// A category with Id 0 is treated the same as a missing one.
				if(gcs == null || gcs.Id == 0)
				{
					return RequestHandler.ErrorObjectNotFound;
				}

				response.Body = gcs;
			}
			else
			{
				response.Body = GroupCategories.GetGroupCategories();
			}

			return response;
		}

		[RestMethod("categories", RequestType.PUT, true)]
		public virtual ResourceResponse GroupCategoryPut(RequestInfo ri)
		{
			// Checks run in order: XML doc type, then an id in the URI (a missing id means the
			// client should POST instead), then administrator rights, and only then is the body
			// read.
			if( !RequestHandler.HasXmlDocType(ri) ) return RequestHandler.ErrorXmlDocType;

			if( !GroupCategorySerialized.HasId(ri.QueryOptions) ) return RequestHandler.ErrorPostToCreate;

            if (!CSContext.Current.User.IsAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to update Group Categories");

			object o;
			if( !Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupCategorySerialized), out o) ) return RequestHandler.ErrorDeserializing(typeof(GroupCategorySerialized));

			GroupCategorySerialized gcs = (GroupCategorySerialized)o;
			GroupCategorySerialized parentGCS = null;

			// A parent given in the URI through a "categories" precondition is resolved from the
			// sub-request. A parent in the body must match it; if the body names no parent, the
			// URI's parent is copied into it.
			if(ri.PreConditions.Count > 0 && ri.PreConditions.Contains("categories"))
			{
				RequestInfo sri = ParseSubRequest( ri );

				if(!GroupCategorySerialized.HasId(sri.QueryOptions))
				{
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to the referenced parent category id, Invalid Uri");
				}

				parentGCS = GroupCategories.GetGroupCategory(int.Parse(sri.QueryOptions[0]));

				if(parentGCS == null)
				{
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invlaid parent category specified, Invalid Uri");
				}

				if(gcs.ParentGroupCategoryInfo != null && gcs.ParentGroupCategoryInfo.Id != parentGCS.Id)
				{
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The current Uri does not match the ParentGroupCategoryInfo.ID property provided");
				}
				else
				{
					gcs.ParentGroupCategoryInfo = parentGCS;
				}

			}
			// With no parent in the URI, a parent named in the body is looked up by its Id and
			// must exist.
			if(parentGCS == null && gcs.ParentGroupCategoryInfo != null)
			{
				parentGCS = GroupCategories.GetGroupCategory(gcs.ParentGroupCategoryInfo.Id);

				if(parentGCS == null)
				{
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invlaid parent category specified");
				}
			}

			// Categories nest only one level, so the chosen parent must itself have no parent.
			if(parentGCS != null && parentGCS.ParentGroupCategoryInfo != null)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invlaid parent category specified, the specified category is not a root level object");
			}
			

			// Loads the existing record by the URI id, and PopulateGroupFromGroupCategory copies
			// the deserialized category's fields onto it.
			Group g = CommunityServer.Hubs.Components.HubGroups.GetHubGroup(int.Parse(ri.QueryOptions[0]),true, true, true);

			Group ng = CommunityServer.WebServices.Services.Groups.GroupCategories.PopulateGroupFromGroupCategory(g, gcs);

			try
			{
				ng.ApplicationType = ApplicationType.Hub;
				CommunityServer.Components.Groups.UpdateGroup(ng);
                // Re-reads the group after the update so the response body reflects what was
                // actually stored.
                Group ug = CommunityServer.Hubs.Components.HubGroups.GetHubGroup(ng.GroupID,true, true, true);
				CommunityServer.Hubs.Components.HubGroups.GetHubGroups(true, false, true);

				ResourceResponse rsp = new ResourceResponse();

				rsp.StatusCode = HttpStatusCode.OK;
				rsp.Body = GroupCategories.GetGroupCategory(ug);

				return rsp;
			}
			catch(Exception exc)
			{
				// Any failure during the update is reported as 409 Conflict carrying the
				// exception.
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, exc);
			}


		}

		[RestMethod("categories", RequestType.POST, true)]
		public virtual ResourceResponse GroupCategoryPost(RequestInfo ri)
		{
			if( !RequestHandler.HasXmlDocType(ri) ) return RequestHandler.ErrorXmlDocType;

			// An id in the URI means the client is addressing an existing category, so it is told
			// to use PUT.
			if( GroupCategorySerialized.HasId(ri.QueryOptions) ) return RequestHandler.ErrorPutToUpdate;

			object o;
			if( !Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupCategorySerialized), out o) ) return RequestHandler.ErrorDeserializing(typeof(GroupCategorySerialized));

			GroupCategorySerialized gcs = (GroupCategorySerialized)o;

            // Unlike PUT, the body is deserialized before the administrator check here.
            if (!CSContext.Current.User.IsAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to create Group Categories");

			GroupCategorySerialized parentGCS = null;

			if(ri.PreConditions.Count > 0 && ri.PreConditions.Contains("categories"))
			{
				RequestInfo sri = ParseSubRequest( ri );

				if(!GroupCategorySerialized.HasId(sri.QueryOptions))
				{
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Unable to find the referenced parent category id, Invalid Uri");
				}

				parentGCS = GroupCategories.GetGroupCategory(int.Parse(sri.QueryOptions[0]));

				if(parentGCS == null)
				{
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invlaid parent category specified, Invalid Uri");
				}

				if(gcs.ParentGroupCategoryInfo != null && gcs.ParentGroupCategoryInfo.Id != parentGCS.Id)
				{
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The current Uri does not match the ParentGroupCategoryInfo.ID property provided");
				}
				else
				{
					gcs.ParentGroupCategoryInfo = parentGCS;
				}

			}
			if(parentGCS == null && gcs.ParentGroupCategoryInfo != null)
			{
				parentGCS = GroupCategories.GetGroupCategory(gcs.ParentGroupCategoryInfo.Id);
				
				if(parentGCS == null)
				{
					return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "Invalid parent category specified");
				}

			}

			// Enforces the same single-level nesting rule as PUT, but this path answers 409
			// Conflict.
			if(parentGCS != null && parentGCS.ParentGroupCategoryInfo != null)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, "Invalid parent category specified, the specified category is not a root level object");
			}

			// A fresh Group is populated from the body, so no stored fields are carried over.
			Group g = new Group();

			Group ng = CommunityServer.WebServices.Services.Groups.GroupCategories.PopulateGroupFromGroupCategory(g, gcs);

			try
			{
				ng.ApplicationType = ApplicationType.Hub;
				// AddGroup returns the new id, which is used both to re-read the record and to
				// build the Location URL for the 201 Created response.
				int groupId = CommunityServer.Components.Groups.AddGroup(ng);
				Group rg = CommunityServer.Hubs.Components.HubGroups.GetHubGroup(groupId,true, true, true);
				CommunityServer.Hubs.Components.HubGroups.GetHubGroups(true, false, true);

				ResourceResponse rsp = new ResourceResponse();

				rsp.StatusCode = HttpStatusCode.Created;
				rsp.NewLocation = urls.GroupCategoryUrl(groupId);
				rsp.Body = GroupCategories.GetGroupCategory(rg);

				return rsp;
			}
			catch(Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.Conflict, exc);
			}

		}

		[RestMethod("categories", RequestType.DELETE, true)]
		public virtual ResourceResponse GroupCategoryDelete(RequestInfo ri)
		{
			// Either an id or a key in the URI passes this gate. However, the category is looked
			// up only by id, so a key-only request leaves exist null and gets 404.
			if( !GroupSerialized.HasId(ri.QueryOptions) && !GroupSerialized.HasKey(ri.QueryOptions) ) return RequestHandler.ErrorDeleteWithoutID;

			Group exist = null;

			if( GroupCategorySerialized.HasId(ri.QueryOptions) )
			{
				exist = CommunityServer.Hubs.Components.HubGroups.GetHubGroup(int.Parse( ri.QueryOptions[0] ),true, true, true);
			}

			if(exist == null || exist.GroupID <= 0)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Group Category does not exist to be deleted");
			}

			// Existence is checked before permission, so a missing category returns 404 even to
			// non-administrators.
			if( !CSContext.Current.User.IsAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to delete this Group Category");

			try
			{
				CommunityServer.Components.Groups.DeleteGroup( exist );

				ResourceResponse rsp = new ResourceResponse();

				rsp.StatusCode = HttpStatusCode.OK;

				return rsp;

			}
			catch(Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, exc);
			}

		}
		#endregion

		#region Groups Service

		[RestMethod("groups", RequestType.GET)]
		public virtual ResourceResponse GroupGet(RequestInfo ri)
		{
			ResourceResponse response = new ResourceResponse();

			// An id or key in the URI selects one hub through GetHub. Otherwise GroupsFactory
			// builds a list shaped by the query options.
			if( GroupSerialized.HasId(ri.QueryOptions) || GroupSerialized.HasKey(ri.QueryOptions) )
			{
				Hub hub = GetHub( ri );

                if (hub == null)
                {
                    return RequestHandler.ErrorObjectNotFound;
                }

                // check if user has read permission, if not return Forbidden error message
                if (!HubPermission.Validate(hub, Permission.Read, CSContext.Current.User, null))
                {
                    return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You do not have access to this group");
                }

				response.Body = GroupsFactory.GetGroup(hub);
			} 
			else 
			{
				response.Body = GroupsFactory.GetGroups(ri.QueryOptions);
			}

			return response;
		}

		[RestMethod("groups", RequestType.PUT, true)]
		public virtual ResourceResponse GroupPut(RequestInfo ri)
		{
			if( !RequestHandler.HasXmlDocType(ri) ) return RequestHandler.ErrorXmlDocType;

			// Update requires an id or key in the URI; without either, the client is told to POST.
			if( !GroupSerialized.HasId(ri.QueryOptions) && !GroupSerialized.HasKey(ri.QueryOptions)) return RequestHandler.ErrorPostToCreate;

			Hub hub = GetHub( ri );

			if(hub == null || hub.SectionID <= 0)
			{
				return RequestHandler.ErrorObjectNotFound;
			}

			object o;
			if( !Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupSerialized), out o) ) return RequestHandler.ErrorDeserializing(typeof(GroupSerialized));

			GroupSerialized gs = (GroupSerialized)o;
			string message;

			// ValidateGroupPut may write to gs.Id and gs.Key before the checks below run.
			if( !ValidateGroupPut( ri, gs, out message) ) return RequestHandler.ErrorValidating( message );

            if (!CSContext.Current.User.IsAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to update this Group");

			// When the URI has a key and the body key is non-empty, the URI key replaces the body
			// key. When the URI has an id and the body Id is not positive, the URI id fills it in.
			if(GroupSerialized.HasKey(ri.QueryOptions) && !Globals.IsNullorEmpty(gs.Key)) gs.Key = ri.QueryOptions[0];
			if(GroupSerialized.HasId(ri.QueryOptions) && gs.Id  <= 0) gs.Id = int.Parse(ri.QueryOptions[0]);
			try
			{
				// Copies the deserialized fields onto the loaded hub, saves it, and expires its
				// cache. The hub is then read back by gs.Id so the response shows the stored
				// state.
				Hub nh = CommunityServer.WebServices.Services.Groups.GroupsFactory.PopulateHubFromGroup(hub, gs);

				CommunityServer.Hubs.Components.Hubs.Update( nh );

				CommunityServer.Hubs.Components.Hubs.ExpireCache( nh );

				Hub uh = CommunityServer.Hubs.Components.Hubs.GetHub(gs.Id);

				ResourceResponse rsp = new ResourceResponse();

				rsp.StatusCode = HttpStatusCode.OK;
				rsp.Body = GroupsFactory.GetGroup( uh );

				return rsp;
			}
			catch(Exception exc)
			{
				// Any failure while saving is returned as 500 with the exception.
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, exc);
			}


		}

		/// <summary>
		/// Resolves the existing hub first by Id, then by key. It then checks that the body agrees
		/// with the URI, that the key is present and URL-friendly, and that no other section
		/// already owns the key. The first failure sets message and returns false.
		/// </summary>
		private static bool ValidateGroupPut(RequestInfo ri, GroupSerialized g, out string message)
		{
			message = String.Empty;

			if(GroupSerialized.HasId(ri.QueryOptions) && g.Id  <= 0) g.Id = int.Parse(ri.QueryOptions[0]);

			Hub h;

			try
			{
				// Any exception from the lookup by id is treated as "not found", which lets the
				// key lookup below take over.
				h = CommunityServer.Hubs.Components.Hubs.GetHub( g.Id, false, true);
			}
			catch
			{
				h = null;
			}

			if(h == null && !Globals.IsNullorEmpty(g.Key)) 
			{
				h = CommunityServer.Hubs.Components.Hubs.GetHub(g.Key, false, true, true);
			}

			if( GroupSerialized.HasId(ri.QueryOptions) && g.Id != int.Parse(ri.QueryOptions[0]))
			{
				message = "The current Uri does not match the GroupInfo.ID property provided";
				return false;
			}

			// A non-empty body key is overwritten with the URI key. As a result, the mismatch
			// check that follows can fail only when the body key is empty.
			if(GroupSerialized.HasKey(ri.QueryOptions) && !Globals.IsNullorEmpty(g.Key)) g.Key = ri.QueryOptions[0];

			if( GroupSerialized.HasKey(ri.QueryOptions) && g.Key != ri.QueryOptions[0])
			{
				message = "The current Uri does not match the GroupInfo.Key property provided";
				return false;
			}

			
			if( Globals.IsNullorEmpty(g.Key) )
			{
				message = "You must specify a value for Group Key";
				return false;
			}

			string key;
			// ValidateApplicationKey writes a normalized key. The check passes only when that key
			// equals the lowercased input, so any normalization beyond lowercasing rejects the
			// key.
			Globals.ValidateApplicationKey(g.Key, out key);
            
			if(key != g.Key.ToLower())
			{
				message = "Group Key is not in a URL-friendly format";
				return false;
			}

			// The hub that owns the requested key is used as the target when neither id nor key
			// resolved one. If it belongs to a different section than the target, the key is
			// already taken.
			Hub hKey = CommunityServer.Hubs.Components.Hubs.GetHub( g.Key, false, true, true);

			if(h == null && hKey != null) h = hKey;

			if(h != null && hKey != null && h.SectionID != hKey.SectionID)
			{
				message = "The specified Key is already in use by a different section";
				return false;
			}

			// Every failing branch returns earlier, so message is empty here and the result is
			// true.
			return (message.Length == 0);
		}

		[RestMethod("groups", RequestType.POST, true)]
		public virtual ResourceResponse GroupPost(RequestInfo ri)
		{
			if( !RequestHandler.HasXmlDocType(ri) ) return RequestHandler.ErrorXmlDocType;

			// Any id or key in the URI means an existing group is addressed, so creation is
			// refused and PUT is suggested.
			if( GroupSerialized.HasId(ri.QueryOptions) || GroupSerialized.HasKey(ri.QueryOptions)) return RequestHandler.ErrorPutToUpdate;

			object o;
			if( !Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(GroupSerialized), out o) ) return RequestHandler.ErrorDeserializing(typeof(GroupSerialized));

			GroupSerialized gs = (GroupSerialized)o;
			string message;

			// Validation runs before the administrator check, so a non-administrator sending an
			// invalid body gets a validation error rather than 403.
			if( !ValidateGroupPost( ri, gs, out message) ) return RequestHandler.ErrorValidating( message );

            if (!CSContext.Current.User.IsAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to create this Group");

			if(GroupSerialized.HasKey(ri.QueryOptions) && !Globals.IsNullorEmpty(gs.Key)) gs.Key = ri.QueryOptions[0];
			if(GroupSerialized.HasId(ri.QueryOptions) && gs.Id  <= 0) gs.Id = int.Parse(ri.QueryOptions[0]);
			
			try
			{

				// The group is built on a new Hub, so only fields copied from the body are set.
				Hub h = CommunityServer.WebServices.Services.Groups.GroupsFactory.PopulateHubFromGroup(new Hub(), gs);
				// security - User that created the group becomes owner
				h.SetOwners( CSContext.Current.User.Username );

				// Hubs.Add returns the new id, which is used to re-read the hub. The Location URL
				// is then built from the stored SectionID.
				int groupId = CommunityServer.Hubs.Components.Hubs.Add( h ); 

				Hub rh = CommunityServer.Hubs.Components.Hubs.GetHub(groupId);

				ResourceResponse rsp = new ResourceResponse();

				rsp.StatusCode = HttpStatusCode.Created;
				rsp.NewLocation = urls.GroupUrl( rh.SectionID );
				rsp.Body = GroupsFactory.GetGroup( rh );

				return rsp;
			}
			catch(Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, exc);
			}


		}

		/// <summary>
		/// Creation requires no id in the body, a non-empty key that is URL-friendly by the same
		/// rule as update, and a key that no existing hub uses.
		/// </summary>
		private static bool ValidateGroupPost(RequestInfo ri, GroupSerialized g, out string message)
		{
			message = String.Empty;

			if(g.Id  > 0)
			{
				message = "You cannot specify the section id on create";
				return false;
			}

			if( Globals.IsNullorEmpty(g.Key) )
			{
				message = "You must specify a value for Group Key";
				return false;
			}

			string key;
			Globals.ValidateApplicationKey(g.Key, out key);
            
			if(key != g.Key.ToLower())
			{
				message = "Group Key is not in a URL-friendly format";
				return false;
			}

			Hub h = CommunityServer.Hubs.Components.Hubs.GetHub(g.Key, false, true, true);

			if(h != null)
			{
				message = "The specified Key is already in use by a different section";
				return false;
			}

			return (message.Length == 0);
		}

		[RestMethod("groups", RequestType.DELETE, true)]
		public virtual ResourceResponse GroupDelete(RequestInfo ri)
		{
			if( !GroupSerialized.HasId(ri.QueryOptions) && !GroupSerialized.HasKey(ri.QueryOptions) ) return RequestHandler.ErrorDeleteWithoutID;

			// GetHub resolves the hub from the URI id or key. A hub that is missing or has a
			// non-positive SectionID returns 404 before permission is checked.
			Hub h = GetHub( ri );

			if(h == null || h.SectionID <= 0)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.NotFound, "The specified Group does not exist to be deleted");
			}

			if( !CSContext.Current.User.IsAdministrator)
				return RequestHandler.ErrorResponse(HttpStatusCode.Forbidden, "You are not allowed to delete this Group");

			try
			{
				// The hub is deleted first and its cache expired afterwards. An exception from
				// either call returns 500.
				CommunityServer.Hubs.Components.Hubs.Delete( h );

				CommunityServer.Hubs.Components.Hubs.ExpireCache( h );

				ResourceResponse rsp = new ResourceResponse();

				rsp.StatusCode = HttpStatusCode.OK;

				return rsp;

			}
			catch(Exception exc)
			{
				return RequestHandler.ErrorResponse(HttpStatusCode.InternalServerError, exc);
			}
		}
		#endregion

		#region Posts Service

		[RestMethod("posts", RequestType.GET, true)]
		public virtual ResourceResponse PostGet(RequestInfo ri)
		{
			// The post kind comes from the URI preconditions, checked in the order blog, forum,
			// mediagallery, and the first match wins. A request with no recognized precondition
			// gets 404.
			if(ri.PreConditions.Count > 0  && ri.PreConditions.Contains("blog"))
			{
				return BlogPostGet(ri);
			}
            else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forum"))
            {
                return ForumPostGet(ri);
            }

            else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("mediagallery"))
            {
                return MediaGalleryPostGet(ri);
            }

			return RequestHandler.ErrorObjectNotFound;
		}

        [RestMethod("posts", RequestType.PUT, true)]
        public virtual ResourceResponse PostPut(RequestInfo ri)
		{
			if( !RequestHandler.HasXmlDocType(ri) ) return RequestHandler.ErrorXmlDocType;

			// GroupBlogPostSerialized.HasId decides create versus update for all three post kinds
			// before dispatching.
			if( !GroupBlogPostSerialized.HasId(ri.QueryOptions) ) return RequestHandler.ErrorPostToCreate;

			if(ri.PreConditions.Count > 0  && ri.PreConditions.Contains("blog"))
			{
				return BlogPostPut(ri);
			}
            else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forum"))
            {
                return ForumPostPut(ri);
            }
            else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("mediagallery"))
            {
                return MediaGalleryPostPut(ri);
            }

			return RequestHandler.ErrorObjectNotFound;

		}

        [RestMethod("posts", RequestType.POST, true)]
        public virtual ResourceResponse PostPost(RequestInfo ri)
		{

			if( !RequestHandler.HasXmlDocType(ri) ) return RequestHandler.ErrorXmlDocType;

			// Post creation refuses any URI that already carries an id, whichever post kind is
			// targeted.
			if( GroupBlogPostSerialized.HasId(ri.QueryOptions) ) return RequestHandler.ErrorPutToUpdate;


			if(ri.PreConditions.Count > 0  && ri.PreConditions.Contains("blog"))
			{
				return BlogPostPost(ri);
            }
            else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("forum"))
            {
                return ForumPostPost(ri);
            }
            else if (ri.PreConditions.Count > 0 && ri.PreConditions.Contains("mediagallery"))
            {
                return MediaGalleryPostPost(ri);
            }

			return RequestHandler.ErrorObjectNotFound;

		}


		#endregion


	}
}
