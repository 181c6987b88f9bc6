/*
 * Adds nothing to the base backend wrapper; all of its behavior comes from that base.
 */
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.MSSQL
{
   public class MSSQLSCBackend:
      Minonex.WVH.ServiceFrontendPlugin.ServiceComponentBackendWrapper
   {
      public MSSQLSCBackend ()
      {
      }
   }
}
