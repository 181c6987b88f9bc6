using System;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.UI;
using Minonex.Lib.UI.ShortCut;

namespace Minonex.CP.ispadmin.svc_comp_inst
{
	/// <summary>
	/// Renders one shortcut table with one section and one group for the current service component
	/// instance.
	/// </summary>
	public class shortcuts : ServiceComponentInstancePage
	{
        #region Page Load and Init Methods

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

        protected override void OnInit(System.EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit so that Page_Load is wired to Load
            // before any base initialization happens.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #endregion

        #region Contol Creation and Rendering

        /// <summary>
        /// Render the main content of this page.  That is, everything between
        /// the title bar and footer (if applicable).
        /// </summary>
        public override void RenderForm()
        {
            Html _html = new Html();

            ServiceComponentInstanceData sci = base.ServiceComponentInstanceData;

            ShortCutTable _shortCutTable = new ShortCutTable();
            _shortCutTable.Title = _("MSGID_160");
            // The page name and the table title both use the same message ID, so the two always
            // match.
            CP.Lib.Globals.PageNameValue = _("MSGID_160");
            _shortCutTable.Description = _("MSGID_806");
            ShortCutSection _shortCutSection = new ShortCutSection();
            _shortCutTable.Sections.Add(_shortCutSection);

            IServiceComponentInstance sciClient = ServiceManager.GetServiceComponentInstance(sci);

            if(sciClient == null)
            {
                // Response.Redirect with one argument ends the request by throwing
                // ThreadAbortException, so the later dereferences of sciClient are never reached
                // when it is null.
                Response.Redirect(Globals.ISPAdminPath);
            }

            ShortCutGroup _shortCutGroup = new ShortCutGroup(sciClient.IconURL,
                    _(sci.DisplayName), sciClient.OverviewPageURL);
            _shortCutSection.Groups.Add(_shortCutGroup);

            if(sciClient.ShortcutURLs == null)
            {
                // Same here: the group is already added, but the redirect ends the request before
                // the loop, so a null list never reaches the foreach.
                Response.Redirect(Globals.ISPAdminPath);
            }

            ShortCut _shortCut;
            // An empty list still renders the table with a single group header and no shortcut
            // entries; only a null list redirects.
            foreach(ShortcutLink link in sciClient.ShortcutURLs)
            {
                _shortCut = new ShortCut(link.Text, link.Url, link.Target);
                _shortCutGroup.ShortCuts.Add(_shortCut);
            }

            _html += _shortCutTable;
            SetHtml(_html);
            
        }

        #endregion

	}
}
