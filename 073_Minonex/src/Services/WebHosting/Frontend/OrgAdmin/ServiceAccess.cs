/*
 * Looks up virtual services and their components in the current working site info. Each lookup is
 * a linear scan that returns the first match by name, or null when nothing matches. The Has and
 * Config helpers wrap these lookups.
 */
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.Services.WebHosting.Frontend.OrgAdmin
{
    internal class ServiceAccess
    {
        /// <summary>
        /// True when a service with this name exists, whatever its config holds.
        /// </summary>
        public static bool HasVirtualService( string vsName )
        {
            return ( GetVirtualServiceInfo( vsName ) != null );
        }

        public static VirtualServiceInfo GetVirtualServiceInfo( string vsName )
        {
            foreach( VirtualServiceInfo info in Globals.WorkingSiteInfo().Services )
            {
                if( info.VirtualService.ServiceName == vsName )
                {
                    return info;
                }
            }
            return null;
        }

        public static EDictionary GetVirtualServiceConfig( string vsName )
        {
            VirtualServiceInfo vsInfo = GetVirtualServiceInfo( vsName );

            if ( vsInfo != null )
            {
                return vsInfo.VirtualService.config;
            }

            return null;
        }

        /// <summary>
        /// Unlike HasVirtualService, this is true only when the component is found and its config
        /// is non-null.
        /// </summary>
        public static bool HasVirtualServiceComponent( string vscName )
        {
            return ( GetVirtualServiceComponentConfig( vscName ) != null );
        }

        public static VirtualServiceComponentData GetVirtualServiceComponentData( string vscName )
        {
            foreach( VirtualServiceInfo info in Globals.WorkingSiteInfo().Services )
            {
                // Scans every service's components in order. The first component whose name
                // matches wins, even across services.
                foreach( VirtualServiceComponentData c in info.VirtualServiceComponents )
                {
                    if( c.ComponentName == vscName )
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public static EDictionary GetVirtualServiceComponentConfig( string vscName )
        {
            VirtualServiceComponentData data = GetVirtualServiceComponentData( vscName );
            if ( data != null )
            {
                return data.config;
            }
            return null;
        }

    }
}
