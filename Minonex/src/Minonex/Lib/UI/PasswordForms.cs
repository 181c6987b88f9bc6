using System.Collections;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.Lib.UI
{
	/// <summary>
	/// Changing an account's password: the account's name and login shown, the new password twice
	/// (and the old one first when AskOldPassword, for one's own account). Its buttons are "save" and "cancel".
	/// </summary>
	public class PasswordForm : FormTable.FormTable
	{
		public PasswordForm(bool askOldPassword)
		{
			Rows.Add(Static(new TextBoxRow("fullname", _("MSGID_166"))));
			Rows.Add(Static(new TextBoxRow("username", _("MSGID_179"))));
			if (askOldPassword)
				Rows.Add(new PasswordRow("oldpassword", _("MSGID_596"), FormTableFlags.Required));
			Rows.Add(new PasswordRow("password", _("MSGID_359"), FormTableFlags.Required));
			Rows.Add(new ConfirmPWRow("confirm", _("MSGID_844"), "password", FormTableFlags.Required));
		}

		private static FormTableRow Static(FormTableRow row)
		{
			row.EditStyle = FormTableRowStyle.Static;
			return row;
		}

		public void LoadForm(string fullName, string userName)
		{
			Hashtable values = new Hashtable();
			values["fullname"] = fullName;
			values["username"] = userName;
			SetFormProperties(values);
		}

		/// <summary>The form's values: "password" (and "oldpassword").</summary>
		public IDictionary GetFormData()
		{
			return GetFormProperties();
		}

		/// <summary>The new password.</summary>
		public string GetData()
		{
			return (string)GetFormProperties()["password"];
		}
	}

	/// <summary>A user's password hint (alternate e-mail, secret question and answer), as the site admin edits it.</summary>
	public class PasswordHintEditForm : FormTable.FormTable
	{
		public PasswordHintEditForm()
		{
			Rows.Add(new EmailRow("alternateEMail", _("MSGID_609")));
			Rows.Add(new TextBoxRow("secretQuestion", _("secret question")));
			Rows.Add(new PasswordRow("secretAnswer", _("secret answer")));
		}

		public void LoadForm(UserInfo info)
		{
			Hashtable values = new Hashtable();
			values["alternateEMail"] = info.User.AlternateEMail;
			values["secretQuestion"] = info.User.SecretQuestion;
			SetFormProperties(values);
		}

		/// <summary>The user with the hint from the form (the answer kept encrypted, as the login's hint check reads it).</summary>
		public UserInfo mapToPasswordHintInfo(UserInfo info)
		{
			IDictionary values = GetFormProperties();
			info.User.AlternateEMail = (string)values["alternateEMail"];
			info.User.SecretQuestion = (string)values["secretQuestion"];
			string answer = (string)values["secretAnswer"];
			if (answer != null && answer != "")
				info.User.SecretAnswer = Minonex.Lib.Backend.Util.SimpleEncrypt(answer, Minonex.Lib.Backend.Util.USERPWD_KEY);
			return info;
		}
	}
}

namespace Minonex.Lib.UI.PasswordHint
{
	/// <summary>
	/// The logged-in user sets the password hint (alternate e-mail, secret question and answer); its
	/// buttons raise "Save" and "Cancel".
	/// </summary>
	public class SetPasswordHint : FormTable.FormTable
	{
		public SetPasswordHint(Unit width)
		{
			Width = width;
			Rows.Add(new EmailRow("alternateEMail", _("MSGID_609"), FormTableFlags.Required));
			Rows.Add(new TextBoxRow("secretQuestion", _("secret question"), FormTableFlags.Required));
			Rows.Add(new PasswordRow("secretAnswer", _("secret answer"), FormTableFlags.Required));
			AddButton("Save", _("Save"), true);
			AddButton("Cancel", _("Cancel"), false);
		}

		/// <summary>Shows the hint the user has now; the box takes input whatever the mode it was given.</summary>
		public void LoadForm()
		{
			Mode = FormTableMode.Edit;
			IProvEngineConn provEngine = Minonex.CP.ConnectionManager.CurrentProvEngine();
			UserInfo info = provEngine.GetUserInfo(new UserKey(provEngine.Login.user));
			Hashtable values = new Hashtable();
			values["alternateEMail"] = info.User.AlternateEMail;
			values["secretQuestion"] = info.User.SecretQuestion;
			SetFormProperties(values);
		}

		public string AlternateEMail { get { return (string)GetFormProperties()["alternateEMail"]; } }
		public string SecretQuestion { get { return (string)GetFormProperties()["secretQuestion"]; } }
		public string SecretAnswer { get { return (string)GetFormProperties()["secretAnswer"]; } }
	}
}

namespace Minonex.Lib.UI.PasswordHint
{
	/// <summary>Tells the user the password was sent by e-mail; its one button raises "ok".</summary>
	public class PasswordCommunication : FormTable.FormTable
	{
		public PasswordCommunication(Unit width)
		{
			Width = width;
			Rows.Add(new SubtitleRow(_("The password has been sent to your e-mail address.")));
			AddButton("ok", _("OK"), false);
		}
	}
}
