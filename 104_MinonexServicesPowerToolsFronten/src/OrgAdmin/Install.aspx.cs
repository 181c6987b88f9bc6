/*
 * Installs a power tool instance. The options form is built from the tool's XML description and
 * shows only options flagged for install. On first load it is filled with the backend's instance
 * configuration, and on submit the entered properties go to the backend Install call before the
 * page redirects to the installation list.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Pages;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.Services.PowerTools.Frontend.OrgAdmin
{
	public class Install : SinglePowerToolOrgAdminPage
	{
		protected FormTable OptionsTable;

		protected PowerToolXMLData _ptdata;
		protected override void OnLoad(EventArgs e)
		{
			if( !Page.IsPostBack )
			{
				// Builds the child controls first so that OptionsTable exists before its
				// properties are set.
				EnsureChildControls();
				IDictionary	formProps = VSCBackend.GetInstanceConfiguration( this._typeid,SiteInfo );
				OptionsTable.SetFormProperties( formProps );
			}
			base.OnLoad (e);
		}

		public override void RenderForm()
		{
			_ptdata = VSCBackend.GetPowerToolXMLData( _typeid );
			Globals.LoginLevelData["PowerToolName"] = _ptdata.Name + " " + _ptdata.Key.Version;
			Html hOut = new Html();
			OptionsTable = new OptionsFormTable( this._ptdata,new OptionsFormCondition(IsInstall),this.SiteInfo.Site.Name );
			OptionsTable.Title = _ptdata.Name + " " + _ptdata.Key.Version;
			OptionsTable.Mode = FormTableMode.Add;
			OptionsTable.HasButtons = true;
			OptionsTable.Command += new System.Web.UI.WebControls.CommandEventHandler(HandleButtonClick);
			HelpId = "wvh_Installing_an_instance_of_a_Power_Tool";
			hOut += OptionsTable;
			SetHtml( hOut );
		}

		static bool IsInstall(PowerToolOption op)
		{
			return op.Install;
		}

		private void HandleButtonClick( object sender, CommandEventArgs e)
		{
			// Cancel skips validation and returns to the tool list without ending the response.
			if ( e.CommandName == "cancel" )
			{
				Response.Redirect( "ListPowerTools.aspx",false );
				return;
			}

			if ( Page.IsValid )
			{
				IDictionary properties = OptionsTable.GetFormProperties();
				try
				{
					VSCBackend.Install(_typeid,SiteInfo,properties );
				}
				catch( Exception ex )
				{
					SetSessionErrorMessage( _("MSGID_WVH_31D80CF3"), ex);
				}
				Response.Redirect( string.Format("ListInstallations.aspx?typeid={0}",_typeid.ID),true );
			}
		}
	}
}
