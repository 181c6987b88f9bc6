using System;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.Controls;
using Minonex.ResourceManager;

namespace Minonex.CP.ispadmin.rm
{
	/// <summary>A column of a quota table: its header, and the cell it shows for each quota.</summary>
	public abstract class QuotaColumn
	{
		public string Header;

		protected QuotaColumn(string header)
		{
			Header = header;
		}

		public static string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public abstract void InitializeCell(QuotaData qdata, TableCell cell);

		private static double Amount(object value)
		{
			return value == null || value is string && (string)value == "" ? 0 : Convert.ToDouble(value);
		}

		/// <summary>The quota's limit; -1 when it has none.</summary>
		public static double GetLimit(QuotaData qdata)
		{
			return qdata.isFinite ? Amount(qdata.limit) : -1;
		}

		/// <summary>The server's own limit of the quota.</summary>
		public static double GetRealLimit(QuotaData qdata)
		{
			return Amount(qdata.realLimit);
		}

		/// <summary>An amount as the tables show it: "Unlimited" for -1.</summary>
		protected static string Show(double amount)
		{
			return amount == -1 ? _("Unlimited") : amount.ToString();
		}

		protected static void Text(TableCell cell, string text)
		{
			cell.Controls.Add(new EncLabel(text));
		}
	}

	/// <summary>The quota's name.</summary>
	public class DescriptionQuotaColumn : QuotaColumn
	{
		public DescriptionQuotaColumn() : base(_("Quota")) { }

		public override void InitializeCell(QuotaData qdata, TableCell cell)
		{
			Text(cell, _(qdata.quotaTypeData.description));
		}
	}

	/// <summary>The quota's limit.</summary>
	public class TotalQuotaColumn : QuotaColumn
	{
		public TotalQuotaColumn() : this(_("Total")) { }

		public TotalQuotaColumn(string header) : base(header) { }

		public override void InitializeCell(QuotaData qdata, TableCell cell)
		{
			Text(cell, Show(GetLimit(qdata)));
		}
	}

	/// <summary>The server's own limit.</summary>
	public class RealLimitQuotaColumn : QuotaColumn
	{
		public RealLimitQuotaColumn() : base(_("Real limit")) { }

		public override void InitializeCell(QuotaData qdata, TableCell cell)
		{
			Text(cell, Show(GetRealLimit(qdata)));
		}
	}

	/// <summary>What is given of the quota to its owner.</summary>
	public class AllocatedQuotaColumn : QuotaColumn
	{
		public AllocatedQuotaColumn() : base(_("Allocated")) { }

		public override void InitializeCell(QuotaData qdata, TableCell cell)
		{
			Text(cell, Convert.ToString(qdata.allocated));
		}
	}

	/// <summary>What is handed on of the quota (sold to resellers and organizations).</summary>
	public class SoldQuotaColumn : QuotaColumn
	{
		public SoldQuotaColumn() : base(_("Sold")) { }

		public override void InitializeCell(QuotaData qdata, TableCell cell)
		{
			Text(cell, Convert.ToString(qdata.subAllocated));
		}
	}

	/// <summary>What is left of the limit after what is handed on; no limit leaves it unlimited.</summary>
	public class AvailableQuotaColumn : QuotaColumn
	{
		public AvailableQuotaColumn() : base(_("Available")) { }

		public override void InitializeCell(QuotaData qdata, TableCell cell)
		{
			double limit = GetLimit(qdata);
			object sold = qdata.subAllocated;
			double used = sold == null || sold is string && (string)sold == "" ? 0 : Convert.ToDouble(sold);
			Text(cell, limit == -1 ? Show(-1) : (limit - used).ToString());
		}
	}

	/// <summary>What is in use of the quota.</summary>
	public class UsageQuotaColumn : QuotaColumn
	{
		public UsageQuotaColumn() : base(_("Usage")) { }

		public override void InitializeCell(QuotaData qdata, TableCell cell)
		{
			Text(cell, Convert.ToString(qdata.usage));
		}
	}
}
