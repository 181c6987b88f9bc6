/*
 * Shows log rotation settings as a radio group and a log file field, prefilled from a period and
 * size passed to the constructor. The constructor turns the two numbers into a keyed table, and
 * SetFormProperties uses that table in place of its argument.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;

namespace Minonex.Services.msftpsvc
{
public class ManageLogForm :FormTable {
    private int intLogFilePeriod;
    private int intLogFileSize;
    private Hashtable ht = new Hashtable();

    /// <summary>
    /// Maps the pair to row values. Period 0 with size -1 gives LogRotate 4 and LogFile 0. Period 0
    /// with any other size, such as 1024, gives LogRotate 5 and LogFile 1024. Periods 1 to 3 give a
    /// LogRotate equal to the period. Any other period adds only LogFile.
    /// </summary>
    public ManageLogForm (int intLogPeriod, int intLogSize){
	    intLogFilePeriod = intLogPeriod;
	    intLogFileSize = intLogSize;
	    if (intLogFilePeriod == 0) {
	    	if (intLogFileSize == -1 ) {
	    		ht.Add("LogRotate",4);
	    		ht.Add("LogFile",0);
	    	} else {
	    		ht.Add("LogRotate",5);
	    		ht.Add("LogFile",intLogFileSize);
	    	}
	    } else {
	    	ht.Add("LogFile",intLogFileSize);
	    	if (intLogFilePeriod == 1)
	    		ht.Add("LogRotate",1);
	    	if (intLogFilePeriod == 2)
	    		ht.Add("LogRotate",2);
	    	if (intLogFilePeriod == 3)
	    		ht.Add("LogRotate",3);
	    }
    }

    protected override void OnInit(System.EventArgs e) 
    {
	
    	Rows.Add(new SubtitleRow(_("MSGID_WVH_23602E43")));
		
		AutoRadioButtonsRow logtype = new AutoRadioButtonsRow("LogRotate",_("MSGID_WVH_158E1614"));
		logtype.AddItem(_("MSGID_WVH_11483F75"));
		logtype.AddItem(_("MSGID_WVH_FA0F637"));
		logtype.AddItem(_("MSGID_WVH_14AB4F28"));
		logtype.AddItem(_("MSGID_WVH_2DE8D342"));
		logtype.AddItem(_("MSGID_WVH_3722A8C6"));
		logtype.AddItem(_("MSGID_WVH_3B601DA1"));

    	Rows.Add(logtype);
    	TextBoxRow logfile = new TextBoxRow("LogFile",_("MSGID_WVH_290BA59E"));
    	logfile.EditStyle = FormTableRowStyle.Dynamic;
    	Rows.Add(logfile);
    	// Passing null works because the override discards its argument.
    	SetFormProperties(null);
	}
	
	public override void SetFormProperties (IDictionary properties)
	{
		// The argument is replaced, so the rows always show the constructor's table.
		properties = this.ht;
		
		EnsureChildControls();
			
		foreach(FormTableRow row in Rows)
		{
			if( row is FormTableDataRow)
			{
				FormTableDataRow fr = (FormTableDataRow)row;
				// Rows whose ID has no entry, such as LogRotate for an unmapped period, keep their
				// current DataItem.
				if(properties.Contains(fr.ID))
					row.DataItem = properties[fr.ID];
			}
		}
	}

}
}
