/*
 * A CheckBoxRow whose edit column holds a DotNetCheckBox, not the base checkbox. Each click first
 * runs the page's ShowWarning script.
 */
using Minonex.Lib.UI.FormTable;
using System.Web.UI.WebControls;
using Microsoft.Web.UI.WebControls;

namespace Minonex.CP.ispadmin.resellersettings
{
	/// <summary>
	/// Summary description for DotNetCheckBoxRow.
	/// </summary>
	public class DotNetCheckBoxRow : CheckBoxRow
	{
		public DotNetCheckBoxRow(string id, string label) : base(id, label)
		{
		}

		public DotNetCheckBoxRow(string id, string label, string pathToImg) : base(id, label, pathToImg)
		{
		}
		public override void CreateRightEditColumn(TableCell cell)
		{
			DotNetCheckBox checkbox = new DotNetCheckBox();
			checkbox.ID = base.ID;
			// The click goes ahead only if ShowWarning returns a true value.
			checkbox.Attributes.Add("onclick", "return ShowWarning(this);");	
			cell.Controls.Add(checkbox);
			// Base-class code that reads or sets m_dataControl now works through this checkbox.
			m_dataControl = checkbox;
		}
	}
}
