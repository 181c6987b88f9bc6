/*
 * Builds an upload form whose file rows depend on the option string. "Components" adds a file
 * input limited to .dll and .ocx. "Errors" adds an error file input and a save-as text box. Any
 * other value gives only the subtitle and the two buttons. The SaveFile override does not write
 * anything; it keeps the uploaded bytes and name in public fields for the caller to read.
 */
namespace Minonex.Services.w3svc
{
        using Minonex.Lib;
        using Minonex.Lib.UI;
        using Minonex.Lib.UI.FormTable;
        using FormTable = Minonex.Lib.UI.FormTable;
        using Minonex.CP;
        using Minonex.CP.Lib;

        public class UploadGeneralForm : GenericUploadForm
        {

                /// <summary>
                /// Data and filename are set only by SaveFile and stay null until it has been
                /// called.
                /// </summary>
                public byte[] Data;
                public string filename;

                public UploadGeneralForm (string option,string varSubtitleRow)
                {
                        Rows.Add(new FormTable.SubtitleRow(varSubtitleRow));
                        // The two option checks are separate ifs on different literals, so at most
                        // one block runs. Matching is case-sensitive.
                        if (option == "Components")
                        {

                                string[] fileExtension = new string[] {".dll",".ocx"};
                                Rows.Add(new FormTable.InputFileRow("uploadgeneral",_("MSGID_WVH_1C8EE1D8"),"UploadComponentFile",fileExtension));

                        }
                        if(option == "Errors")
                        {

                                Rows.Add(new FormTable.InputFileRow("custerrfile",_("MSGID_WVH_D1DE22F"),"UploadGeneralErrFile",null));

                                Rows.Add(new FormTable.TextBoxRow("saveas",_("MSGID_WVH_18339F98"),FormTableFlags.NoDisplayIfEmpty));
                        }

                        AddButton ("add",  _("MSGID_WVH_D88851D"), true);
                        AddButton ("cancel",  _("MSGID_WVH_32BFF32D"), false);
                }

                /// <summary>
                /// Returning true reports success to the base class without touching the file
                /// system. A later upload overwrites Data and filename from the earlier one.
                /// </summary>
                protected override bool SaveFile (string filename, byte[] data)
                {
                        Data = data;
                        this.filename = filename;
                        return true;
                }
        }
}
