/*
 * Exposes a generic REST endpoint for reading, creating, updating and deleting named string
 * attributes on an object. The derived class decides which object a request targets, what
 * permission the caller has, how each attribute's URL is formed and how changes are stored. Every
 * handler first calls GetExtendedAttributeObject and rejects the caller based on the returned
 * permission, then returns not-found when the object is null. The write handlers need exactly one
 * query option, used as the attribute name, and the POST and PUT handlers read the new value as a
 * serialized string from the request body. After SetExtendedAttribute changes the object,
 * SaveExtendedAttribute is called to persist it.
 */
using System;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Services.Common.Rest;
using System.Net;
using CommunityServer.Components;
using Serializer = CommunityServer.WebServices.Serialization.Common.Serializer;

namespace CommunityServer.WebServices.Services.Common
{
    /// <summary>
    /// Handles REST requests related to generic extended attributes
    /// </summary>
    public abstract class ExtendedAttributesService : CSRequestHandler
    {
        /// <summary>
        /// Retrieves the ExtendedAttribute object
        /// </summary>
        /// <param name="ri">Standard request info</param>
        /// <param name="eaobj">ExtendedAttribute object output parameter.</param>
        /// <returns>Returns the cooresponding ExtendedAttributePermission</returns>
        protected abstract ExtendedAttributePermission GetExtendedAttributeObject(RequestInfo ri, out ExtendedAttributes eaobj);

        /// <summary>
        /// Gets a reference URL to the attribute object (used to generate XML)
        /// </summary>
        /// <param name="eaobj">ExtendedAttribute object.</param>
        /// <param name="key">Key of the object.</param>
        /// <returns>Returns a string.</returns>
        protected abstract string GetExtendedAttributeUrl(ExtendedAttributes eaobj, string key);

        /// <summary>
        /// Saves the modified ExtendedAttributes object.
        /// </summary>
        protected abstract void SaveExtendedAttribute(ExtendedAttributes eaobj);

        /// <summary>
        /// Gets all extended attributes
        /// </summary>
        /// <param name="ri"></param>
        /// <returns></returns>
        [RestMethod("attributes", RequestType.GET)]
        public ResourceResponse ExtendedAttributesGet(RequestInfo ri)
        {
            // Filled by the derived class through the out parameter; it may be null even when a
            // permission is returned.
            ExtendedAttributes eaobj;

            // Reading is allowed for any permission other than None. The permission check comes
            // before the null check, so a caller without permission gets 403 even when the object
            // does not exist.
            if (GetExtendedAttributeObject(ri, out eaobj) == ExtendedAttributePermission.None)
            {
                return ErrorResponse(HttpStatusCode.Forbidden, "You are not authorized to view this attribute");
            }

            if (eaobj == null)
            {
                return ErrorObjectNotFound;
            }

            ResourceResponse rr = new ResourceResponse();

            // When HasKey finds a key in the query options, the first option is used as the
            // attribute name and only that raw value is returned. Otherwise every key is listed.
            if (ExtendedAttributeSerialized.HasKey(ri.QueryOptions))
            {
                string att = eaobj.GetExtendedAttribute(ri.QueryOptions[0]);

                // A key with no stored value is reported as not found rather than returned as an
                // empty body.
                if (att == null)
                {
                    return ErrorObjectNotFound;
                }

                rr.Body = att;
            }
            else
            {
                ExtendedAttributeListSerialized ls = new ExtendedAttributeListSerialized();

                foreach (string att in eaobj.ExtendedAttributesKeys)
                {
                    // Each list entry carries the key, its current value and the URL built by
                    // GetExtendedAttributeUrl.
                    ls.Add(new ExtendedAttributeSerialized(att, eaobj.GetExtendedAttribute(att), GetExtendedAttributeUrl(eaobj, att)));
                }

                rr.Body = ls;
            }

            return rr;
        }

        /// <summary>
        /// Posts a new extended attribute to the system.
        /// </summary>
        /// <param name="ri">The reqeust information.</param>
        /// <returns>Returns a resource reqponse.</returns>
        [RestMethod("attributes", RequestType.POST, true)]
        public ResourceResponse ExtendedAttributesPost(RequestInfo ri)
        {
            // The body must be an XML document; this is checked before any permission lookup.
            if (!HasXmlDocType(ri))
            {
                return ErrorXmlDocType;
            }

            ExtendedAttributes eaobj;

            // Creating requires Write permission; a permission that only allows reading is
            // rejected with 403.
            if (GetExtendedAttributeObject(ri, out eaobj) != ExtendedAttributePermission.Write)
            {
                return ErrorResponse(HttpStatusCode.Forbidden, "You are not authorized to create this attribute");
            }

            if (eaobj == null)
            {
                return ErrorObjectNotFound;
            }

            // The attribute name comes from the path; for example, attributes/color yields one
            // option, color. Zero or two options are rejected with 409.
            if (ri.QueryOptions.Count != 1)
            {
                return ErrorResponse(HttpStatusCode.Conflict, "Missing Attribute name in request path, Invalid Uri");
            }

            string att = eaobj.GetExtendedAttribute(ri.QueryOptions[0]);

            // POST only creates: an existing non-empty value sends the caller to PUT instead. An
            // empty string counts as absent, so it can be overwritten here.
            if (!Globals.IsNullorEmpty(att))
            {
                return ErrorPutToUpdate;
            }

            object o;

            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(string), out o))
            {
                return ErrorDeserializing(typeof(string));
            }

