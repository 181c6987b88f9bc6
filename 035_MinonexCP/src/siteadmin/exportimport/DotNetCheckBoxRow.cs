/*
 * Form-table checkbox row whose edit column holds a DotNetCheckBox instead of the base control;
 * both constructors pass straight to CheckBoxRow.
 */
namespace Minonex.CP.siteadmin.exportimport {

    using System.Web.UI.WebControls;
    using Minonex.Lib.UI.FormTable;

    public class DotNetCheckBoxRow : CheckBoxRow {

        public DotNetCheckBoxRow(string id,string label) 
                  : base (id, label) {
        }

        public DotNetCheckBoxRow(string id,string label, string pathToImg) 
                  : base (id, label, pathToImg) {
        }

        public override void CreateRightEditColumn(TableCell cell) {
            DotNetCheckBox cb = new DotNetCheckBox();
            cb.ID = ID;
            // Returning the script's result lets ShowWarning cancel the click by returning false.
            cb.Attributes.Add("onclick", "return ShowWarning(this);");
            cell.Controls.Add(cb);
            m_dataControl = cb;
        }
    }
}
