/*
 * Toolbar with two fixed entries, one for overviewW3SVC.aspx and one for configureW3SVC.aspx; the
 * constructor's argument is ignored, so every instance shows the same items.
 */
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;

namespace Minonex.Services.w3svc
{
    public class W3SvcISPSingularToolbar : IEToolbar
    {
        public W3SvcISPSingularToolbar (String singularobject)
        {
        }

        override protected void OnInit(System.EventArgs e)
        {
          AddItem(_("MSGID_WVH_13E478CA"), "overviewW3SVC.aspx", "overviewW3SVC");
          AddItem(_("MSGID_WVH_3763DA31"), "configureW3SVC.aspx", "configureW3SVC");
        }
    }
}
