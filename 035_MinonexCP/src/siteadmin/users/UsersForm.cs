using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.Lib.I18N;
using Minonex.Lib.UI.FormTable;
using System.Collections;
using Minonex.Lib.WVH;

namespace Minonex.CP.siteadmin.users
{
	/// <summary>
	/// A class representing the list users FormTable.
	/// </summary>
	public class UsersForm : FormTable
	{
		/// <summary>
		/// Forms an instance of UsersForm
		/// </summary>
		public UsersForm()
		{
			// The address block is shown by default; the other constructor can turn it off.
			ShowAddress = true;
		}


		/// <summary>
		/// Forms an instance of UsersForm with the showAddress parameter passed.
		/// </summary>
		/// <param name="showAddress">T/F, show address or not</param>
		public UsersForm(bool showAddress):this()
		{
			// Runs after the default constructor, so this value replaces the default.
			ShowAddress = showAddress;
		}

		/// <summary>
		/// Returns whether the looked-at user is self
		/// </summary>
		protected bool IsSelf
		{
			// UserData must be set before this is read, or it throws NullReferenceException.
			get
			{
				return (UserData.UserName == Globals.WorkingUsername);
			}
		}
        
		/// <summary>
		/// Returns whether the looked-at user is the built-in SuperUser.
		/// </summary>
		protected bool IsBuiltInAdmin
		{
			// A persistent user is treated as the built-in administrator.
			get
			{	
				return (UserData.IsPersistent);
			}
		}

        /// <summary>
        /// A field for the CheckBoxRow field of enabled.
        /// </summary>
        private CheckBoxRow m_enabled_cb;
        
        /// <summary>
        /// A field for the CheckBoxRow field of siteAdmin.
        /// </summary>
        private CheckBoxRow m_siteadmin_cb;

		/// <summary>
		/// A bool field indicating whether whether to show address information in this list of users.
		/// </summary>
		protected bool ShowAddress;

		/// <summary>
		/// A field holding the UserData information.
		/// </summary>
		private UserData m_UserData;

		/// <summary>
		/// Gets and sets the userdata information
		/// </summary>
		public UserData UserData
		{
			get
			{
				return m_UserData;
			}
			set
			{
                m_UserData = value;
			}
		}

