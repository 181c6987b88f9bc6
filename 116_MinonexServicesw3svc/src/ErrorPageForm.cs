/*
 * Builds the form for one custom error entry, made of a note on the error file location, a
 * three-way message type choice and a message text row. Values go in through SetFormProperties as
 * a SortedList keyed by row name and come back from GetFormProperties through GetData. The keys
 * used in both LoadForm overloads therefore have to match the row names given in OnInit.
 */
namespace Minonex.Services.w3svc
{
        using System;
        using Minonex.CP;
        using Minonex.Lib;
        using Minonex.Lib.UI;
        using Minonex.Lib.UI.FormTable;
        using FormTable = Minonex.Lib.UI.FormTable;
        using System.Collections;
        using Minonex.Lib.WVH;
        using Minonex.WVH;

        internal class ErrorPageForm : FormTable.FormTable
        {
                protected override void OnInit (EventArgs e)
                {
                        FormTable.TextBoxRow ErrorCode = new FormTable.TextBoxRow ("ErrorCode", _("MSGID_WVH_17EB7228"));
                        ErrorCode.AddStyle = FormTableRowStyle.Edit;
                        // The subtitle is added before the radio and text rows, so it shows first.
                        // It tells the user that a custom error file has to exist at the stated
                        // location.
                        Rows.Add(new FormTable.SubtitleRow(_("The file name specified for \"Custom Error File\" option must exist under \"\\\".")));
                        FormTable.AutoRadioButtonsRow MessageType = new FormTable.AutoRadioButtonsRow ("MessageType", _("MSGID_WVH_2944EC5C"));
                        MessageType.AddItem (_("MSGID_WVH_3A7FAAC"));
                        MessageType.AddItem (_("MSGID_WVH_2AC6F4DC"));
                        MessageType.AddItem (_("MSGID_WVH_1D32CB84"));
                        Rows.Add(MessageType);
                        Rows.Add(new FormTable.TextBoxRow ("Message", _("MSGID_WVH_154DD333")));
                }

                /// <summary>
                /// Clears the form by setting ErrorCode, MessageType and Message to empty strings,
                /// so no earlier entry's values stay visible.
                /// </summary>
                public void LoadForm()
                {
                        SortedList dataList = new SortedList ();
                        dataList.Add ("ErrorCode","");
                        dataList.Add ("MessageType","");
                        dataList.Add ("Message","");
                        SetFormProperties (dataList);
                }
                /// <summary>
                /// Fills the form from an existing entry. The Message key takes m_Path, so the
                /// message row shows the stored path. The info argument must not be null, because
                /// its fields are read directly.
                /// </summary>
                public void LoadForm(CustomErrorInfo info)
                {
                        SortedList dataList = new SortedList ();
                        dataList.Add ("ErrorCode", info.m_ErrorCode);
                        dataList.Add ("MessageType", info.m_MessageType);
                        dataList.Add ("Message", info.m_Path);
                        SetFormProperties (dataList);
                }
                /// <summary>
                /// Returns the current row values as GetFormProperties reads them. They are keyed
                /// by the same names that LoadForm sets.
                /// </summary>
                public IDictionary GetData()
                {

                        IDictionary dataList = GetFormProperties ();
                        return dataList;
                }
        }
}
