/*
 * User profile form covering personal, address, company and password-recovery fields.
 * mapFromUserInfo flattens a UserInfo, plus each service component's status, version and config,
 * into a key map that LoadForm pushes into the rows. mapToUserInfo reads the form back into the
 * same UserData. On appliances, profile fields are restored from and saved to serialized
 * UserDetails. The secret answer is decrypted for display and encrypted on save. The skin number
 * is kept in a static field between the two mappings. services must be set before mapFromUserInfo
 * runs.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Web.UI;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.Lib.I18N;
using Minonex.Lib.Backend;
using Minonex.CP.services;
using ServiceManager = Minonex.CP.services.ServiceManager;
using Minonex.CP.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;

namespace Minonex.CP.useradmin.summary
{
	public class UsersForm : FormTable
	{
		/// <summary>
		/// mapFromUserInfo iterates this array, so it has to be assigned first.
		/// </summary>
		public VirtualServiceComponentUserData[] services = null;
		/// <summary>
		/// Static, so one value is shared by every instance. It is set only in the appliance branch
		/// of mapFromUserInfo and copied back in mapToUserInfo.
		/// </summary>
		private static int iCurrentSkin;

		protected override void OnInit(EventArgs e)
		{
			Title = _("MSGID_455");
			
			Rows.Add(new SubtitleRow(_("MSGID_270")));
			{
				TextBoxRow r = new TextBoxRow("username", _("MSGID_179"));
				// The username is shown but cannot be edited.
				r.EditStyle = FormTableRowStyle.DisplayOnly;
				Rows.Add(r);
			}
			{
				EmailRow r = new EmailRow("email", _("MSGID_609"));
				r.EmbeddedHelpMsg = _("MSGID_39489AF2");
				Rows.Add(r);
			}
			Rows.Add(new TextBoxRow("firstname", _("MSGID_957")));
			Rows.Add(new TextBoxRow("middlename", _("MSGID_258")));
			Rows.Add(new TextBoxRow("lastname", _("MSGID_415")));

			Rows.Add(new SubtitleRow(_("MSGID_856")));
			Rows.Add(new TextBoxRow("street", _("MSGID_654")));
			Rows.Add(new TextBoxRow("pobox", _("MSGID_587")));
			Rows.Add(new TextBoxRow("city", _("MSGID_390")));
			Rows.Add(new TextBoxRow("state", _("MSGID_312")));
			Rows.Add(new TextBoxRow("zip", _("MSGID_237")));
			{
				DropDownListRow r = new DropDownListRow("country", _("MSGID_1124"));

				String[] ccodes = Countries.Instance.CountryCodes;
				String[] cnames = Countries.Instance.CountryNames;

				// The code and name arrays are treated as parallel, so index i pairs a code with
				// its display name.
				for (int i = 0; i < ccodes.Length; i++)
				{
					r.AddItem(ccodes[i], cnames[i]);
				}
				Rows.Add(r);
			}
			Rows.Add(new SubtitleRow(_("MSGID_805")));
			Rows.Add(new TextBoxRow("company", _("MSGID_868")));
			Rows.Add(new TextBoxRow("department", _("MSGID_1100")));
			Rows.Add(new TextBoxRow("office", _("MSGID_447")));
			Rows.Add(new TextBoxRow("phone", _("MSGID_1161")));

			Rows.Add(new SubtitleRow(_("Password Security Information")));
			{
				TextBoxRow r = new TextBoxRow("alternateEMail", _("Alternate Email Address"), FormTableFlags.RequiresValidValue);
				r.EmbeddedHelpMsg = _("E-Mail address to which password is to be communicated");
				Rows.Add(r);
			}
			{
				DropDownListRow r = new DropDownListRow("secretQuestion", _("Secret Question"), FormTableFlags.RequiresValidValue);
				r.EmbeddedHelpMsg = _("Secret question required for retriving password");
				// The stored value is the key, such as "petName", not the translated question
				// text.
				r.AddItem("motherMaidenName", _("What is your mother’s maiden name?"));
				r.AddItem("bestFriendName", _("What is your best friend’s name?"));
				r.AddItem("petName", _("What is your pet’s name?"));
				r.AddItem("birthTime", _("What is the exact time of your birth?"));
				r.AddItem("firstSchool", _("What is the name of your first school?"));
				r.AddItem("favouritePastime", _("What is your favourite pastime?"));
				r.AddItem("favouriteSong", _("What is your favourite song?"));
				r.AddItem("favouriteRestaurant", _("What is your favourite restaurant?"));
				r.AddItem("favouriteFood", _("What is your favourite food?"));
				r.AddItem("favouriteColour", _("What is your favourite colour?"));
				r.AddItem("makeCarBike", _("What make is your first car or bike?"));
				r.AddItem("childhoodHero", _("Who was your childhood hero?"));
				r.AddItem("meetSpouse", _("Where did you meet your spouse?"));
				Rows.Add(r);
			}
			{
				TextBoxRow r = new TextBoxRow("secretAnswer", _("Secret Answer"), FormTableFlags.RequiresValidValue);
				r.EmbeddedHelpMsg = _("Secret answer required for retriving password");
				Rows.Add(r);

				// The answer is limited to 255 characters.
				r.StringLenValidationRequired = true;
				r.StringLenMax = 255;
			}
            
		}

		private string statusStr(VirtualServiceComponentUserData vscu) 
		{
			// Keys are prefixed with the component ID. For example, component "mail" gives
			// "mailStatus".
			return vscu.ComponentID + "Status";
		}
				
		private string versionStr(VirtualServiceComponentUserData vscu) 
		{
			return vscu.ComponentID + "ComponentVersion";
		}

		private string keyStr(VirtualServiceComponentUserData vscu, Object Key) 
		{
			// Config keys get the same prefix, so key "quota" of component "mail" becomes
			// "mailquota".
			return vscu.ComponentID + Key.ToString();
		}

		public void LoadForm(UserInfo info) 
		{
			SortedList l = mapFromUserInfo(info);
			SetFormProperties(l);
		}

		public SortedList mapFromUserInfo(UserInfo info)
		{
			SortedList l = new SortedList();
			String sSecretAnswer = "";

			UserData u = info.User;

			//If it appliance for serialized user data
			if (Globals.IsAppliance && u.UserDetails != null)
			{
				// These fields overwrite those on info.User itself. UserName, FirstName and
				// LastName are not copied, so they keep their direct values.
				UserData ud = MinonexFormatter.Deserialize(u.UserDetails) as UserData;

				u.MiddleName = ud.MiddleName;
				u.Street = ud.Street;
				u.City = ud.City;
				u.State = ud.State;
				u.Country = ud.Country;
				u.Company = ud.Company;
				u.Department = ud.Department;
				u.Office = ud.Office;
				u.Email = ud.Email;
				u.Phone = ud.Phone;
				u.Description = ud.Description;
				u.FullName = ud.FullName;
				u.POBox = ud.POBox;
				u.Zip = ud.Zip;
				u.AlternateEMail = ud.AlternateEMail;
				u.SecretQuestion = ud.SecretQuestion;
				u.SecretAnswer = ud.SecretAnswer;
				iCurrentSkin = ud.CurrentSkin;
			}
			
			l.Add("username", u.UserName);
			l.Add("firstname", u.FirstName);
			l.Add("middlename", u.MiddleName);
			l.Add("lastname", u.LastName);
			l.Add("description", u.Description);
			l.Add("email", u.Email);
			l.Add("street", u.Street);
			l.Add("pobox", u.POBox);
			l.Add("city", u.City);
			l.Add("state", u.State);
			l.Add("zip", u.Zip);
			// A country code not in the list is mapped to "Other".
			if(Countries.Instance.ExistsCode(u.Country)) 
			{
				l.Add("country", u.Country);
			} 
			else 
			{
				l.Add("country", "Other");
			}
			l.Add("company", u.Company);
			l.Add("department", u.Department);
			l.Add("office", u.Office);
			l.Add("phone", u.Phone);
			l.Add("alternateEMail", u.AlternateEMail);
			l.Add("secretQuestion", u.SecretQuestion);
			// A null stored answer leaves the field as an empty string.
			if (u.SecretAnswer != null) 
			{
				sSecretAnswer = Util.SimpleDecrypt(u.SecretAnswer, Util.USERPWD_KEY);
			}
			l.Add("secretAnswer", sSecretAnswer);

			// SortedList.Add throws on a duplicate key, so every composed service key must differ
			// from the others and from the profile keys above.
			foreach (VirtualServiceComponentUserData s in services) 
			{
				// This runs before s.Status, s.ComponentVersion and s.config are read. Its return
				// value is not used.
				ServiceManager.GetVirtualServiceComponentUser(s);

				string status = statusStr(s);
				LocalLog.Log("Adding prop: " + status);
				l.Add(status,s.Status);

				string version = versionStr(s);
				LocalLog.Log("Adding prop: " + version);
				l.Add(version, s.ComponentVersion);

				foreach (string k in s.config.Keys) 
				{
					object v = s.config[k];
					// Each config pair is written to the trace output on one line, ended by
					// WriteLine after the loop.
					Trace.Write(" " + k + "=" + v);

					string key = keyStr(s, k);
					l.Add(key, v);
				}
				Trace.WriteLine("");
			}
			return l;
		}

		public UserInfo mapToUserInfo(UserInfo info)
		{
			IDictionary l = GetFormProperties();
			String sSecretAnswer = "";

			UserData u = info.User;

			u.UserName = (string)l["username"];
			u.Email = (string)l["email"];
			u.FirstName = (string)l["firstname"];
			u.MiddleName = (string)l["middlename"];
			u.LastName = (string)l["lastname"];

			// The full name joins the parts with single spaces. For example, "Ann", " B ", "Lee"
			// gives "Ann B Lee", and a blank middle name gives "Ann Lee".
			if (u.MiddleName.Trim().Length > 0)
			{
				string[] sa = new string[] { u.FirstName, u.MiddleName.Trim(), u.LastName };
				u.FullName = string.Join(" ", sa);
			}
			else
			{
				string[] sa = new string[] { u.FirstName, u.LastName };
				u.FullName = string.Join(" ", sa);
			}

			u.Description = (string)l["description"];
			u.Street = (string)l["street"];
			u.POBox = (string)l["pobox"];
			u.City = (string)l["city"];
			u.State = (string)l["state"];
			u.Zip = (string)l["zip"];
			u.Country = (string)l["country"];
			u.Company = (string)l["company"];
			u.Department = (string)l["department"];
			u.Office = (string)l["office"];
			u.Phone = (string)l["phone"];
			// The skin comes from the static field set during mapFromUserInfo, not from the form.
			u.CurrentSkin = iCurrentSkin;
			u.AlternateEMail = (String)l["alternateEMail"];
			u.SecretQuestion = (String)l["secretQuestion"];
			// A null answer is saved as an empty string. Otherwise it is encrypted with the same
			// key used to decrypt it on load.
			if ((String)l["secretAnswer"] != null) 
			{
				sSecretAnswer = Util.SimpleEncrypt((String)l["secretAnswer"], Util.USERPWD_KEY);	
			}
			u.SecretAnswer = sSecretAnswer;

			// Serialization runs after every field is assigned, so UserDetails holds the updated
			// values, including the encrypted answer.
			if(Globals.IsAppliance) 
			{
				String serializedUserData = MinonexFormatter.Serialize(u);
				u.UserDetails = serializedUserData;
			}
			// The same UserInfo instance is returned, changed in place.
			return info;
		}
	}
}
