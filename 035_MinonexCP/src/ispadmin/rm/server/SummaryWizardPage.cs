/*
 * Shows the read-only last step of server registration: a view-mode form with the server name,
 * description, warning level and pool, followed by a quota table for the selected service.
 * CreateChildControls builds both controls. LoadPageData then fills the form from the wizard's
 * resource and pool data, so it relies on _summaryForm already existing. SavePageData stores
 * nothing, because this step adds no data.
 */
using System.Web.UI;
using System.Collections;
using System.Collections.Specialized;

using Minonex.Lib.UI.TreeWizard;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI;

namespace Minonex.CP.ispadmin.rm.server
{
	/// <summary>
	/// Summary page for server registration
	/// </summary>
	public class SummaryWizardPage : WizardPage
	{
		// Controls
		private FormTable _summaryForm;
		private OverviewServiceQuotaTable _QuotaTable;
		
		public SummaryWizardPage(string id, TreeNode t, Hashtable data)
			: base(id, t, data)
		{
			return;
		}

		public override void Initialize(Hashtable initData)
		{
			Title = _("MSGID_645");
			Description = _("MSGID_1068");
		}

		new public RegisterServerWizard Wizard
		{
			get	{ return (RegisterServerWizard)base.Wizard; }
		}

		public override void SetDefaultPageData(IDictionary data)
		{
			return;
		}

		protected override void LoadPageData(IDictionary data)
		{
			// load resource data from wizard into form
			ResourceDataAccessor rm = new ResourceDataAccessor(Wizard.ResourceData);
			
			// Keys must equal the row names added in CreateChildControls; for example
			// "ResourcePoolName" fills the server pool row.
			ListDictionary init = new ListDictionary();
			init["ResourceName"] = rm.ResourceName;
			init["ResourceDesc"] = rm.Description;
			init["ResourcePoolName"] = Wizard.PoolData.name;
			init["ResourceWarningLevel"] = rm.WarningLevel;
			
			_summaryForm.SetFormProperties(init);
		}
		
		protected override void SavePageData(IDictionary data)
		{
		    // empty
		}


		protected override void CreateChildControls()
		{
			// build summary form
			_summaryForm = new FormTable();
			_summaryForm.Title = _("MSGID_270");		// Server information
			// View mode, together with HasButtons set to false below, makes the form display-only.
			_summaryForm.Mode = FormTableMode.View;

			_summaryForm.Rows.Add(new FQDNRow("ResourceName", _("MSGID_1035")));			// Server name
			_summaryForm.Rows.Add(new TextBoxRow("ResourceDesc", _("MSGID_535")));		// Description
			WarningRow r = new WarningRow("ResourceWarningLevel", _("MSGID_862"));		// Warning level | %
			r.Unit = Units.Percent;
			_summaryForm.Rows.Add(r);
			TextBoxRow rp = new TextBoxRow("ResourcePoolName", _("MSGID_617"));			// Server pool
			_summaryForm.Rows.Add(rp);
			
			_summaryForm.HasButtons = false;
			Controls.Add(_summaryForm);
			
			// space
			Controls.Add(HtmlUtil.Br());

			// add quota table
			_QuotaTable = new OverviewServiceQuotaTable(Wizard.SelectedServiceInfo, Wizard.Quotas);
			_QuotaTable.DisplayRealLimits = true;
			Controls.Add(_QuotaTable);
		}
	}
}
