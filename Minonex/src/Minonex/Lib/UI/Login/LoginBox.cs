using System;
using System.Collections;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Lib.UI.Login
{
	/// <summary>
	/// The login form: user name, password and the language of the panel, a login button (Click) and a
	/// forgotten-password button (Command "ForgotPassword").
	/// </summary>
	public class LoginBox : Minonex.Lib.UI.FormTable.FormTable
	{
		private DropDownListRow languageList;

		/// <summary>A login was asked for (the login button).</summary>
		public event EventHandler Click;

		public LoginBox(Unit width)
		{
			Width = width;
			Rows.Add(new TextBoxRow("username", _("MSGID_179"), FormTableFlags.CanEdit));
			Rows.Add(new PasswordRow("password", _("MSGID_359")));
			languageList = new DropDownListRow("language", _("MSGID_LANGUAGE"), FormTableFlags.CanEdit);
			Rows.Add(languageList);
			AddButton("login", _("MSGID_LOGIN"), true);
			AddButton("ForgotPassword", _("MSGID_FORGOTPASSWORD"), false);
		}

		/// <summary>The languages offered (AddItem).</summary>
		public DropDownListRow LanguageList
		{
			get { return languageList; }
		}

		private string Value(string id)
		{
			return Convert.ToString(GetFormProperties()[id]);
		}

		public string Username { get { return Value("username"); } }
		public string Password { get { return Value("password"); } }

		public string Language
		{
			get { return Value("language"); }
			set
			{
				Hashtable values = new Hashtable();
				values["language"] = value;
				EnsureChildControls();
				SetFormProperties(values);
			}
		}

		protected override void OnCommand(CommandEventArgs e)
		{
			if (e.CommandName == "login")
			{
				if (Click != null)
					Click(this, EventArgs.Empty);
			}
			else
				base.OnCommand(e);
		}
	}
}