		/// <summary>
		/// Override OnInit method. Initializes the list of form components.
		/// </summary>
		/// <param name="e">Event argument.</param>
		protected override void OnInit(System.EventArgs e)
		{
			// Which rows exist depends on Mode, so Mode and UserData must be set before OnInit
			// runs.
			Title = _("MSGID_455");

			// add user properties
			TextBoxRow usernameRow = new TextBoxRow("username", _("MSGID_179"));
			usernameRow.EditStyle = FormTableRowStyle.ReadOnly;
			Rows.Add(usernameRow);

			// New mode shows a single full-name field; other modes split the name into three
			// fields.
			if(Mode== FormTableMode.New){
				Rows.Add(new TextBoxRow("completename", _("MSGID_364")));
			}else{
				Rows.Add(new TextBoxRow("firstname", _("MSGID_957")));
				Rows.Add(new TextBoxRow("middlename", _("MSGID_258")));
				Rows.Add(new TextBoxRow("lastname", _("MSGID_415")));
			}
			m_enabled_cb = new CheckBoxRow("enabled", _("MSGID_159"), Globals.LoginLevelData["IconPath"].ToString());
			Rows.Add(m_enabled_cb);		
			
			// Users cannot disable their own account, and the built-in administrator cannot be
			// disabled.
			if (IsSelf || IsBuiltInAdmin)
			{
				m_enabled_cb.EditStyle = FormTableRowStyle.ReadOnly;
			}
            
			m_siteadmin_cb = new CheckBoxRow("siteadmin", _("MSGID_682"), Globals.LoginLevelData["IconPath"].ToString());
			Rows.Add(m_siteadmin_cb);

			// Users cannot change their own site-admin flag.
			if (IsSelf)
			{
				m_siteadmin_cb.EditStyle = FormTableRowStyle.ReadOnly;
			}

			if(this.ShowAddress){
				//add address
				Rows.Add(new SubtitleRow(_("MSGID_313")));			
				if(Mode== FormTableMode.New){
					Rows.Add(new TextBoxRow("completeaddr", _("MSGID_313")));
				}else{
					Rows.Add(new TextBoxRow("street", _("MSGID_632")));
					Rows.Add(new TextBoxRow("city", _("MSGID_390")));
					Rows.Add(new TextBoxRow("state", _("MSGID_373F108A")));
				
					DropDownListRow drpDwnRow = new DropDownListRow("country", _("MSGID_1124"));
					// Assumes the country codes and names arrays are parallel and of equal length.
					string[] countryCodes = Countries.Instance.CountryCodes;
					string[] countryNames = Countries.Instance.CountryNames;
					for(int i = 0; i < countryCodes.Length; i++){
						drpDwnRow.AddItem(countryCodes[i], countryNames[i]);
					}
					Rows.Add(drpDwnRow);				
				}
				Rows.Add(new TextBoxRow("company", _("MSGID_868")));
				Rows.Add(new TextBoxRow("department", _("MSGID_1100")));
				Rows.Add(new TextBoxRow("office", _("MSGID_447")));
			}

			//add contact
			Rows.Add(new SubtitleRow(_("MSGID_21")));	
								
			Rows.Add(new EmailRow("email", _("MSGID_609")));
			Rows.Add(new TextBoxRow("phone", _("MSGID_943")));
			// The description row is five text lines tall.
			TextBoxRow row = new TextBoxRow("desc", _("MSGID_535"));	
			row.Rows = 5;
			Rows.Add(row);
		}

		/// <summary>
		/// Assigns UserInfo data into key/value pairs the form controls interpret.
		/// </summary>
		/// <param name="info">The UserInfo object whose data we want to load into the form controls.</param>
		public void LoadForm(UserInfo info)
		{            
			IDictionary properties = mapFromUserInfo(info);
			SetFormProperties(properties);
		}
				

