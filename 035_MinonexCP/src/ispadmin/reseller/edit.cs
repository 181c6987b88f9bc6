/*
 * Admin-only page for editing a reseller. RenderCanvas creates the form in transactional update
 * mode and wires its buttons. InitializePageData loads the form from ResellerInfo and caches the
 * original reseller data. On a valid save, UpdateReseller merges the form input into that cached
 * original, keys it by the short name and sends it to the provisioning engine.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.CP;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.reseller
{
	[SecRoleAccess(SecondaryLoginRole.ADMIN)]
	public class edit : ResellerBasePage
	{	
		/// <summary>
		/// Created in RenderCanvas. InitializePageData and UpdateReseller both dereference it, so
		/// they rely on RenderCanvas having run first.
		/// </summary>
		private EditResellerForm _reseller_form;
		
		protected override void InitializePageData() 
		{
			// just loadform, no retrieveform here, retrieveform is called on submit
			// to alert the appliance to changes
			_reseller_form.LoadForm(ResellerInfo);
			// the following data is needed for actual update
			AddToCache("orig_resellerdata", ResellerInfo.Reseller);
		}
		
		protected override void RenderCanvas()
		{
			Html html = new Html();
			_reseller_form = new EditResellerForm();
			_reseller_form.Mode = FormTableMode.TransactionalUpdate;
			
			HelpId = "edit_reseller";
			// add buttons
			_reseller_form.HasButtons = true;			
			_reseller_form.Command += new CommandEventHandler(Form_Action_Handler);
			
			html += _reseller_form;
			SetHtml(html);
		}
		
		private void Form_Action_Handler(Object sender,CommandEventArgs e) 
		{
			switch (e.CommandName) 
			{
				case "cancel":
					Response.Redirect("overview.aspx", false);
					break;
				case "save":
					if (Page.IsValid)
						UpdateReseller();
					break;
			}
		}
		
		private void UpdateReseller()
		{
			// previous reseller.
			ResellerData orig_reseller = (ResellerData) GetFromCache("orig_resellerdata");
			// this is the new info submitted by the subadmin
			ResellerData newinfo = _reseller_form.GetResellerData(orig_reseller);
			
			// A null or empty short name sets an error message about the unknown reseller name.
			if (newinfo.ShortName == null || "" == newinfo.ShortName)
			{
                UpdateOrgErrorException uoeex = new UpdateOrgErrorException("Reseller Name is unknown");
				SetErrorMessage("Cannot update Reseller", uoeex);
			}
			// The key is built from the submitted short name and stored on the data, so the record
			// and the key sent to the engine agree.
			OUKey ouid = new OUKey(newinfo.ShortName);
			newinfo.OUID = ouid;

			try 
			{
				((IProvEngine) ProvEngine).SetResellerData(ouid, newinfo);
				Response.Redirect("overview.aspx", false);
			} 
			catch (Exception ex) 
			{
				// The redirect happens only on success. On failure the user stays on the form with
				// the error shown.
				SetErrorMessage(_("MSGID_548"), ex);
			}
		}
	}
}
