using System;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI
{
	/// <summary>Text that a control shows goes through the string table.</summary>
	public interface IGlobalization
	{
		string _(string text);
	}

	/// <summary>A table the panel's sections (dashboards, overviews) are built on; its texts are localized.</summary>
	public class MinonexTable : Table, IGlobalization
	{
		private TitleTableRow titleRow;

		/// <summary>The table's heading row (first row), made on first use.</summary>
		public TitleTableRow TitleRow
		{
			get
			{
				if (titleRow == null)
				{
					titleRow = new TitleTableRow();
					Rows.AddAt(0, titleRow);
				}
				return titleRow;
			}
		}

		public string _(string text)
		{
			return GlobalStrings.GetString(text);
		}
	}
}
