/*
 * Builds the add or edit form for an IP address scope and reads it back as a ScopeDS. A page calls
 * one LoadForm overload: the empty one for a new scope, the ScopeData one for an existing scope.
 * GetData then turns the posted fields into ScopeData. Addresses are converted between the dotted
 * text the form shows and the long form ScopeData holds.
 */
using System;
using System.Collections;
using System.Net;
using Minonex.WVH;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.ip_manager
{
	/// <summary>A scope as the form gives it: its data, and (when adding) whether its addresses are added now, all of them.</summary>
	public class ScopeDS
	{
		public ScopeData sd;
		public bool addIPs;
		public bool addAllIPs;
	}

	/// <summary>Adding or changing an IP address scope: its name, description, first and last address and subnet mask.</summary>
	public class AddScopeForm : FormTable
	{
		public AddScopeForm()
		{
			Rows.Add(new HiddenRow("id"));
			Rows.Add(new TextBoxRow("name", _("MSGID_1035"), FormTableFlags.Required));
			Rows.Add(new TextBoxRow("description", _("MSGID_319")));
			Rows.Add(new IPRow("startip", _("MSGID_669"), FormTableFlags.Required));
			Rows.Add(new IPRow("endip", _("MSGID_669"), FormTableFlags.Required));
			Rows.Add(new IPRow("subnetmask", _("subnet mask"), FormTableFlags.Required));
			CheckBoxRow addIPs = new CheckBoxRow("addips", _("add the addresses now"));
			// Only the add case sets these boxes: LoadForm() ticks both, and LoadForm(scope)
			// leaves them unset.
			addIPs.EditStyle = FormTableRowStyle.Hidden;
			Rows.Add(addIPs);
			CheckBoxRow addAll = new CheckBoxRow("addallips", _("add the whole range"));
			addAll.EditStyle = FormTableRowStyle.Hidden;
			Rows.Add(addAll);
		}

		/// <summary>A new scope: the addresses are added with it.</summary>
		public void LoadForm()
		{
			Hashtable values = new Hashtable();
			values["addips"] = true;
			values["addallips"] = true;
			SetFormProperties(values);
		}

		public void LoadForm(ScopeData scope)
		{
			Hashtable values = new Hashtable();
			values["id"] = scope.ID.ToString();
			values["name"] = scope.Name;
			values["description"] = scope.Description;
			values["startip"] = new IPAddress(scope.StartIP).ToString();
			values["endip"] = new IPAddress(scope.EndIP).ToString();
			values["subnetmask"] = new IPAddress(scope.SubnetMask).ToString();
			SetFormProperties(values);
		}

		private static long Address(object text)
		{
			return BitConverter.ToUInt32(IPAddress.Parse((string)text).GetAddressBytes(), 0);
		}

		public ScopeDS GetData()
		{
			IDictionary values = GetFormProperties();
			ScopeDS ds = new ScopeDS();
			ds.sd = new ScopeData();
			string id = values["id"] as string;
			// A missing or empty hidden id means a new scope with ID 0; any other value must parse
			// as an integer.
			ds.sd.ID = id == null || id == "" ? 0 : Int32.Parse(id);
			ds.sd.Name = (string)values["name"];
			ds.sd.Description = (string)values["description"];
			ds.sd.StartIP = Address(values["startip"]);
			ds.sd.EndIP = Address(values["endip"]);
			ds.sd.SubnetMask = Address(values["subnetmask"]);
			// Unset boxes come back null, and Convert.ToBoolean turns null into false, so an
			// edited scope gives false for both.
			ds.addIPs = Convert.ToBoolean(values["addips"]);
			ds.addAllIPs = Convert.ToBoolean(values["addallips"]);
			return ds;
		}
	}
}
