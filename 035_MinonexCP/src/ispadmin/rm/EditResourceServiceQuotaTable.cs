using System;
using System.Collections;
using System.Web.UI.WebControls;
using Minonex.ResourceManager;

namespace Minonex.CP.ispadmin.rm
{
	/// <summary>A server's quotas to change: the limit sold from it ("X" + quota id) and its real limit ("R" + quota id).</summary>
	public class EditResourceServiceQuotaTable : ResourceServiceQuotaTable
	{
		private Hashtable _quotaControls = new Hashtable();

		protected override void InitializeQuotaColumns()
		{
			QuotaColumns.Add(new DescriptionQuotaColumn());
			QuotaColumns.Add(new EditResourceTotalQuotaColumn(_("Total"), _quotaControls));
			QuotaColumns.Add(new EditResourceRealLimitQuotaColumn(_("Real limit"), _quotaControls));
		}

		/// <summary>The server's quotas with the limits entered (-1: no limit).</summary>
		public QuotaData[] getQuota()
		{
			EnsureChildControls();
			ArrayList quotas = new ArrayList();
			foreach (QuotaData quota in GetServiceQuotaDatas())
			{
				TextBox limit = _quotaControls["X" + quota.id] as TextBox;
				TextBox real = _quotaControls["R" + quota.id] as TextBox;
				if (limit != null && limit.Text.Trim() != "")
				{
					double amount = Double.Parse(limit.Text);
					quota.isFinite = amount != -1;
					quota.limit = amount;
				}
				if (real != null && real.Text.Trim() != "")
					quota.realLimit = Double.Parse(real.Text);
				quotas.Add(quota);
			}
			return (QuotaData[])quotas.ToArray(typeof(QuotaData));
		}
	}
}
