/*
 * A form row that splits one value across several five-character text boxes, each with its own
 * length and invalid-character validators, and joins them back on read. The number of boxes is
 * fixed at construction. CreateRightEditColumn builds the boxes and stores their cell as the data
 * control, and GetDataItem scans that cell.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;

namespace Minonex.CP.ispadmin.appliance
{
    public class LicenseTextBoxRow : TextBoxRow
    {
        private int textBoxCount = 0;
        
        public LicenseTextBoxRow(string name, string nameValue, FormTableFlags flags, int textBoxCount) : 
            base(name, nameValue, flags)
        {
            this.textBoxCount = textBoxCount;
            this.StringLenValidationRequired=true;
            this.SpecialCharValidationRequired=true;
            // With min and max both 5, the length validator on each box requires exactly five
            // characters.
            this.StringLenMin = 5;
            this.StringLenMax = 5;
        }


        public override void CreateRightEditColumn(TableCell cell)
        {
            for (int i = 0; i < textBoxCount; i++)
            {
                WebControl control = CreateTextBox();
                
                TextBox text_control = (TextBox)control;
                text_control.MaxLength = 5;
                
                // Each box's ID is the row ID with its index appended; for example, an ID of Key
                // with three boxes gives Key0, Key1 and Key2.
                text_control.ID = ID + i;
                
                cell.Controls.Add(text_control);
                AddValidators(cell, text_control);
            }
            // The cell, not a single box, becomes the data control, so GetDataItem can collect
            // every box.
            m_dataControl = cell;
            
            AddUnits(cell);
            AddExtraText(cell);
        }

        /// <summary>
        /// Takes the control to validate as a parameter, so each box gets its own pair of
        /// validators.
        /// </summary>
        protected override void AddValidators(TableCell cell, Control text_control)
        {
            if (StringLenValidationRequired)
			{
				StringLengthValidator lv = new StringLengthValidator(text_control, Label, StringLenMin, StringLenMax);
				cell.Controls.Add(lv);
			}
            if (SpecialCharValidationRequired)
            {
                InvalidCharacterValidator sv = new InvalidCharacterValidator(text_control, Label);
                cell.Controls.Add(sv);
            }
        }

        protected override object GetDataItem()
        {
            string dataItem = "";
            // If the column was never built, the value is an empty string.
            if (m_dataControl is TableCell)
            {
                foreach (Control control in ((TableCell)m_dataControl).Controls)
                {
                    if (control is TextBox)
                    {
                        // Boxes are joined in control order with no separator; for example, ABCDE
                        // and FGHIJ give ABCDEFGHIJ.
                        dataItem = dataItem + ((TextBox)control).Text;
                    }
                }
            }            
            return dataItem;
        }
    }
}
