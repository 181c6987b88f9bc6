/*
 * Final page of the reseller wizard. It shows a read-only summary of the reseller being created
 * and, for each selected service, its pool (when pools are enabled) and an overview of its quotas.
 * All per-service values come from rw.Data["servicesSettings"], keyed by service id, using the
 * poolname, serviceQuotas and serviceComponentQuotas entries that
 * ServiceConfigWizardPage.SavePageData writes. CreateChildControls builds the controls, and
 * LoadPageData only fills the summary form.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Wizard;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.ResourceManager;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.ispadmin.rm;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin.reseller
{
	/// <summary>
	/// Summary wizard page for the reseller wizard.
	/// </summary>
	public class SummaryWizardPage : WizardPage
	{
		protected EditResellerForm _summaryForm;
		protected int numServices;
		/// <summary>
		/// Indexed like rw.SelectedServices; without pools every entry stays null.
		/// </summary>
		protected FormTable[] _poolForms;
		protected rm.OverviewServiceQuotaTable[] _quotaTables;

		public SummaryWizardPage(Wizard wizard) : base(wizard)
		{
			Title = _("MSGID_645");
			Description = _("MSGID_900");
		}

		/// <summary>
		/// Returning null gives no page after this one.
		/// </summary>
		public override Type NextPage { get { return null; } }

		protected virtual void SetDefaultPageData (IDictionary data)
		{
		}

		protected override void LoadPageData(IDictionary data)
		{
			ResellerWizard rw = (ResellerWizard) Wizard;
			CreateResellerInfo c = rw.GetCreateResellerInfo();
			// fill in reseller information
			
			// get the reseller created if possible;
			ResellerData resellerData = c.Reseller;
			// The summary form stays empty when no reseller data is available.
			if(resellerData != null)
			{
				_summaryForm.LoadFormWithResellerData(resellerData);
			}
			
			return;
		}
		
		protected override void SavePageData(IDictionary data)
		{
			// nothing to save
		}

		protected override void CreateChildControls()
		{
			_summaryForm = new EditResellerForm();
			_summaryForm.Help = new ContextHelp("add_reseller_step6", ConnectionManager.CurrentProvEngine().Login.IsResAdmin);
            _summaryForm.Title = _("MSGID_270");
			_summaryForm.Mode = FormTableMode.Summary;
			_summaryForm.HasButtons = false;
			Controls.Add(_summaryForm);
			Controls.Add(HtmlUtil.Br());
			
			ResellerWizard rw = (ResellerWizard) Wizard;
			
			ComponentBundle[] selectedServices = rw.SelectedServices;
			
			numServices = selectedServices.Length;
			
			_poolForms = new FormTable[numServices];
			_quotaTables = new OverviewServiceQuotaTable[numServices];
			
			for (int i = 0; i < numServices; i++) {
				ServiceInfo sinfo = (ServiceInfo)selectedServices[i];
				int svid = sinfo.Service.ServiceID.ID;
				// Each selected service needs an entry in servicesSettings holding these keys; a
				// missing entry gives null, and the chained cast-and-index throws.
				IDictionary serviceQuotaDict = (IDictionary)((IDictionary)((IDictionary)rw.Data["servicesSettings"])[svid])["serviceQuotas"];
				IDictionary serviceComponentQuotaDict = (IDictionary)((IDictionary)((IDictionary)rw.Data["servicesSettings"])[svid])["serviceComponentQuotas"];

				if(Globals.HasPools)
				{
					string poolname = (string)((IDictionary)((IDictionary)rw.Data["servicesSettings"])[svid])["poolname"];
					_poolForms[i] = CreatePoolSelectionForm(i, poolname);
					Controls.Add(_poolForms[i]);
				}
				
				// The table gets the service-level and component-level quotas merged into one
				// array.
				_quotaTables[i] = new OverviewServiceQuotaTable (sinfo, GetQuotas (sinfo, serviceQuotaDict, serviceComponentQuotaDict));
				
				Controls.Add(_quotaTables[i]);
				Controls.Add(HtmlUtil.Br());
			}
		}
		/// <summary>
		/// Service quotas come first, then each component's quotas in ServiceComponents order;
		/// svcquotas must be a Hashtable.
		/// </summary>
		private QuotaData[] GetQuotas (ServiceInfo sinfo, IDictionary svcquotas, IDictionary serviceComponentQuotaDict) 
		{
			ArrayList qd = new ArrayList ();
			qd.AddRange (
				ispadmin.rm.server.RegisterServerWizard.QuotaHashAsQuotaData ((Hashtable)svcquotas));
			// get the component versions
			foreach (ServiceComponentData scd in sinfo.ServiceComponents) {
				int id = scd.ServiceComponentID.ID;
				// Components with no entry, or whose entry is not a Hashtable, add nothing.
				if (serviceComponentQuotaDict.Contains (id)) {
					Hashtable hash = (serviceComponentQuotaDict[id] as Hashtable);
					if (hash != null) {
						qd.AddRange (
							ispadmin.rm.server.RegisterServerWizard.QuotaHashAsQuotaData (hash));
					}
				}
			}
			return (QuotaData[])qd.ToArray (typeof (QuotaData));
		}
		
		private FormTable CreatePoolSelectionForm (int i, string poolname) {
			FormTable form = new FormTable();
			
			form.Mode = FormTableMode.Edit;
			form.HasButtons = false;
			form.Title = _("MSGID_373");
			// The index suffix gives each service's form its own row key, for example poolname2
			// for the third service, and the same key is used to set its value below.
			TextBoxRow poolstr = new TextBoxRow($"poolname{i}",_("MSGID_1138"));
			poolstr.AddStyle = FormTableRowStyle.ReadOnly;
			poolstr.AddStyle = FormTableRowStyle.ReadOnly;

			form.Rows.Add(poolstr);
			
			ListDictionary dict = new ListDictionary();
			dict[$"poolname{i}"] = poolname;
			form.SetFormProperties(dict);
			return form;
		}
	}
}