		/// <summary>
		/// Assigns UserInfo data into key/value pairs the form controls interpret.
		/// </summary> 
		/// <param name="info">The UserInfo object whose data we want to load into the form controls.</param>
		/// <returns>A SortedList with data ready to be consumed by the form controls held by UsersForm.</returns>
		public SortedList mapFromUserInfo(UserInfo info){
			// SortedList.Add throws on a duplicate key, so each key may be added only once.
			SortedList props = new SortedList();

			//long info
			UserData data = info.User;
			props.Add("username", data.UserName);
			props.Add("enabled", data.Enabled);
		
			// On an appliance the extra details come from the serialized UserDetails and overwrite
			// the fields of info.User itself. The cast assumes the data deserializes to UserData;
			// anything else leaves olduserData null.
			if(Globals.IsAppliance && data.UserDetails != null){
				UserData olduserData = MinonexFormatter.Deserialize(data.UserDetails) as UserData;
				data.MiddleName = olduserData.MiddleName;
				data.Street = olduserData.Street;
				data.City = olduserData.City;
				data.State = olduserData.State;
				data.Country = olduserData.Country;
				data.Company = olduserData.Company;
				data.Department = olduserData.Department;
				data.Office = olduserData.Office;
				data.Email = olduserData.Email;
				data.Phone = olduserData.Phone;
				data.Description = olduserData.Description;
				data.FullName = olduserData.FullName;
				data.POBox = olduserData.POBox;
				data.Zip = olduserData.Zip;
			}
			
			props.Add("email", data.Email);
			
			if(Mode == FormTableMode.New){
				props.Add("completename", data.FullName);
			}else{
				props.Add("firstname", data.FirstName);
				props.Add("middlename", data.MiddleName);
				props.Add("lastname", data.LastName);
			}
			
			props.Add("desc", data.Description);
		
			// New mode joins the address into one line and skips empty parts. For example, street
			// "" with city "Oslo", state "" and country "no" gives "Oslo, " followed by that
			// country's name; a missing country becomes "ot", and a country named "Other" is left
			// out.
			if(Mode == FormTableMode.New){
				// complete address information
				string countryName = "";
				// Missing parts are set to empty on the UserData itself so that Equals("") can be
				// called on them.
				if (data.Street == null) { data.Street = ""; }
				if (data.City == null) { data.City = ""; }
				if (data.State == null) { data.State = ""; }
				if (data.Country == null) { data.Country = "ot"; }

				countryName = Countries.Instance.GetName(data.Country);
				props.Add("completeaddr", data.Street 
						+ (data.Street.Equals("")?"":", ")
						+ data.City 
						+(data.City.Equals("")?"":", ")
						+ data.State 
						+ (data.State.Equals("")?"":", ")
						+ (countryName=="Other"?"":countryName));
			}else{			 
				props.Add("street", data.Street);
				props.Add("city", data.City);
				props.Add("state", data.State);
				// Unknown country codes are replaced by "Other" so the drop-down list can still
				// select a value.
				if(Countries.Instance.ExistsCode(data.Country)){
					props.Add("country", data.Country);
				}else{
					props.Add("country", "Other");
				}
			}
		
			props.Add("company", data.Company);
			props.Add("department", data.Department);
			props.Add("office", data.Office);		 
			props.Add("phone", data.Phone);
			props.Add("siteadmin", data.IsAdmin);

			return props;
		}

		/// <summary>
		/// Assigns form controls form into key/value pairs the UserInfo object can interpret.
		/// </summary> 
		/// <returns>An UserInfo object with data from the UsersForm.</returns>
		public UserInfo mapToUserInfo(){
			IDictionary properties = GetFormProperties();
			return mapToUserInfo(properties);
		}
        
		/// <summary>
		/// Assigns form controls form into key/value pairs the UserInfo object can interpret.
		/// </summary> 
		/// <param name="properties"> a collection form values</param>
		/// <returns>An UserInfo object with data from the UsersForm.</returns>
		public UserInfo mapToUserInfo(IDictionary properties) {
			UserInfo info = new UserInfo();
			UserData data = new UserData();
			info.User = data;
			data.UserName = (string)properties["username"];
			data.Email = (string)properties["email"];
			data.Enabled = (bool)properties["enabled"];
			data.FirstName = (string)properties["firstname"];
			data.MiddleName = (string)properties["middlename"];
			data.LastName = (string)properties["lastname"];
			// The middle name goes into FullName only when it has non-blank text. For example
			// "Ann", " ", "Lee" gives "Ann Lee".
			if(data.MiddleName.Trim().Length>0){
				data.FullName = string.Join(" ", new string[]{data.FirstName, data.MiddleName.Trim(), data.LastName});
			}else{
				data.FullName = string.Join(" ", new string[]{data.FirstName, data.LastName});
			}
			data.Description = (string)properties["desc"];
			data.Street = (string)properties["street"];
			data.City = (string)properties["city"];
			data.State = (string)properties["state"];
			data.Country = (string)properties["country"];
			data.Company = (string)properties["company"];
			data.Department = (string)properties["department"];
			data.Office = (string)properties["office"];
			data.Phone = (string)properties["phone"];
			data.IsAdmin = (bool)properties["siteadmin"];				

			  
			// On an appliance the whole record is also stored serialized in UserDetails, which
			// mapFromUserInfo reads back.
			if(Globals.IsAppliance) {
				string serializedData = MinonexFormatter.Serialize(data);
				data.UserDetails = serializedData;    				
			}

			return info;
		}
	}
}
