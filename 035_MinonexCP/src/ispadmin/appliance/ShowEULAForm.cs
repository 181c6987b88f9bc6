/*
 * Shows license agreement text in a read-only box, with an agree button. The text comes from a
 * file under the directory passed to the constructor: login/eula.txt if it exists, otherwise
 * login/eulapromo.txt, otherwise empty text. ReadonlyTextAreaRow replaces the usual text area with
 * a TextBox that is read-only only when it has more than one line.
 */
using System;
using System.IO;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using System.Collections;


namespace Minonex.CP.ispadmin.appliance
{
	public class ShowEULAForm : FormTable
	{
        /// <summary>
        /// Base directory that the /login file paths are appended to.
        /// </summary>
        private string _EULAPath;

        public ShowEULAForm(string EULAPath)
        {
            _EULAPath = EULAPath;
        }

        protected override void OnInit(EventArgs e)
        {
            Rows.Add(new SubtitleRow(_("MSGID_3384ECB5")));

            // Output the EULA
            ReadonlyTextAreaRow editor = new ReadonlyTextAreaRow("EULA", _("MSGID_86F4579"));
            // Twenty lines makes CreateEditColumn take its multi-line, read-only branch.
            editor.Rows = 20;
            // Sets the box's Columns, though the box's Width is also fixed at 100%.
            editor.TextWidth = 20;
            Rows.Add(editor);

            AddButton("agree", _("MSGID_B242CE6"), false);
        }

        public void LoadData()
        {
            Hashtable table = new Hashtable();
            // The file is read again on every LoadData call.
            table.Add("EULA",ReadEULAFile());
            SetFormProperties(table);
        }

        private string ReadEULAFile()
        {
            //This page uses /login/eula.txt if it exists, otherwise it uses /login/eulapromo.txt
            string fileName = _EULAPath + "/login/eula.txt";
            string promoFileName = _EULAPath + "/login/eulapromo.txt";

            if (File.Exists(fileName))
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    return sr.ReadToEnd();
                }
            }
            else if (File.Exists(promoFileName))
            {
                using (StreamReader sr2 = new StreamReader(promoFileName))
                {
                    return sr2.ReadToEnd();
                }
            }
            else
            {
                // When neither file exists, the form shows empty text rather than failing.
                return string.Empty;
            }
        }
    }

    public class ReadonlyTextAreaRow : TextAreaRow
    {
        public ReadonlyTextAreaRow(string id, string label) : base(id, label, 4)
        {
        }
        
        public override void CreateEditColumn(TableCell cell)
        {
            TextBox t = new TextBox();
            t.Width = System.Web.UI.WebControls.Unit.Percentage(100);
            if (TextWidth > 0)
            {
                t.Columns = TextWidth;
            }
            // A one-line box stays single-line and editable, since ReadOnly is set only in this
            // branch.
            if (Rows > 1)
            {
                t.TextMode = TextBoxMode.MultiLine;
                t.Rows = Rows;
                t.ReadOnly = true;
            }
            t.ID = ID;
            cell.Controls.Add(t);
            // The box becomes the data control that the base row reads and writes, and the
            // validators attach to it.
            m_dataControl = t;
            AddValidators(cell, m_dataControl);
        }

    }
}
