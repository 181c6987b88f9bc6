using System;
using CommunityServer.WebServices.Serialization.Common;
using System.Reflection;

namespace CommunityServer.WebServices.Services.Common.Rest
{
  /// <summary>
  /// Defines metadata for a method that will be served by the rest service
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
  public sealed class RestMethodAttribute : Attribute
  {
    public RestMethodAttribute() { requestType = RequestType.Unknown; }
    public RestMethodAttribute(string methodName, RequestType requestType)
    {
      this.methodName = methodName;
      this.requestType = requestType;
    }

    public RestMethodAttribute(string methodName, RequestType requestType, bool requireAuthentication)
    {
      this.methodName = methodName;
      this.requestType = requestType;
      this.requireAuthentication = requireAuthentication;
    }

    /// <summary>
    /// gets/sets the method name
    /// </summary>
    string methodName;
    public string MethodName
    {
      get { return methodName; }
      set { methodName = value; }
    }

    /// <summary>
    /// gets the request type
    /// </summary>
    RequestType requestType;
    public RequestType RequestType
    {
      get { return requestType; }
    }

    /// <summary>
    /// gets whether this method requires authentication
    /// </summary>
    bool requireAuthentication;
    public bool RequireAuthentication
    {
      get { return requireAuthentication; }
    }

    /// <summary>
    /// gets/sets whether callers of an application not registered with the site may use this method
    /// (this site registers no applications: every caller is such a one)
    /// </summary>
    bool allowUnregisteredApps;
    public bool AllowUnregisteredApps
    {
      get { return allowUnregisteredApps; }
      set { allowUnregisteredApps = value; }
    }

    /// <summary>
    /// gets/sets the method for this rest method definition
    /// </summary>
    MethodInfo methodInfo;
    public MethodInfo MethodInfo
    {
      get { return methodInfo; }
      set { methodInfo = value; }
    }
  }
}
