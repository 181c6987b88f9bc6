/*
 * Edit row for choosing an end IP address: either type one into a text box or pick the second
 * option to have it generated. The edit column must be built before OnDataItem or GetDataItem
 * runs, because both use the radio buttons and text box created there. OnDataItem copies an
 * EndIPSelectionData into the controls, and GetDataItem reads them back into a new one.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Controls;

namespace Minonex.CP.ispadmin.ip_manager
{
	public class EndIPRow : TextBoxRow
	{
		private System.Web.UI.HtmlControls.HtmlInputRadioButton _rbUseEndIP;
		private System.Web.UI.HtmlControls.HtmlInputRadioButton _rbGenerateEndIP;
		private System.Web.UI.WebControls.TextBox _EndIP;
		private string textboxLabel;
		private string radioButtonLabel;
		private string radioButtonID;
		private string textboxID;

		public EndIPRow(string id, string label) : base (id, label) {}

		public override void CreateRightOverviewColumn(TableCell cell)
		{
			// The overview column is not supported, so this row can only be shown in edit mode.
			throw new NotImplementedException(_("MSGID_C737396"));
		}

		#region Properties

		public string TextboxLabel
		{
			get{ return this.textboxLabel; }
			set{ this.textboxLabel = value; }
		}

		public string RadioButtonLabel
		{
			get{ return this.radioButtonLabel; }
			set{ this.radioButtonLabel = value; }
		}

		public string TextboxID
		{
			get{ return this.textboxID; }
			set{ this.textboxID = value; }
		}
		public string RadioButtonID
		{
			get{ return this.radioButtonID; }
			set{ this.radioButtonID = value; }
		}

		#endregion

		public override void CreateRightEditColumn(TableCell cell)
		{
			base.CreateRightEditColumn(cell);
			// Discards whatever the base put in the cell, so the cell holds only the controls
			// added below.
			cell.Controls.Clear();
			_rbUseEndIP = new HtmlInputRadioButton();
			// Both radio buttons get this same Name, which makes them one group where the browser
			// lets only one be checked.
			_rbUseEndIP.Name = "RadioGroup" + this.ID;
			_rbUseEndIP.ID = this.radioButtonID;
			cell.Controls.Add(_rbUseEndIP);
			cell.Controls.Add(new EncLabel(this.textboxLabel));
			addHorizontalSpaces(cell, 2);
			_EndIP = new TextBox();
			_EndIP.ID = this.textboxID;
			cell.Controls.Add(_EndIP);
			
			// The radio-button validator is linked to the "use end IP" button and the text box.
			// Its Display of None keeps its message out of the cell itself. The IP validator
			// checks the same text box.
			RadioButtonTextBoxValidator rbTextBoxValidator = new RadioButtonTextBoxValidator();
			IPAddressValidator ipAddressValidator = new IPAddressValidator(_EndIP,_("MSGID_15A5D5C1"));
			
			rbTextBoxValidator.TextBoxControl = this._EndIP;
			rbTextBoxValidator.RadioButtonControl = this._rbUseEndIP;
			rbTextBoxValidator.ErrorMessage = _("MSGID_D18C2E");
			rbTextBoxValidator.Display = ValidatorDisplay.None;
			
			cell.Controls.Add(rbTextBoxValidator);
			cell.Controls.Add(ipAddressValidator);

			addVerticalSpaces(cell, 2);
			_rbGenerateEndIP = new HtmlInputRadioButton();
			_rbGenerateEndIP.Name = "RadioGroup" + this.ID;
			// The ID is the "use" button's ID with "bln" in front, so the two buttons stay
			// distinct inside the row.
			_rbGenerateEndIP.ID = "bln" + this.radioButtonID;
			cell.Controls.Add(_rbGenerateEndIP);
			cell.Controls.Add(new EncLabel(this.radioButtonLabel));
		}

		protected void addHorizontalSpaces(Control c, int n)
		{
			for(int i = 0; i < n; i++)
			{
				c.Controls.Add(HtmlUtil.nbsp());
			}
		}

		protected void addVerticalSpaces(Control c, int n)
		{
			for(int i = 0; i < n; i++)
			{
				c.Controls.Add(HtmlUtil.Br());
			}
		}

		protected override void OnDataItem(Object item)
		{		
			EndIPSelectionData data = item as EndIPSelectionData;
			// Generate mode clears the text box, so a stale address is not shown. Otherwise the
			// stored EndIP fills it.
			if(data.GenerateEndIP == true)
			{
				_rbUseEndIP.Checked = false;
				_rbGenerateEndIP.Checked = true;
				this._EndIP.Text = "";
			}
			else
			{
				_rbGenerateEndIP.Checked = false;
				_rbUseEndIP.Checked = true;
				this._EndIP.Text = data.EndIP;
			}
		}

		protected override Object GetDataItem()
		{		
			EndIPSelectionData data = new EndIPSelectionData();
			// The typed text is copied in both branches, so EndIP may be non-empty even when
			// GenerateEndIP is true.
			if(_rbUseEndIP.Checked == true)
			{
				data.GenerateEndIP = false;
				data.EndIP = _EndIP.Text;
			}
			else
			{
				data.GenerateEndIP = true;
				data.EndIP = _EndIP.Text;
			}
			return data;
		}
	}
}
