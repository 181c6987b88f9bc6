namespace Minonex.CP.login
{
    using System;
    using System.Globalization;
    using System.Threading;
    using Minonex.CP.Lib;
    using Minonex.Lib.UI.I18N;
    using Minonex.WVH;

    // The login itself: the provisioning engine checks the credentials; a refused or failed login
    // shows the engine's reason on the login form.
    public partial class LoginPage
    {
        private void _login(string username, string password, string language, bool singleSignOn)
        {
            try
            {
                IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
                conn.SetLoginInfo(username, password, null, true);
                LoginInfo info = conn.Login;
                Session[ResConsts.Culture] = CultureInfo.GetCultureInfo(language);
                string role;
                switch (info.role)
                {
                    case LoginRole.Administrator: role = "ispadmin"; break;
                    case LoginRole.RSRole: role = "reseller"; break;
                    case LoginRole.Customer: role = "siteadmin"; break;
                    default: role = "useradmin"; break;
                }
                // An unregistered product runs its grace period: the login first says so.
                if (Globals.HasLicensing && conn.GetLicenseInformation().IsGracePeriod)
                    CreateTicketAndRedirect(username, role, language, "GraceperiodMsg.aspx");
                else
                    CreateTicketAndRedirect(username, role, language);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ConnectionManager.Logout();
                SetErrorMessage(_(Helper.GetLocalizedMessage(ex.GetBaseException())));
            }
        }
    }
}
