/*
 * Lists the configured skins in a fliplist. RenderForm creates a SkinList bound to a SkinListData
 * source, wraps it in a panel and hands the panel's HTML to the page. The source fetches a
 * DataTable of skins from the provisioning engine. Each row offers apply and preview actions that
 * link to uaApplySkin.aspx with the row's ID and a settings value.
 */
namespace Minonex.CP.useradmin.Skins
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data;

	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Fliplist;

	using Minonex.WVH;
	using Minonex.CP.Lib;
	using Minonex.CP.siteadmin.items;
	using Minonex.CP.common.widgets.plans;
	using Minonex.CP.services;

    public class UASkinList : UserAdminPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		private SkinList m_skinlist;
		/// <summary>
		/// Created once per page object and reused as the data source whenever RenderForm builds a
		/// new list.
		/// </summary>
		private UASkinList.SkinListData m_skinlistdata = new UASkinList.SkinListData();

		private Html html = new Html();
		private WebControl _totalContainer;		

		private void Page_Load(object sender, System.EventArgs e)
		{
            
		}

		/// <summary>
		/// UASkinList
		/// </summary>
		public override void RenderForm()
		{
			this.m_skinlist = new SkinList();
			ToolbarLink tl = new ToolbarLink();

			this.m_skinlist.DataSource = this.m_skinlistdata;
			this.HelpId = "appliance_skins";

			this.m_skinlist.Command += new CommandEventHandler(this.List_Action_Handler);

			_totalContainer = new Panel();

			this._totalContainer.Controls.Add(this.m_skinlist);
                 
			// Uses the same message id as the list title, so the page name and the list heading
			// match.
			Globals.PageNameValue = _("MSGID_12459150");
			this.html.Add(_totalContainer);

			this.SetHtml(html);
		}

		/// <summary>
		/// Handles commands raised by the skin list
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void List_Action_Handler(Object sender, CommandEventArgs e)
		{            
		}

        /// <summary>
        /// Displays the list of skins
        /// </summary>
		internal class SkinList : Fliplist
		{
			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);

                // A fixed ID keeps the control's client and postback naming the same across
                // requests.
                this.ID = "SkinList";
				this.Title = this._("MSGID_12459150");

                // The column is keyed on the ID field, and that value fills the {0} placeholder in
                // each action URL below.
                ActionsColumn actionCol = new ActionsColumn("ID");

                //apply default skin
                ActionLink link = new ActionLink(ActionType.Command,
                    "uaApplySkin.aspx?ID={0}&settings=" + Constants.SKIN_CONFIG_CURRENT);
                link.Init("apply", _("MSGID_FDEE50D"));
                actionCol.Actions += link;

                //apply a preview skin
                ActionLink preview = new ActionLink(ActionType.Command,
                    "uaApplySkin.aspx?ID={0}&settings=" + Constants.SKIN_CONFIG_PREVIEW);
                preview.Init("Preview", _("MSGID_2BE125B1"));
                actionCol.Actions += preview;

                // Clicks on either action are passed to ParentCommandHandler rather than being
                // handled inside the column.
                actionCol.Command += new CommandEventHandler(this.ParentCommandHandler);
                AddColumn(actionCol);

                AddColumn("SkinName", this._("MSGID_22864050"), true, false, false);
				
			}
		}

        /// <summary>
        /// Retrieve the skin list
        /// </summary>
		internal class SkinListData : DataSource
		{
			protected override DataView GetData()
			{
				IProvEngineConn pec = ConnectionManager.CurrentProvEngine();
				DataTable dt = pec.GetSkinsListConfig(null);
								
				// Returns the table's default view, so no sorting or filtering is applied here.
				return dt.DefaultView;
			}
		}

	}
}
