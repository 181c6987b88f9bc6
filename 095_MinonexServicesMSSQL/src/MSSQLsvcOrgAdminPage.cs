using System;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib.Pages;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.siteadmin ;

namespace Minonex.Services.MSSQL
{
    /// <summary>
    /// MSSQLsvcOrgAdminPage inherits from 
    /// Minonex.CP.siteadmin.VirtualServiceComponentOrgAdminPage
    /// This class implements backend accessor  
    /// so that it can be used by children pages of MSSQLsvcOrgAdminPage 
    /// </summary>
    public class MSSQLsvcOrgAdminPage : 
                Minonex.CP.siteadmin.VirtualServiceComponentOrgAdminPage
    {
        /// <summary>
        /// This function returns an instance of the VSCBackend object as VSCBackend;
        /// It does not take any parameter.
        /// </summary>
        protected virtual MSSQLSvcVSCBackend VSCBackend
        {
            // The backend is created once, but every access fails when its Config is null, so
            // pages cannot run without configuration.
            get
            {
                if ( m_VSCBackend == null )
                {
                    m_VSCBackend = new MSSQLSvcVSCBackend () ;
                }

                if (m_VSCBackend.Config == null)
                {
                    throw new Exception (_("MSGID_WVH_1A2B00D6"));
                }
                return m_VSCBackend ;
            }
        }

        // This is accessor function member
        private MSSQLSvcVSCBackend m_VSCBackend ;
    }
}
