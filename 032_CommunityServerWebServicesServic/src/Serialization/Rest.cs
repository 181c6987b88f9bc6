namespace CommunityServer.WebServices.Serialization.Common
{
    using System;

    /// <summary>
    /// HTTP verbs of a REST call, as bit flags: a RestMethod attribute lists every verb it serves, and
    /// RequestHandler.ParseRequest takes a method when all bits of the request's verb are in it. The
    /// upper-case names and Read/Create/Update/Set/...Content are the names other service files use.
    /// </summary>
    [Flags]
    public enum RequestType
    {
        Unknown = 0,
        Get = 1,
        Put = 2,
        Post = 4,
        Delete = 8,
        Head = 16,
        GET = Get,
        PUT = Put,
        POST = Post,
        DELETE = Delete,
        HEAD = Head,
        Read = Get | Head,
        Create = Post,
        Update = Put,
        Set = Put | Post,
        GetContent = Get | Head,
        PostContent = Post,
        PutContent = Put,
        DeleteContent = Delete
    }

    /// <summary>The caller of a REST request, as RequestHandler.ProcessUser finds it.</summary>
    public interface IServiceUser
    {
        string Username { get; set; }
    }

    /// <summary>Format of a REST answer, from the rest-requested-response header.</summary>
    public enum ResponseType
    {
        Xml,
        Json
    }
}

namespace CommunityServer.WebServices.Serialization.Common.Rest
{
    using System;
    using CommunityServer.WebServices.Serialization.Common;
    using System.Net;
    using System.Reflection;
    using System.Xml.Serialization;

    /// <summary>A caller signed in to the site by forms or Windows login.</summary>
    public class PlainTextServiceUser : IServiceUser
    {
        public string Username { get; set; }
    }

    /// <summary>A caller that sent "apikey:username" in the Rest-User-Token header.</summary>
    public class ApiKeyServiceUser : IServiceUser
    {
        public string Username { get; set; }
        public string ApiKey { get; set; }
    }

    /// <summary>An API key caller that acts as the user of the Rest-Impersonate-User header.</summary>
    public class ImpersonatedApiKeyServiceUser : ApiKeyServiceUser
    {
        public string ImpersonatedUsername { get; set; }
    }

    /// <summary>
    /// Marks a property of an answer body that also goes out as a "cs-type-name" header.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class HeadAttribute : Attribute
    {
        public HeadAttribute() { }
        public HeadAttribute(string name) { _name = name; }

        private string _name;

        /// <summary>Header name part; the property's name when none is given.</summary>
        public string Name
        {
            get { return _name ?? (PropertyInfo != null ? PropertyInfo.Name : null); }
            set { _name = value; }
        }

        public PropertyInfo PropertyInfo { get; set; }
    }

    /// <summary>Serialized form of an exception, with up to two inner levels.</summary>
    [XmlType("Exception")]
    public class ExceptionInfo
    {
        public string Type { get; set; }
        public string Message { get; set; }
        public string Source { get; set; }
        public string Stack { get; set; }
        public string InnerType { get; set; }
        public string InnerMessage { get; set; }
        public string InnerSource { get; set; }
        public string InnerStack { get; set; }
        public string InnerInnerType { get; set; }
        public string InnerInnerMessage { get; set; }
        public string InnerInnerSource { get; set; }
        public string InnerInnerStack { get; set; }

        public ExceptionInfo() { }

        public ExceptionInfo(Exception e)
        {
            Type = e.GetType().ToString();
            Message = e.Message;
            Source = e.Source;
            Stack = e.StackTrace;
            Exception inner = e.InnerException;
            if (inner != null)
            {
                InnerType = inner.GetType().ToString();
                InnerMessage = inner.Message;
                InnerSource = inner.Source;
                InnerStack = inner.StackTrace;
                if (inner.InnerException != null)
                {
                    InnerInnerType = inner.InnerException.GetType().ToString();
                    InnerInnerMessage = inner.InnerException.Message;
                    InnerInnerSource = inner.InnerException.Source;
                    InnerInnerStack = inner.InnerException.StackTrace;
                }
            }
        }
    }

    /// <summary>Body of an error answer: its HTTP status, a message and the exception if any.</summary>
    public class Error
    {
        public HttpStatusCode Type { get; set; }
        public string Message { get; set; }
        public ExceptionInfo Exception { get; set; }

        public Error() { }

        public Error(HttpStatusCode type) : this(type, type.ToString()) { }

        public Error(HttpStatusCode type, string message)
        {
            Type = type;
            Message = message;
        }

        public Error(HttpStatusCode type, Exception e) : this(type, e.Message)
        {
            Exception = new ExceptionInfo(e);
        }
    }
}
