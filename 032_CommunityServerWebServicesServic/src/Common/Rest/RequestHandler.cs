/*
 * Base HTTP handler for the REST services. It turns a parsed URL into a call on a public method of
 * the derived class marked with RestMethodAttribute, then writes that method's ResourceResponse
 * back as a status, headers and an XML body. ProcessRequest drives the flow: RequestHelper.GetInfo
 * splits the request, ParseRequest reads credentials through ProcessUser and finds the method,
 * GetResponse applies the service and access checks and invokes it by reflection, and the result
 * is serialized. The static ErrorResponse overloads build the error responses. GetId, GetKey and
 * GetGuid read the value that follows a keyword in the URL segments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Web.Security;

using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Common.Rest;
using CommunityServer.WebServices.Services.Common;
using CommunityServer.WebServices.Services.Common.Rest;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using System.Net;

namespace CommunityServer.WebServices.Services.Common.Rest
{
    public abstract class RequestHandler : IHttpHandler
    {
        /// <summary>
        /// Shared prebuilt error responses that derived services return as-is; each is created once
        /// when the type is initialized.
        /// </summary>
        public static ResourceResponse ErrorXmlDocType = ErrorResponse(HttpStatusCode.UnsupportedMediaType, "The content type must be an XML format");
        public static ResourceResponse ErrorPostToCreate = ErrorResponse(HttpStatusCode.MethodNotAllowed, "Object does not exist (use POST to create this object), invalid Uri");
        public static ResourceResponse ErrorObjectNotFound = ErrorResponse(HttpStatusCode.NotFound, "The requested object was could not be found at this location, invalid Uri");
        public static ResourceResponse ErrorPutToUpdate = ErrorResponse(HttpStatusCode.Forbidden, "Object already exists (use PUT to update this object), invalid Uri");
        public static ResourceResponse ErrorDeleteWithoutID = ErrorResponse(HttpStatusCode.Forbidden, "Cannot delete an object witout an existing ID, invalid Uri");


        /// <summary>
        /// Handle the HTTP Request
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // parse the request
            RequestInfo ri = RequestHelper.GetInfo(context);
            MethodInfo method;

            //invald request, just print help mesage
            if (!ParseRequest(ri, out method))
            {
                // Reached when ParseRequest finds no usable method name, including when there are
                // no segments. The caller gets the WriteHelp page instead of an error status.
                context.Response.ContentType = "text/html";
                context.Response.Write(WriteHelp(context));
                context.Response.End();
                return;
            }

            // Get Content (throw awy anything already in the Response.Output stream
            context.Response.Clear();

            ResourceResponse result;

            // get the response from the sub-method
            try
            {
                // GetResponse calls the target through MethodInfo.Invoke, so an exception thrown
                // inside a service method arrives wrapped in a TargetInvocationException.
                // ErrorResponse then reports the service's own exception at the inner level.
                result = GetResponse(ri, method);
            }
            catch (System.Exception e)
            {
                result = ErrorResponse(HttpStatusCode.InternalServerError, e);
            }

            // override the return code for Resource Moved

            if (result.StatusCode == HttpStatusCode.MovedPermanently)
                if (result.NewLocation != null)
                {
                    // For a 301 with a location the response is ended at once, so no custom
                    // headers, caching headers or body are written.
                    context.Response.RedirectLocation = result.NewLocation;
                    context.Response.StatusCode = 301;
                    context.Response.End();
                }

            // 201 and 302 only set the Location header; processing continues and the body is still
            // written.
            if (result.StatusCode == HttpStatusCode.Created)
                if (result.NewLocation != null)
                {
                    context.Response.RedirectLocation = result.NewLocation;
                }

            if (result.StatusCode == HttpStatusCode.Found)
                if (result.NewLocation != null)
                {
                    context.Response.RedirectLocation = result.NewLocation;
                }

            // Headers supplied by the service are added before the status code and before the head
            // attributes taken from the body.
            foreach (string key in result.Headers)
            {
                context.Response.AddHeader(key, result.Headers[key]);
            }

            context.Response.StatusCode = (int)result.StatusCode;

            // we want to add some heders for caching
            if (result.HasLastModifed)
                context.Response.Cache.SetLastModified(result.LastModifed.Value);
            // Last-Modified and ETag caching headers are set only when the response carries those
            // values.
            if (result.HasETag)
                context.Response.Cache.SetETag(result.ETag);

            if (result.Body != null)
            {
                // Head attributes are sent as headers for every request with a body, so a client
                // can read key properties without parsing XML. For a HEAD request the method stops
                // after them and writes no body.
                Dictionary<string, string> headProperties = ParseHeadAttributes(result.Body);
                foreach (string key in headProperties.Keys)
                {
                    if (headProperties[key] != null)
                        context.Response.AddHeader(key, headProperties[key]);
                }

                if (ri.RequestType == RequestType.Head)
                    return;

                if (ri.ResponseType == ResponseType.Xml)
                {
                    context.Response.ContentType = "text/xml";
                    // The writer sends UTF-8 XML straight to the output stream and is closed after
                    // serializing, which flushes what it buffered.
                    XmlTextWriter xw = new XmlTextWriter(context.Response.OutputStream, System.Text.Encoding.UTF8);
                    try
                    {
                        XmlSerializer xmlSerial = new XmlSerializer(result.Body.GetType());
                        xmlSerial.Serialize(xw, result.Body);
                    }
                    catch (Exception e)
                    {
                        // respond with error message
                        ExceptionInfo exception = new ExceptionInfo();
                        // If serializing the body fails, an ExceptionInfo with the exception and
                        // up to two levels of inner exceptions is serialized to the same writer
                        // instead.
                        exception.Source = e.Source;
                        exception.Type = e.GetType().ToString();
                        exception.Message = e.Message;
                        exception.Stack = e.StackTrace;
                        if (e.InnerException != null)
                        {
                            exception.InnerSource = e.InnerException.Source;
                            exception.InnerType = e.InnerException.GetType().ToString();
                            exception.InnerMessage = e.InnerException.Message;
                            exception.InnerStack = e.InnerException.StackTrace;
                            if (e.InnerException.InnerException != null)
                            {
                                exception.InnerInnerSource = e.InnerException.InnerException.Source;
                                exception.InnerInnerType = e.InnerException.InnerException.GetType().ToString();
                                exception.InnerInnerMessage = e.InnerException.InnerException.Message;
                                exception.InnerInnerStack = e.InnerException.InnerException.StackTrace;
                            }
                        }
                        XmlSerializer xmlSerial = new XmlSerializer(exception.GetType());
                        xmlSerial.Serialize(xw, exception);
                    }
                    xw.Close();
                    return;
                }
                // Any response type other than Xml throws here, after the status and headers have
                // already been set.
                throw new Exception("ResponseType " + ri.ResponseType + " is not yet implemented");
            }
        }

        /// <summary>
        /// Override for Response Help Message
        /// </summary>
        /// <returns></returns>
        protected virtual string WriteHelp(System.Web.HttpContext context)
        {
            // Default help text; derived services override it with their own heading.
            return "<h1>Welcome to REST</h1>";
        }

        /// <summary>
        /// Override for authenticating user on each request, defaults to false
        /// </summary>
        /// <returns></returns>
        protected virtual bool AuthenticateUser(RequestInfo ri)
        {
            // The default denies every user; CSRequestHandler supplies the API-key check, and
            // ProcessUser stores the result in IsAuthenticated.
            return false;
        }

        /// <summary>
        /// This method returns key value pairs of head property names and values
        /// to be output for generic stateless information that is usally useful
        /// for returning results for an object with minimal bytes for http header
        /// information
        /// </summary>
        public virtual Dictionary<string, string> ParseHeadAttributes(object o)
        {
            // The header prefix uses the XmlType name when the type declares one, otherwise the
            // CLR type name, and the whole key is lower-cased. For a type marked XmlType("post")
            // whose head property Id holds 42, the header is cs-post-id: 42.
            Type t = o.GetType();
            string typeName = t.Name;
            // There should only be one of these if any since we don't have multi-inheritence
            foreach (XmlTypeAttribute xd in t.GetCustomAttributes(typeof(XmlTypeAttribute), false))
            {
                typeName = xd.TypeName;
            }
            List<HeadAttribute> hs = HeadProperties(o.GetType());
            Dictionary<string, string> returnVal = new Dictionary<string, string>();
            foreach (HeadAttribute h in hs)
            {
                string key = String.Format("cs-{0}-{1}", typeName, h.Name).ToLower();
                object value = h.PropertyInfo.GetValue(o, null);
                if (value != null)
                {
                    string stringValue = h.PropertyInfo.GetValue(o, null).ToString();
                    // Properties whose value is null are left out. Two head attributes with the
                    // same name would make Dictionary.Add throw.
                    returnVal.Add(key, stringValue);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Override to disagregate the request into sensible pieces by
        /// by taking the part of the url after the
        /// </summary>
        /// <param name="ri"></param>
        /// <returns></returns>
        public virtual bool ParseRequest(RequestInfo ri, out MethodInfo methodInfo)
        {
            // Credentials are read first, so ri.User and IsAuthenticated are set even when no
            // method matches.
            ProcessUser(ri);

            bool validMethod = false;
            methodInfo = null;

            // The method table is rebuilt by reflection on every call.
            List<RestMethodAttribute> supportedMethods = SupportedMethods();

            // Segments are scanned from last to first, each compared case-insensitively with every
            // supported method name. When a name appears more than once, the rightmost occurrence
            // whose verb is allowed wins.
            for (int i = (ri.Parameters.Count - 1); i >= 0; i--)
            {
                validMethod = false;
                foreach (RestMethodAttribute method in supportedMethods)
                {
                    if (ri.Parameters[i].ToLower() == method.MethodName.ToLower())
                    {
                        validMethod = true;
                        // RequestType is treated as a bit set, and the method's mask must contain
                        // every bit of the request's type. A name match with a disallowed verb
                        // leaves methodInfo null and scanning continues.
                        if (((method.RequestType) & (ri.RequestType)) == ri.RequestType)
                        {
                            methodInfo = method.MethodInfo;
                            ri.Method = method.MethodName;

                            // hard coding authentication
                            ri.RequiresAuthentication = method.RequireAuthentication;

                            // split out pre-conditions and query string options
                            ri.PreConditions = ri.Parameters.GetRange(0, i);
                            // Example: segments [forums, 7, threads, 3] with the method threads at
                            // index 2 give PreConditions [forums, 7] and QueryOptions [3].
                            if (i != (ri.Parameters.Count - 1))
                                ri.QueryOptions = ri.Parameters.GetRange(i + 1, ri.Parameters.Count - 1 - i);
                            else
                                // this is an emtpy set
                                ri.QueryOptions = new List<string>();

                            // Adding any GET query to the Query Options for Custom Parsing as Sent from Web Browser
                            if (!string.IsNullOrEmpty(ri.Context.Request.Url.Query))
                            {
                                // The query string, without its leading '?', is URL-decoded, its
                                // '&' separators are replaced by ';', and it is appended as one
                                // extra option. So ?q=rest&page=2 becomes the option
                                // q=rest;page=2.
                                ri.QueryOptions.Add(Globals.UrlDecode(ri.Context.Request.Url.Query.Substring(1)).Replace("&",";"));
                            }
                            return true;
                        }
                    }
                }
            }
            // Reaching here means no segment matched with an allowed verb. Because validMethod is
            // reset for each index, it is true only when the first segment names a method. In that
            // case ProcessRequest continues with a null method and GetResponse answers 405;
            // otherwise the help page is shown.
            return validMethod;
        }

        public virtual RequestInfo ParseSubRequest(RequestInfo ri)
        {
            // Builds a second request from the segments before the matched method and parses it
            // again, so a service can learn which method its URL prefix names. ProcessUser also
            // runs again for the copy, and the MethodInfo found is discarded.
            RequestInfo ri2 = new RequestInfo();
            ri2.Context = ri.Context;
            ri2.Parameters = ri.PreConditions;
            ri2.RequestType = ri.RequestType;
            ri2.ResponseType = ri.ResponseType;

            MethodInfo methodInfo;
            ParseRequest(ri2, out methodInfo);
            return ri2;
        }

        private void ProcessUser(RequestInfo ri)
        {
            //are they using an email and an api key
            if (!string.IsNullOrEmpty(ri.Context.Request.Headers["Rest-User-Token"]))
            {
                try
                {
                    //get the userInfo
                    byte[] buffer = Convert.FromBase64String(ri.Context.Request.Headers["Rest-User-Token"]);
                    string input = System.Text.Encoding.UTF8.GetString(buffer);

                    ApiKeyServiceUser apiKeyUsr;

                    // first check if they are impersonating another user
                    if (string.IsNullOrEmpty(ri.Context.Request.Headers["Rest-Impersonate-User"]))
                        apiKeyUsr = new ApiKeyServiceUser();
                    else
                    {
                        ImpersonatedApiKeyServiceUser impApiKeyUsr = new ImpersonatedApiKeyServiceUser();
                        impApiKeyUsr.ImpersonatedUsername = ri.Context.Request.Headers["Rest-Impersonate-User"];
                        apiKeyUsr = impApiKeyUsr;
                    }

                    // Without a colon IndexOf returns -1, so Username becomes the whole text and
                    // the ApiKey Substring throws, which lands in the catch below.
                    apiKeyUsr.Username = input.Substring(input.IndexOf(":") + 1);
                    apiKeyUsr.ApiKey = input.Substring(0, input.IndexOf(":"));
                    ri.User = apiKeyUsr;

                    ri.IsAuthenticated = this.AuthenticateUser(ri);
                }
                catch
                {
                    // Any failure here (bad Base64, a missing colon, or an exception from
                    // AuthenticateUser) leaves an unauthenticated user with an empty name instead
                    // of failing the request.
                    PlainTextServiceUser plainTextUser = new PlainTextServiceUser();
                    plainTextUser.Username = string.Empty;
                    ri.User = plainTextUser;
                    ri.IsAuthenticated = false;
                }
            }
            else if (HttpContext.Current.Request.IsAuthenticated)
            {
                PlainTextServiceUser plainTextUser = new PlainTextServiceUser();
                // Without a token, an ASP.NET-authenticated request is accepted by name alone.
                // AuthenticateUser is not called on this path, so CSContext.Current.User is not
                // set here; with neither a token nor a login, ri.User is not assigned.
                plainTextUser.Username = HttpContext.Current.User.Identity.Name;
                ri.User = plainTextUser;
                ri.IsAuthenticated = true;
            }
        }

        protected virtual List<RestMethodAttribute> SupportedMethods()
        {
            List<RestMethodAttribute> supportedMethods = new List<RestMethodAttribute>();

            // GetMethods lists only public methods, inherited ones included, so RestMethod
            // attributes on non-public methods are ignored. A method with several attributes
            // yields one entry per attribute.
            MethodInfo[] methods = GetType().GetMethods();
            foreach (MethodInfo method in methods)
            {
                object[] attribs = method.GetCustomAttributes(typeof(RestMethodAttribute), true);
                foreach (RestMethodAttribute attrib in attribs)
                {
                    // An empty MethodName defaults to the C# method name. Each attribute records
                    // its MethodInfo so that ParseRequest can hand it on for invocation.
                    if (string.IsNullOrEmpty(attrib.MethodName))
                        attrib.MethodName = method.Name;
                    attrib.MethodInfo = method;
                    supportedMethods.Add(attrib);
                }
            }
            return supportedMethods;
        }

        /// <summary>
        /// Returns a list of HeadAttributes of a specified object.
        /// </summary>
        /// <returns>List of HeadAttributes</returns>
        protected virtual List<HeadAttribute> HeadProperties(Type t)
        {
            // Collects every HeadAttribute on the public properties of t, recording each
            // attribute's property for ParseHeadAttributes to read.
            List<HeadAttribute> headAttributes = new List<HeadAttribute>();

            PropertyInfo[] properties = t.GetProperties();
            foreach (PropertyInfo property in properties)
            {
                object[] attribs = property.GetCustomAttributes(typeof(HeadAttribute), true);
                foreach (HeadAttribute attrib in attribs)
                {
                    attrib.PropertyInfo = property;
                    headAttributes.Add(attrib);
                }
            }
            return headAttributes;
        }

        /// <summary>
        /// Override to give response to request info, must call ParseRequest() first
        /// </summary>
        /// <returns></returns>
        protected virtual ResourceResponse GetResponse(RequestInfo ri, MethodInfo method)
        {
            // Checks run in a fixed order and each returns an error response: no method gives 405,
            // a disabled service 501, a barred named user 403, barred anonymous access for an
            // unauthenticated caller 403, and missing required authentication 403.
            if (method == null)
                return ErrorResponse(HttpStatusCode.MethodNotAllowed, "The request type " + ri.RequestType + " is not supported");

            if (!RestConfiguration.Instance().Enabled)
                return ErrorResponse(HttpStatusCode.NotImplemented, "The service is currently disabled");

            //only check the rest configuration if there is an email and api key
            if ((ri.User != null) && !RestConfiguration.CanAccessRest(ri.User.Username))
                return ErrorResponse(HttpStatusCode.Forbidden, "You are not authorized to use the service");

            //check anonymous access
            if (!ri.IsAuthenticated && !RestConfiguration.CanAccessRest(Users.GetAnonymousUser()))
                return ErrorResponse(HttpStatusCode.Forbidden, "You are not authorized to use the service");

            if (ri.RequiresAuthentication && !ri.IsAuthenticated)
                return ErrorResponse(HttpStatusCode.Forbidden, "Method requires authentication");

            // The target receives the RequestInfo as its only argument, and its return value is
            // cast to ResourceResponse.
            return (ResourceResponse)method.Invoke(this, new object[] { ri });
        }


        /* Methods to help create suitable error responses */

        protected static ResourceResponse ErrorResponse(Error e)
        {
            ResourceResponse rr = new ResourceResponse();
            // The Error's Type becomes the HTTP status, and the Error itself is serialized as the
            // body.
            rr.StatusCode = e.Type;
            rr.Body = e;
            return rr;
        }
        protected static ResourceResponse ErrorResponse(HttpStatusCode statusCode)
        {
            return ErrorResponse(new Error(statusCode));
        }
        protected static ResourceResponse ErrorResponse(HttpStatusCode statusCode, string message)
        {
            return ErrorResponse(new Error(statusCode, message));
        }
        protected static ResourceResponse ErrorResponse(HttpStatusCode statusCode, Exception ex)
        {
            // CSException messages at the top level and up to two inner levels are rewritten to
            // include their ExceptionType; deeper levels are not inspected.
            Error e = new Error(statusCode, ex);

            if (ex is CSException)
            {
                e.Message = "CSException of type '" + ((CSException)ex).ExceptionType + "' was thrown: " + ex.Message;
                e.Exception.Message = e.Message;
            }

            if (ex.InnerException != null)
            {
                if (ex.InnerException is CSException)
                    e.Exception.InnerMessage = "CSException of type '" + ((CSException)ex.InnerException).ExceptionType + "' was thrown: " + ex.InnerException.Message;

                if (ex.InnerException.InnerException != null)
                    if (ex.InnerException.InnerException is CSException)
                        e.Exception.InnerInnerMessage = "CSException of type '" + ((CSException)ex.InnerException.InnerException).ExceptionType + "' was thrown: " + ex.InnerException.InnerException.Message;
            }
            return ErrorResponse(e);
        }

        protected static ResourceResponse ErrorResponse(List<string> errorMessages)
        {
            // Each message is followed by a comma and two spaces, and the last three characters
            // are trimmed, so [a, b] gives 'a,  b'. At least one message is required, because an
            // empty list makes the ToString length negative.
            StringBuilder sbErrors = new StringBuilder();
            foreach (string message in errorMessages)
                sbErrors.Append(message + ",  ");

            return ErrorResponse(HttpStatusCode.Conflict, String.Format("There were errors validating the enclosed object : {0}", sbErrors.ToString(0, sbErrors.Length - 3)));
        }
        public static ResourceResponse ErrorDeserializing(Type type)
        {
            return ErrorResponse(HttpStatusCode.BadRequest, string.Format("The enclosed object does not appear to be a valid {0}", type.FullName));
        }

        public static bool HasXmlDocType(RequestInfo ri)
        {
            // Any content type containing xml matches, such as text/xml or application/atom+xml;
            // the comparison is case-sensitive.
            return ri.Context.Request.ContentType.Contains("xml");
        }

        public static bool HasMultiPartFormDocType(RequestInfo ri)
        {
            return ri.Context.Request.ContentType.Contains("multipart/form-data");
        }

        public static ResourceResponse ErrorValidating(string message)
        {
            return ErrorResponse(HttpStatusCode.Conflict, message);
        }


        /* to help us with these urls */
        protected static int GetId(RequestInfo ri, string keyword)
        {
            int id = 0;
            // The keyword is lower-cased but segments are compared as they are. Example: segments
            // [forum, 12] with keyword Forum give 12. A keyword in last position leaves 0, and 0
            // is also what is passed to Globals.SafeInt as the fallback.
            if (ri.Parameters.Contains(keyword.ToLower()))
            {
                int idindex = ri.Parameters.IndexOf(keyword.ToLower());
                if (idindex >= 0 && idindex < ri.Parameters.Count - 1)
                    id = Globals.SafeInt(ri.Parameters[idindex + 1], id);
            }
            return id;
        }

        protected static string GetKey(RequestInfo ri, string keyword)
        {
            string key = null;
            if (ri.Parameters.Contains(keyword.ToLower()))
            {
                int keyindex = ri.Parameters.IndexOf(keyword.ToLower());
                // Returns null when the keyword is absent or is the last segment.
                if (keyindex >= 0 && keyindex < ri.Parameters.Count - 1)
                    key = ri.Parameters[keyindex + 1];
            }
            return key;
        }

        protected static Guid GetGuid(RequestInfo ri, string keyword)
        {
            string guid = null;
            if (ri.Parameters.Contains(keyword.ToLower()))
            {
                int guidindex = ri.Parameters.IndexOf(keyword.ToLower());
                if (guidindex >= 0 && guidindex < ri.Parameters.Count - 1)
                    guid = ri.Parameters[guidindex + 1];
            }
            // A missing keyword, a keyword in last position and malformed GUID text all give
            // Guid.Empty.
            if (guid == null)
                return Guid.Empty;
            try
            {
                return new Guid(guid);
            }
            catch
            {
                // we tried to return an invalid/non-guid -- return an empty guid to do no-lookup
                return Guid.Empty;
            }
        }


        #region IHttpHandler Members

        public bool IsReusable
        {
            // Returning false tells ASP.NET not to reuse this handler instance for another
            // request.
            get { return false; }
        }

        #endregion
    }
}
