/*
 * Shows the site administrator a sortable list of skins, with a dropdown that can narrow it to
 * skins owned by the working site's organisational unit. RenderForm builds the filter row and the
 * list control, adds the list's add link and wires its commands. OnPreRender then sets the filter
 * and sort on the shared SkinListData and refreshes the list, so it depends on RenderForm having
 * already created ddshowskin and m_skinlist. List_Action_Handler handles the list's commands: it
 * deletes a skin or opens the editor, and turns each refusal into an error message on the page.
 */
namespace Minonex.CP.siteadmin.Skins
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI.WebControls;

    using Minonex.CP.Lib;
    using Minonex.Lib;
    using Minonex.Lib.DataBase;
    using Minonex.WVH;
    using Minonex.Lib.UI;
    using Minonex.Lib.UI.Controls;

    using System.ComponentModel;
    using System.Web.UI;

    public class SASkinList : SiteAdminPage
    {
        private SkinList m_skinlist;

        /// <summary>
        /// A new instance comes with each page instance, so a filter set in OnPreRender lasts only
        /// for the current request; when the first dropdown entry is selected, no filter is set at
        /// all.
        /// </summary>
        private SkinListData m_skinlistdata = new SkinListData();
        WebControl _totalContainer;
        Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
        DropDownList ddshowskin;
        void Page_Load(object sender, EventArgs e)
        {

        }

        protected override void OnPreRender(EventArgs e)
        {
            // Index 1 is the second of the two entries added in RenderForm, and it keeps only rows
            // whose OUID equals the working site's OU id; for example, OU 42 gives the comparison
            // OUID = 42.
            if (this.ddshowskin.SelectedIndex == 1)
            {
                SiteInfo siteInfo = new SiteInfo();
                siteInfo = Globals.WorkingSiteInfo();
                int ou_id = siteInfo.Site.OUID.ID;
                Minonex.Lib.DataBase.Comparison cmp = new Minonex.Lib.DataBase.Comparison("OUID", ou_id);
                m_skinlistdata.SetFilter(cmp, false);
            }
            // Rows are always sorted by SkinName, with the direction taken from the list control's
            // SortAscending, before UpdateData reloads the list.
            m_skinlistdata.SetSortBy("SkinName", m_skinlist.SortAscending, false);
            m_skinlist.UpdateData();
            base.OnPreRender(e);
        }

        public override void RenderForm()
        {
            MinonexTable filterTable = new MinonexTable();
            TableRow row1 = new TableRow();
            TableCell cell1 = new TableCell();
            cell1.CssClass = "tableContent-leftColumn";
            EncLabel lbl = new EncLabel(_("MSGID_758"));
            lbl.CssClass = "subhead";
            cell1.Controls.Add(lbl);
            cell1.Controls.Add(HtmlUtil.nbsp(2));
            ddshowskin = new System.Web.UI.WebControls.DropDownList();
             ddshowskin.Items.Add(_("MSGID_17004977"));
            ddshowskin.Items.Add(_("MSGID_12E0A201"));

            cell1.Controls.Add(ddshowskin);
            cell1.Controls.Add(HtmlUtil.nbsp(2));

            System.Web.UI.WebControls.Button btnGo = new System.Web.UI.WebControls.Button();
            btnGo.Text = _("MSGID_304E911A");
            btnGo.CssClass = "button";
            // Clicking the button posts the page back so that OnPreRender reads the new dropdown
            // selection; the handler itself does nothing.
            btnGo.Command += new System.Web.UI.WebControls.CommandEventHandler(btnGo_Command);
            cell1.Controls.Add(btnGo);
            row1.Cells.Add(cell1);
            filterTable.Rows.Add(row1);
            html = html + filterTable;
            this.m_skinlist = new SkinList();
            // The add link passes ID=0 to the same editor page that the edit command opens with a
            // real skin id.
            ToolbarLink AddSkin = new ToolbarLink(_("MSGID_1EACE97"), "saeditskin.aspx?ID=0");
            this.m_skinlist.GlobalActions.Add(AddSkin);
            this.m_skinlist.DataSource = this.m_skinlistdata;
            HelpId = "appliance_skins";
            this.m_skinlist.Command += new System.Web.UI.WebControls.CommandEventHandler(this.List_Action_Handler);
            this._totalContainer = new Panel();
            this._totalContainer.Controls.Add(m_skinlist);
            html.Add(this._totalContainer);
            this.SetHtml(html);
        }

        private void btnGo_Command(object sender, CommandEventArgs e)
        {
            
        }
        private void List_Action_Handler(object sender, CommandEventArgs e)
        {
            // Deletes the skin named by the command argument and goes back to the default page.
            // Each known refusal exception has its own message, and any other failure shows the
            // raw exception text.
            if (e.CommandName == "remove")
            {
                try
                {
                    IProvEngineConn pec = ConnectionManager.CurrentProvEngine();
                    string id = (string)e.CommandArgument;
                    ProvEngine.DeleteSkin(id);
                    Response.Redirect("..\\default.aspx", false);
                }
                catch (SystemGeneratedSkinDeletionException)
                {
                    SetErrorMessage(_("MSGID_102E"));

                }
                catch (SkinOwnersCanDeleteException)
                {

                    SetErrorMessage(_("MSGID_103E"));
                }
                catch (SkinIsDefaultException)
                {
                    SetErrorMessage(_("MSGID_100E"));
                }
                catch (Exception ex)
                {
                    SetErrorMessage(ex.Message);

                }
            }
            else if (e.CommandName == "edit")
            {
                try{
                string id = (string)e.CommandArgument;
                IProvEngineConn pec = ConnectionManager.CurrentProvEngine();
                
                // Fetches the skin row by ID so its flags can be checked before the editor opens;
                // if no row matches, Rows[0] throws and the generic catch shows the prefixed
                // message.
                SearchObject search=new SearchObject();
                search.AddComparison("ID", id);
                DataTable dt = pec.GetSkinsList(search);
                SiteInfo siteInfo = new SiteInfo();
                siteInfo = Globals.WorkingSiteInfo();
                int ou_id = siteInfo.Site.OUID.ID;
                // A skin whose systemgenerated column is 1, or whose owner OU differs from the
                // working site's, is refused by throwing an exception that the catches below turn
                // into a message, so only an allowed skin reaches the redirect.
                if ((int.Parse(dt.Rows[0]["systemgenerated"].ToString()) == 1))
                    
                    throw new SkinSystemGeneratedException();
                
                

                
                if (int.Parse(dt.Rows[0]["ouid"].ToString()) != ou_id)
                {

                    throw new SkinOwnersCanEditException();
                }
               
               Response.Redirect("saeditskin.aspx?ID=" + id);
}
                catch (SkinSystemGeneratedException)
                {
                    SetErrorMessage(_("MSGID_F981D3D"));

                }
                catch (SkinOwnersCanEditException)
                {
                    SetErrorMessage(_("MSGID_293605AA"));
                 
                }
                catch (SkinIsDefaultException)
                {
                    SetErrorMessage(_("MSGID_100E"));
                }
                catch (Exception ex)
                {
                    SetErrorMessage(_("MSGID_305B9AF6") + ex.Message);
                  
                }
            }
           
            
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            this.InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new EventHandler(this.Page_Load);

        }
    }
}
