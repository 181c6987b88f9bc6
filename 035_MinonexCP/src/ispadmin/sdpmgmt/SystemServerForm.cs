/*
 * Edits a system server: the name, type and enabled flag are shown disabled, and only the external
 * name can be edited. LoadForm fills the rows from SystemServerData, and GetExternalName and
 * GetData read the external name back out of the form.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;
using Minonex;
using Minonex.WVH;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Web;
using Minonex.CP.Lib;
using Minonex.CP.Lib.UI;

namespace Minonex.CP.ispadmin.sdpmgmt
{
	public class SystemServerForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			Title = _("MSGID_867");

			//Basic Information
			Rows.Add(new SubtitleRow(_("MSGID_421")));
			Rows.Add(_uneditable(new TextBoxRow("name", _("MSGID_1035"))));
			Rows.Add(new TextBoxRow("externalname", _("MSGID_889")));
			Rows.Add(_uneditable(new TextBoxRow("type", _("MSGID_172"))));
			Rows.Add(_uneditable(new CheckBoxRow("enabled", _("MSGID_992"), Globals.LoginLevelData["IconPath"].ToString())));
		}

		public void LoadForm(SystemServerData server)
		{
			// A null server leaves the form unchanged.
			if (server != null)
			{
				Hashtable d = new Hashtable();
				d.Add("name", server.Name);
				d.Add("externalname", server.ExternalName);
				// The type is shown as its readable name, for example "PE" becomes "Provisioning
				// Engine".
				d.Add("type", SystemServerHelper.ServerTypeName(server.Type));
				d.Add("enabled", server.IsEnabled);
				SetFormProperties(d);
			}
		}

		public string GetExternalName()
		{
			IDictionary d = GetFormProperties();
			return (string)d["externalname"];
		}

		/// <summary>
		/// Copies only ExternalName into the given object, changes that object in place and returns
		/// it.
		/// </summary>
		public SystemServerData GetData(SystemServerData data)
		{
			IDictionary d = GetFormProperties();
			data.ExternalName = (string)d["externalname"];
			return data;
		}

		/// <summary>
		/// Returns the same row so it can wrap a constructor call inline.
		/// </summary>
		private FormTableRow _uneditable(FormTableRow row)
		{
			row.EditStyle = FormTableRowStyle.Disable;
			return row;
		}
	}
}
