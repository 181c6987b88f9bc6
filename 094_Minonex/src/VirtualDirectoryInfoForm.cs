/*
 * Edits a virtual directory's name, home folder and read and write permissions, and converts the
 * rows to and from VirtualDirectoryInfo.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.Services.msftpsvc;

internal class VirtualDirectoryInfoForm : FormTable {

	
	protected
	override
	void
	OnInit(EventArgs e)
	{
		// The name row is added only when creating a directory, and it is shown as static text.
		if(Mode==FormTableMode.New)
		{
			TextBoxRow vDirectoryName = new TextBoxRow("Name", _("MSGID_WVH_2EC5154"), FormTableFlags.Required);
			vDirectoryName.EditStyle = FormTableRowStyle.Static;
			Rows.Add(vDirectoryName);
		}

		Rows.Add(new TextBoxRow("HomeDir", _("MSGID_WVH_731B0BD"), FormTableFlags.Required));
		Rows.Add(new CheckBoxRow("IISPermRead", _("MSGID_WVH_1A10ED1E"),Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString()));
		Rows.Add(new CheckBoxRow("IISPermWrite", _("MSGID_WVH_8859F85"),Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString()));
	}

	public void LoadForm()
	{
		SortedList values = new SortedList();
		// Indexer assignment is used, so setting a key twice overwrites it instead of throwing as
		// Add would.
		values["Name"] = "";
		values["HomeDir"]="";
		values["IISPermRead"]=true;
		values["IISPermWrite"]=false;
		SetFormProperties(values);
	}

	public void LoadForm(VirtualDirectoryInfo vDirInfo)
	{
		SortedList values = new SortedList();
		values["Name"] = vDirInfo.Name;
		values["HomeDir"] = vDirInfo.HomeDir;
		values["IISPermRead"] = vDirInfo.IISPermRead;
		values["IISPermWrite"] = vDirInfo.IISPermWrite;
		SetFormProperties(values);
	}
	
public VirtualDirectoryInfo mapToVirtualDirectory()
	{
		IDictionary prop = GetFormProperties();
		
		return mapToVirtualDirectory(prop);
	}
	
public VirtualDirectoryInfo mapToVirtualDirectory(IDictionary prop)
	{
		// A new object is built on each call, so no VirtualDirectoryInfo held by the caller is
		// changed.
		VirtualDirectoryInfo info = new VirtualDirectoryInfo();
		// ToString throws NullReferenceException if Name or HomeDir is absent or null; the
		// permission flags become false for null values.
		info.Name = prop["Name"].ToString();
		info.HomeDir = prop["HomeDir"].ToString();
		info.IISPermRead = Convert.ToBoolean (prop["IISPermRead"]);
		info.IISPermWrite = Convert.ToBoolean (prop["IISPermWrite"]);
		return info;		
	}
	
}