            // The conversion can succeed yet yield a non-string, so the result of the as cast is
            // checked separately.
            att = o as string;

            if (att == null)
            {
                return ErrorResponse(HttpStatusCode.BadRequest, String.Format("The enclosed object does not appear to be a valid {0}", typeof(string).FullName));
            }

            // The value is set on the object before saving, so SaveExtendedAttribute persists the
            // change.
            eaobj.SetExtendedAttribute(ri.QueryOptions[0], att);

            SaveExtendedAttribute(eaobj);

            ResourceResponse rr = new ResourceResponse();
            // 201 Created marks a new attribute, and the stored value is echoed back in the body.
            rr.StatusCode = HttpStatusCode.Created;
            rr.Body = att;

            return rr;
        }

        /// <summary>
        /// Updates an existing extended attribute
        /// </summary>
        /// <param name="ri">The reqeust information.</param>
        /// <returns>Returns a resource reqponse.</returns>
        [RestMethod("attributes", RequestType.PUT, true)]
        public ResourceResponse ExtendedAttributesPut(RequestInfo ri)
        {
            if (!HasXmlDocType(ri))
            {
                return ErrorXmlDocType;
            }

            ExtendedAttributes eaobj;

            if (GetExtendedAttributeObject(ri, out eaobj) != ExtendedAttributePermission.Write)
            {
                return ErrorResponse(HttpStatusCode.Forbidden, "You are not authorized to update this attribute");
            }

            if (eaobj == null)
            {
                return ErrorObjectNotFound;
            }

            if (ri.QueryOptions.Count != 1)
            {
                return ErrorResponse(HttpStatusCode.Conflict, "Missing Attribute name in request path, Invalid Uri");
            }

            string att = eaobj.GetExtendedAttribute(ri.QueryOptions[0]);

            // PUT mirrors POST: it only replaces a value that already exists and is non-empty;
            // otherwise the caller is directed to POST.
            if (Globals.IsNullorEmpty(att))
            {
                return ErrorPostToCreate;
            }

            object o;

            if (!Serializer.TryConvertToObject(ri.Context.Request.InputStream, typeof(string), out o))
            {
                return ErrorDeserializing(typeof(string));
            }

            att = o as string;

            if (att == null)
            {
                return ErrorResponse(HttpStatusCode.BadRequest, String.Format("The enclosed object does not appear to be a valid {0}", typeof(string).FullName));
            }

            eaobj.SetExtendedAttribute(ri.QueryOptions[0], att);

            SaveExtendedAttribute(eaobj);

            ResourceResponse rr = new ResourceResponse();
            // The status is left at the response default, unlike the 201 returned by POST.
            rr.Body = att;

            return rr;
        }

        /// <summary>
        /// Deletes an existing extended attribute
        /// </summary>
        /// <param name="ri">The reqeust information.</param>
        /// <returns>Returns a resource reqponse.</returns>
        [RestMethod("attributes", RequestType.DELETE, true)]
        public ResourceResponse ExtendedAttributesDelete(RequestInfo ri)
        {
            ExtendedAttributes eaobj;

            // Deletion also needs Write permission, but reads no request body.
            if (GetExtendedAttributeObject(ri, out eaobj) != ExtendedAttributePermission.Write)
            {
                return ErrorResponse(HttpStatusCode.Forbidden, "You are not authorized to delete this attribute");
            }

            if (eaobj == null)
            {
                return ErrorObjectNotFound;
            }

            if (ri.QueryOptions.Count != 1)
            {
                return ErrorResponse(HttpStatusCode.Conflict, "Missing Attribute name in request path, Invalid Uri");
            }

            string att = eaobj.GetExtendedAttribute(ri.QueryOptions[0]);

            // Deleting an absent or empty attribute is reported as not found.
            if (Globals.IsNullorEmpty(att))
            {
                return ErrorObjectNotFound;
            }

            // Removal is done by setting the value to null and then saving the object.
            eaobj.SetExtendedAttribute(ri.QueryOptions[0], null);

            SaveExtendedAttribute(eaobj);

            ResourceResponse rr = new ResourceResponse();
            rr.StatusCode = HttpStatusCode.OK;

            return rr;
        }
    }
}
