/*
 * Displays the details of one capacity entry relative to a given pool. The constructor stores the
 * pool id, and OnInit adds the service and source pool rows. LoadForm appends further rows
 * depending on how the capacity relates to that pool, then fills every value. EditCapacityInfoForm
 * adds a single button that raises the return_capacity command through the base Button_Command
 * handler.
 */
namespace Minonex.CP.ispadmin.rm.capacity
{
	using System;
	using System.Collections;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Minonex.CP.Lib.UI;
    using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.ResourceManager;
	public class CapacityInfoForm : FormTable
	{
		public
		CapacityInfoForm(int poolid)
		{
			_poolID = poolid;		
		}

		private int _poolID;

		protected override void OnInit(EventArgs e)
		{
			Rows.Add(new TextBoxRow("Service", _("MSGID_980")));
			Rows.Add(new TextBoxRow("SourcePool", _("MSGID_168"))); 
		}

		/// <summary>
		/// Each call appends its conditional rows, so loading the same form twice would add them
		/// again. Example: with _poolID 5, a capacity whose poolId is 5 and debitPoolId is 3 shows
		/// CurrentPool but not SoldTo.
		/// </summary>
		public void LoadForm(CapacityData info)
		{
			SortedList prop = new SortedList();
			prop["Service"] = info.quotaGroupData.description;
			prop["SourcePool"] = info.debitPoolName;
			if(info.poolId == _poolID)
			{
				Rows.Add(new TextBoxRow("CurrentPool", _("MSGID_965")));
				prop["CurrentPool"] = info.poolData.name;
			}
			
			if(info.debitPoolId == _poolID)
			{
				Rows.Add(new TextBoxRow("SoldTo", _("MSGID_495")));
				prop["SoldTo"] = info.poolData.roleData.name;
			}
			
			// ProvisionedOn is shown only when the capacity is bound to a resource.
			if(info.resourceId != null)
			{
				Rows.Add(new TextBoxRow("ProvisionedOn", _("MSGID_518")));
				prop["ProvisionedOn"] = info.resourceName;
			}

			SetFormProperties(prop);
		}
    }



	public class EditCapacityInfoForm : CapacityInfoForm
	{
		public
        EditCapacityInfoForm(int poolid)
			: base(poolid)
		{
			// Enables the buttons area that RenderButtons below fills.
			HasButtons =  true;
		}

		protected override void RenderButtons(Table table)
		{
			///Return Capacity Button
			TableRow bottomRow = new TableRow();
			bottomRow.CssClass = "SubTitle";
			table.Rows.Add(bottomRow);
	
			TableCell bottomCell = new TableCell();
			bottomCell.HorizontalAlign = HorizontalAlign.Center;
			// Spans two columns so the single button is centred across the whole row.
			bottomCell.ColumnSpan = 2;
			bottomRow.Cells.Add(bottomCell);

			Button returnCapacityButton = new Button();
			bottomCell.Controls.Add(returnCapacityButton);
			returnCapacityButton.Command += new CommandEventHandler(Button_Command);

			returnCapacityButton.Width = Unit.Pixel(120);
			returnCapacityButton.ID = "Return_Capacity_Button";	//IE5 Doesn't like spaces and '&' in this value
			returnCapacityButton.CommandName = "return_capacity";
			returnCapacityButton.Text = _("MSGID_118");
		}
	}
}
