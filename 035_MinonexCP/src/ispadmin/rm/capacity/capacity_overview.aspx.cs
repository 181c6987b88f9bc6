/*
 * Admin-only, read-only overview of one capacity: a details form for the pool and a service quota
 * table that shows usage only once the capacity is provisioned. On the first request the form is
 * filled from the loaded capacity data. A missing capacity, or any other failure, stores an error
 * in the session and redirects to the root page.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.Web.UI.WebControls;

using Minonex.CP.common.widgets;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.rm.capacity
{
	[SecRoleAccess(SecondaryLoginRole.Admin)]
	public class capacity_overview : CapacityPage
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			if (! Page.IsPostBack)
			{ 
				try
				{
					EnsureChildControls();
				
					// The form exists only after RenderCanvas has run, so loading is skipped
					// otherwise.
					if (m_CapacityForm != null)
					{
						CapacityDetails capacityDetails = CapacityDetails;
						
						if ((capacityDetails == null) || (capacityDetails.CapacityData == null))
						{
							throw new InternalErrorException(_("MSGID_1189"));
						}

						m_CapacityForm.LoadForm(capacityDetails.CapacityData);
					}
				}
				catch(Exception ef)
				{
					SetSessionErrorMessage(_("MSGID_423"),ef);
					Response.Redirect(Globals.CurrentRootPath);
				}
			}
		}

		CapacityInfoForm m_CapacityForm = null;
		CapacityServiceQuotaTable m_QuotaTable = null;

		public override void RenderCanvas(ref Html html)
		{
			m_CapacityForm = new CapacityInfoForm(PoolID); 
			
			string HelpIdPostFix=Minonex.CP.Lib.Globals.LoginLevelData["rHelpID"].ToString();
			HelpId = HelpIdPostFix;
			
            m_CapacityForm.Mode = FormTableMode.ReadOnlyForm;
			m_CapacityForm.HasButtons = false;
			m_CapacityForm.Title = _("MSGID_270");
			html += m_CapacityForm;
			html += HtmlUtil.Br();

			m_QuotaTable = new CapacityServiceQuotaTable(CapacityDetails);
			m_QuotaTable.ShowAllocated = false;

			if (IsProvisioned == true) 
			{
				m_QuotaTable.ShowUsage = true;
			}
			else
			{
				m_QuotaTable.ShowUsage = false;
			}
			html += m_QuotaTable;
		}

		/// <summary>
		/// True only when the capacity loaded and has a resource id; a failed load counts as not
		/// provisioned.
		/// </summary>
		bool IsProvisioned
		{
			get
			{
				CapacityDetails capacityDetails = CapacityDetails;
				
				if ((capacityDetails == null) || (capacityDetails.CapacityData == null))
				{
					return false;
				}
						
				if (capacityDetails.CapacityData.resourceId != null)
				{
					return true;
				}
								
				return false;
			}
		}
	}
}
