using System;
using System.Collections;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.ResourceManager;
using Minonex.CP.ispadmin.rm;

namespace Minonex.CP.ispadmin.reseller
{
	/// <summary>
	/// Capacity to sell to a reseller (or take back from it): the service's quotas with what the reseller
	/// has now, and a field per quota for the amount (when taking back, at most what it has). Quotas gives
	/// the amounts entered (-1: no limit; fields left empty count as 0).
	/// </summary>
	public class EditCapacityQuotaTable : SpecialServiceInfo_QuotaTable
	{
		private string _header;
		private bool _isRevoke;
		private Hashtable _quotaControls = new Hashtable();

		public EditCapacityQuotaTable(ServiceInfo sinfo, string header, ResellerServiceInfo[] capacity, bool isRevoke)
			: base(sinfo, capacity)
		{
			_header = header;
			_isRevoke = isRevoke;
			ShowAllocated = true;
		}

		public EditCapacityQuotaTable(ServiceInfo sinfo, string header, ResellerServiceInfo capacity, bool isRevoke)
			: this(sinfo, header, new ResellerServiceInfo[] { capacity }, isRevoke) { }

		protected override void InitializeQuotaColumns()
		{
			base.InitializeQuotaColumns();
			QuotaColumns.Add(new EditServiceTotalQuotaColumn(_header, _quotaControls, _isRevoke));
		}

		/// <summary>The amounts entered, one quota per field.</summary>
		public QuotaData[] Quotas
		{
			get
			{
				EnsureChildControls();
				ArrayList quotas = new ArrayList();
				ArrayList templates = new ArrayList(GetServiceQuotaDatas());
				foreach (object component in GetServiceComponentObjects())
					templates.AddRange(GetServiceComponentQuotaDatas(component));
				foreach (QuotaData template in templates)
				{
					TextBox box = _quotaControls[QGQT2String(template)] as TextBox;
					if (box == null)
						continue;
					QuotaData q = new QuotaData();
					q.quotaGroupId = template.quotaGroupId;
					q.quotaTypeId = template.quotaTypeId;
					q.quotaTypeData = template.quotaTypeData;
					double amount = box.Text.Trim() == "" ? 0 : Double.Parse(box.Text);
					q.isFinite = amount != -1;
					q.limit = amount;
					quotas.Add(q);
				}
				return (QuotaData[])quotas.ToArray(typeof(QuotaData));
			}
		}
	}
}
