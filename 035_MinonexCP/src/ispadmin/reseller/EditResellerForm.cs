using System.Collections;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.reseller
{
	/// <summary>
	/// A reseller's data: names, contact, whether it may have resellers of its own, and (when given) the
	/// services it sells. GetResellerData puts what was entered into a copy of the stored data.
	/// </summary>
	public class EditResellerForm : FormTable
	{
		/// <summary>The form has a cancel button beside save.</summary>
		public bool Cancel = true;

		public EditResellerForm() : this(null) { }

		public EditResellerForm(ResellerServiceInfo[] services)
		{
			AddRows();
			if (services != null && services.Length > 0)
			{
				Rows.Add(new SubtitleRow(_("MSGID_23")));
				foreach (ResellerServiceInfo service in services)
					Rows.Add(new TextBoxRow("service" + service.ServiceID.ID, _(service.Service.ServiceName)));
			}
		}

		protected virtual void AddRows()
		{
			Rows.Add(new TextBoxRow("name", _("MSGID_1035"), FormTableFlags.Required));
			Rows.Add(new TextBoxRow("displayname", _("MSGID_1146")));
			Rows.Add(new TextBoxRow("contact_name", _("MSGID_1035")));
			Rows.Add(new EmailRow("contact_email", _("MSGID_584")));
			Rows.Add(new TextBoxRow("contact_phone", _("MSGID_943")));
		}

		public void LoadForm(ResellerInfo info)
		{
			LoadFormWithResellerData(info.Reseller);
			Hashtable values = new Hashtable();
			if (info.Services != null)
				foreach (ResellerServiceInfo service in info.Services)
					values["service" + service.ServiceID.ID] = service.Version;
			SetFormProperties(values);
		}

		public void LoadFormWithResellerData(ResellerData data)
		{
			Hashtable values = new Hashtable();
			values["name"] = data.Name;
			values["displayname"] = data.DisplayName;
			values["contact_name"] = data.ContactName;
			values["contact_email"] = data.ContactEmail;
			values["contact_phone"] = data.ContactPhone;
			SetFormProperties(values);
		}

		public ResellerData GetResellerData(ResellerData original)
		{
			IDictionary values = GetFormProperties();
			if (values.Contains("name"))
				original.Name = (string)values["name"];
			if (values.Contains("displayname"))
				original.DisplayName = (string)values["displayname"];
			original.ContactName = (string)values["contact_name"];
			original.ContactEmail = (string)values["contact_email"];
			original.ContactPhone = (string)values["contact_phone"];
			return original;
		}

		protected override void RenderButtons(Table table)
		{
			if (!Cancel && Mode != FormTableMode.View)
				AddButton("save", _("Save"), true);
			base.RenderButtons(table);
		}
	}

	/// <summary>Only the contact of a reseller (what a provider keeps for the password hints).</summary>
	public class EditResellerContactInfoForm : EditResellerForm
	{
		protected override void AddRows()
		{
			Rows.Add(new TextBoxRow("contact_name", _("MSGID_1035"), FormTableFlags.Required));
			Rows.Add(new EmailRow("contact_email", _("MSGID_584"), FormTableFlags.Required));
			Rows.Add(new TextBoxRow("contact_phone", _("MSGID_943")));
		}
	}
}
