/*
 * Holds three fixed strings for the w3svc backend: a web root path, a log folder name and the
 * service name.
 */
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization.Formatters;
using System.DirectoryServices;

using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.WVH.Exceptions;

using Minonex.Services.w3svc;

using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;


using MinonexBackendLib;


namespace Minonex.Services.w3svc.Backend
{
	public class W3SVCConstants
	{
            /// <summary>
            /// Relative path with an escaped backslash; it has no drive or leading separator, so it
            /// names a place only once joined to a base directory.
            /// </summary>
            public static readonly string WWWROOT = "Inetpub\\wwwroot";
            public static readonly string LOGFILESDIR = "LogFiles";
            public static readonly string SERVICENAME = "w3svc";	
            public W3SVCConstants()
            {
            }
        }
}
