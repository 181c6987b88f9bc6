/*
 * Gives admin pages a backend wrapper that is created on first access and then reused for the rest
 * of that page instance's life.
 */
using Minonex.CP.ispadmin;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.WVH;
using Minonex.CP.Lib;

namespace Minonex.Services.MSSQL
{
    public class MSSQLISPAdminPage : ServiceComponentInstancePage
    {
        protected virtual MSSQLSCBackend SCBackend
        {
            get
            {
                if ( m_SCBackend == null )
                {
                    m_SCBackend = new MSSQLSCBackend ();
                }
                return m_SCBackend;
            }
        }
        private MSSQLSCBackend m_SCBackend ;
    }
}
