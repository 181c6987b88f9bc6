/*
 * Provides an advanced member search form whose inputs are child controls named by ID properties.
 * AttachChildControls finds those controls, checks that the submit button exists and that the date
 * pairs match, fills the drop-down lists and hooks up the click handler. On a first load, DataBind
 * copies a UserQuery parsed from the query string into the inputs, so a results page can show the
 * search that produced it. On submit, the handler builds a UserQuery from the inputs, applies any
 * QueryOverrides and redirects to DestinationUrl with that query in the query string.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Valbeto.Glow;
using DropDownList = System.Web.UI.WebControls.DropDownList;

namespace CommunityServer.Controls
{
	public class UserSearchForm : WrappedFormBase
	{
		/// <summary>
		/// Each of these is resolved by AttachChildControls. Any of them except SubmitButton may be
		/// null, and every later use either checks for null or relies on the date pair check.
		/// </summary>
		protected TextBox QueryTextBox;
		protected DropDownList SearchTypeDropDownList;
		protected DropDownList SearchRoleDropDownList;
		protected DropDownList JoinedDateComparerDropDownList;
		protected DropDownList LastPostDateComparerDropDownList;
		protected DateTimeSelector JoinedDateTimeSelector;
		protected DateTimeSelector LastPostDateTimeSelector;
		protected DropDownList CurrentAccountStatusDropDownList;
		protected DropDownList SortOrderDropDownList;
		protected DropDownList MemberSortDropDownList;
		protected IButton SubmitButton;

		#region Properties

		/// <summary>
		/// Optional UserQuery held as a child control and declared as an inner property in markup.
		/// </summary>
		private UserQuery _queryOverrides = null;
		/// <summary>
		/// Gets and sets the query overrides
		/// </summary>
		[
		DefaultValue(null),
		Browsable(false),
		PersistenceMode(PersistenceMode.InnerProperty),
		Description("Overrides from the default implicit query")
		]
		public virtual UserQuery QueryOverrides
		{
			get{ return this._queryOverrides; }
			set
			{
				// The old override is removed before the new one is added, so only the current
				// override sits in Controls. Setting null just clears it.
				if(this._queryOverrides != null) this.Controls.Remove(_queryOverrides);
				this._queryOverrides = value;
				if(this._queryOverrides != null) this.Controls.Add(_queryOverrides);
			}
		}

	    public virtual string DestinationUrl
	    {
            get
            {
                // Without a stored value, the destination is the current raw URL cut at the first
                // '?', so a search returns to the same page with a fresh query string.
                object obj = ViewState["DestinationUrl"];
	            if (obj == null)
	            {
	                obj = CSContext.Current.RawUrl.Split('?')[0];
	            }
	            return (string)obj;
            }
            set{ViewState["DestinationUrl"] = value;}
        }

		#region ID Properties

		/// <summary>
		/// Each ID property below is kept in ViewState and reads as an empty string when it was
		/// never set.
		/// </summary>
		public string QueryTextBoxId
		{
			get
			{
				object obj = ViewState["QueryTextBoxId"];
				return (obj == null) ? string.Empty : (string)obj;
			}
			set { ViewState["QueryTextBoxId"] = value; }
		}

		public string SearchTypeDropDownListId
		{
			get
			{
				object obj = ViewState["SearchTypeDropDownListId"];
				return (obj == null) ? string.Empty : (string)obj;
			}
			set { ViewState["SearchTypeDropDownListId"] = value; }
		}

		public string SearchRoleDropDownListId
		{
			get
			{
				object obj = ViewState["SearchRoleDropDownListId"];
				return (obj == null) ? string.Empty : (string)obj;
			}
			set { ViewState["SearchRoleDropDownListId"] = value; }
		}

		public string JoinedDateComparerDropDownListId
		{
			get
			{
				object obj = ViewState["JoinedDateComparerDropDownListId"];
				return (obj == null) ? string.Empty : (string)obj;
			}
			set { ViewState["JoinedDateComparerDropDownListId"] = value; }
		}

		public string LastPostDateComparerDropDownListId
		{
			get
			{
				object obj = ViewState["LastPostDateComparerDropDownListId"];
				return (obj == null) ? string.Empty : (string)obj;
			}
			set { ViewState["LastPostDateComparerDropDownListId"] = value; }
		}

		public string JoinedDateTimeSelectorId
		{
			get
			{
				object obj = ViewState["JoinedDateTimeSelectorId"];
				return (obj == null) ? string.Empty : (string)obj;
			}
			set { ViewState["JoinedDateTimeSelectorId"] = value; }
		}

		public string LastPostDateTimeSelectorId
		{
			get
			{
				object obj = ViewState["LastPostDateTimeSelectorId"];
				return (obj == null) ? string.Empty : (string)obj;
			}
			set { ViewState["LastPostDateTimeSelectorId"] = value; }
		}

		public string CurrentAccountStatusDropDownListId
		{
			get
			{
				object obj = ViewState["CurrentAccountStatusDropDownListId"];
				return (obj == null) ? string.Empty : (string)obj;
			}
			set { ViewState["CurrentAccountStatusDropDownListId"] = value; }
		}

		public string SortOrderDropDownListId
		{
			get
			{
				object obj = ViewState["SortOrderDropDownListId"];
				return (obj == null) ? string.Empty : (string)obj;
			}
			set { ViewState["SortOrderDropDownListId"] = value; }
		}

		public string MemberSortDropDownListId
		{
			get
			{
				object obj = ViewState["MemberSortDropDownListId"];
				return (obj == null) ? string.Empty : (string)obj;
			}
			set { ViewState["MemberSortDropDownListId"] = value; }
		}

		public string SubmitButtonId
		{
			get
			{
				object obj = ViewState["SubmitButtonId"];
				return (obj == null) ? string.Empty : (string)obj;
			}
			set { ViewState["SubmitButtonId"] = value; }
		}

		#endregion

		#endregion

		protected override void AddPropertyControls()
		{
			// Puts the override among the child controls before the base adds its own property
			// controls.
			if(QueryOverrides != null) this.Controls.Add(QueryOverrides);

			base.AddPropertyControls();
		}

		protected override void AttachChildControls()
		{
			// The context comes from the page, and its user decides which roles and search options
			// are offered.
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

			// Administrators and membership administrators are treated alike: both get every role
			// and the search type choice.
			bool isAdmin = csContext.User.IsAdministrator || csContext.User.IsMembershipAdministrator;

			QueryTextBox = CSControlUtility.Instance().FindControl(this, QueryTextBoxId) as TextBox;
			SearchTypeDropDownList = CSControlUtility.Instance().FindControl(this, SearchTypeDropDownListId) as DropDownList;
			SearchRoleDropDownList = CSControlUtility.Instance().FindControl(this, SearchRoleDropDownListId) as DropDownList;
			JoinedDateComparerDropDownList =
				CSControlUtility.Instance().FindControl(this, JoinedDateComparerDropDownListId) as DropDownList;
			LastPostDateComparerDropDownList =
				CSControlUtility.Instance().FindControl(this, LastPostDateComparerDropDownListId) as DropDownList;
			JoinedDateTimeSelector = CSControlUtility.Instance().FindControl(this, JoinedDateTimeSelectorId) as DateTimeSelector;
			LastPostDateTimeSelector =
				CSControlUtility.Instance().FindControl(this, LastPostDateTimeSelectorId) as DateTimeSelector;
			CurrentAccountStatusDropDownList =
				CSControlUtility.Instance().FindControl(this, CurrentAccountStatusDropDownListId) as DropDownList;
			SortOrderDropDownList = CSControlUtility.Instance().FindControl(this, SortOrderDropDownListId) as DropDownList;
			MemberSortDropDownList = CSControlUtility.Instance().FindControl(this, MemberSortDropDownListId) as DropDownList;
			// The form cannot work without its submit button, so a missing one throws just below.
			SubmitButton = CSControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
			
			// check to make sure that all properties are correct
			if (SubmitButton == null)
				throw new InvalidOperationException("SubmitButtonId must be a valid IButton control to render a UserSearchForm");

			// The comparer and its date selector must both exist or both be missing, because
			// DataBind and the click handler use the selector whenever the comparer exists.
			if ( ( JoinedDateComparerDropDownList == null ) != ( JoinedDateTimeSelector == null ) )
				throw new InvalidOperationException("JoinedDateComparerDropDownListId and JoinedDateTimeSelectorId must both be undefined or both be valid controls to render a UserSearchForm");

			if ( ( LastPostDateComparerDropDownList == null ) != ( LastPostDateTimeSelector == null ) )
				throw new InvalidOperationException("LastPostDateComparerDropDownListId and LastPostDateTimeSelectorId must both be undefined or both be valid controls to render a UserSearchForm");
			
			if(JoinedDateTimeSelector != null)
			{
				// Blank dates are not allowed. On a first load the selector starts at the current
				// time, and on a postback it is left alone.
				JoinedDateTimeSelector.AllowBlankValues = false;

				if(!Page.IsPostBack)
				{
					JoinedDateTimeSelector.DateTime = System.DateTime.Now;
				}
			}
			
			if(LastPostDateTimeSelector != null)
			{
				LastPostDateTimeSelector.AllowBlankValues = false;

				if(!Page.IsPostBack)
				{
					LastPostDateTimeSelector.DateTime = System.DateTime.Now;
				}
			}

			SubmitButton.Click += new EventHandler(SubmitButton_Click);

			if(CurrentAccountStatusDropDownList != null)
			{
				// Each list here is cleared and rebuilt on every call. The value selected before
				// the rebuild is then selected again if it is still among the new items; otherwise
				// no earlier choice is restored.
				string value = CurrentAccountStatusDropDownList.SelectedValue;

				CurrentAccountStatusDropDownList.Items.Clear();

				// Item value 9999 - set to non-existant UserAccountStatus => used to show un-filtered list of users
				CurrentAccountStatusDropDownList.Items.Add(new ListItem(ResourceManager.GetString("AccountStatus_NotFiltered"), ((int)9999).ToString()));
				// User is approved
				CurrentAccountStatusDropDownList.Items.Add(new ListItem(ResourceManager.GetString("AccountStatus_Approved"), ((int)UserAccountStatus.Approved).ToString()));
				// User is pending
				CurrentAccountStatusDropDownList.Items.Add(new ListItem(ResourceManager.GetString("AccountStatus_ApprovalPending"), ((int)UserAccountStatus.ApprovalPending).ToString()));
				// User is banned
				CurrentAccountStatusDropDownList.Items.Add(new ListItem(ResourceManager.GetString("AccountStatus_Banned"), ((int)UserAccountStatus.Banned).ToString()));
				// User is disapproved
				CurrentAccountStatusDropDownList.Items.Add(new ListItem(ResourceManager.GetString("AccountStatus_Disapproved"), ((int)UserAccountStatus.Disapproved).ToString()));

				// select the old one if possible
				if (CurrentAccountStatusDropDownList.Items.FindByValue(value) != null)  CurrentAccountStatusDropDownList.SelectedValue = value;
			}

			// The sort order list is filled by the shared helper, with no reselection step here.
			if(SortOrderDropDownList != null)
			{
                CSControlUtility.Instance().PopulateWithSortOrders(SortOrderDropDownList);
			}

			if(MemberSortDropDownList != null)
			{
				string value = MemberSortDropDownList.SelectedValue;

				MemberSortDropDownList.Items.Clear();
				// Item values are the integers of SortUsersBy, which the click handler parses back
				// into the enum.
				MemberSortDropDownList.Items.Add(new ListItem(ResourceManager.GetString("MemberSortDropDownList_Username"), ((int)SortUsersBy.UserName).ToString()));
				MemberSortDropDownList.Items.Add(new ListItem(ResourceManager.GetString("MemberSortDropDownList_Email"), ((int)SortUsersBy.Email).ToString()));
				MemberSortDropDownList.Items.Add(new ListItem(ResourceManager.GetString("MemberSortDropDownList_NumPosts"), ((int)SortUsersBy.Posts).ToString()));
				MemberSortDropDownList.Items.Add(new ListItem(ResourceManager.GetString("MemberSortDropDownList_DateLastActive"), ((int)SortUsersBy.LastActivity).ToString()));
				MemberSortDropDownList.Items.Add(new ListItem(ResourceManager.GetString("MemberSortDropDownList_DateJoined"), ((int)SortUsersBy.JoinDate).ToString()));
				if (MemberSortDropDownList.Items.FindByValue(value) != null)  MemberSortDropDownList.SelectedValue = value;
			}

			if(SearchRoleDropDownList != null)
			{
				string value = SearchRoleDropDownList.SelectedValue;
				ArrayList roles;
				// Administrators see all roles, while others see only the roles returned for their
				// own user name.
				if(isAdmin)
					roles = Roles.GetRoles();
				else
					roles = Roles.GetRoles(CSContext.Current.User.Username, true);

				SearchRoleDropDownList.Items.Clear();
				// The " All " item, with value "all", leaves the role filter unset when the form
				// is submitted.
				SearchRoleDropDownList.Items.Add(new ListItem(" All ", "all"));
				foreach(Role role in roles)
					SearchRoleDropDownList.Items.Add(new ListItem(role.Name, role.RoleID.ToString()));
				if (SearchRoleDropDownList.Items.FindByValue(value) != null)  SearchRoleDropDownList.SelectedValue = value;
			}

			if(SearchTypeDropDownList != null)
			{
				// Only administrators may choose between user name, email or both. For everyone
				// else the list is hidden and not rebuilt.
				if(isAdmin)
				{
					string value = SearchTypeDropDownList.SelectedValue;
					SearchTypeDropDownList.Items.Clear();
					SearchTypeDropDownList.Items.Add(new ListItem(ResourceManager.GetString("UserSearchControl_UsernameEmail"), "all"));
					SearchTypeDropDownList.Items.Add(new ListItem(ResourceManager.GetString("UserSearchControl_Username"), "username"));
					SearchTypeDropDownList.Items.Add(new ListItem(ResourceManager.GetString("UserSearchControl_Email"), "email"));
					// set the selected item as it was before
					if (SearchTypeDropDownList.Items.FindByValue(value) != null)  SearchTypeDropDownList.SelectedValue = value;
				}
				else
				{
					SearchTypeDropDownList.Visible = false;
				}
			}
			
			if(JoinedDateComparerDropDownList != null)
			{
				string value = JoinedDateComparerDropDownList.SelectedValue;				

				JoinedDateComparerDropDownList.Items.Clear();
				// The item values map onto QueryDateComparison by number, with "0", "1" and "-1"
				// labelled On, After and Before. "--" is the blank first item, which the click
				// handler skips by index.
				JoinedDateComparerDropDownList.Items.Add(new ListItem(ResourceManager.GetString("UserSearchControl_BlankDate"), "--"));
				JoinedDateComparerDropDownList.Items.Add(new ListItem(ResourceManager.GetString("UserSearchControl_On"), "0"));
				JoinedDateComparerDropDownList.Items.Add(new ListItem(ResourceManager.GetString("UserSearchControl_After"), "1"));
				JoinedDateComparerDropDownList.Items.Add(new ListItem(ResourceManager.GetString("UserSearchControl_Before"), "-1"));
				// set the selected item as it was before
				if (JoinedDateComparerDropDownList.Items.FindByValue(value) != null)  JoinedDateComparerDropDownList.SelectedValue = value;
			}

			if(LastPostDateComparerDropDownList != null)
			{
				string value = LastPostDateComparerDropDownList.SelectedValue;
				
				LastPostDateComparerDropDownList.Items.Clear();
				// Uses the same items and values as the joined date comparer.
				LastPostDateComparerDropDownList.Items.Add(new ListItem(ResourceManager.GetString("UserSearchControl_BlankDate"), "--"));
				LastPostDateComparerDropDownList.Items.Add(new ListItem(ResourceManager.GetString("UserSearchControl_On"), "0"));
				LastPostDateComparerDropDownList.Items.Add(new ListItem(ResourceManager.GetString("UserSearchControl_After"), "1"));
				LastPostDateComparerDropDownList.Items.Add(new ListItem(ResourceManager.GetString("UserSearchControl_Before"), "-1"));
				if (LastPostDateComparerDropDownList.Items.FindByValue(value) != null)  LastPostDateComparerDropDownList.SelectedValue = value;
			}
		}

		public override void DataBind()
		{
			// Base binding runs first. When public advanced member search is off in site settings,
			// the form hides itself and binds nothing more.
			base.DataBind();

			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

			if(!csContext.SiteSettings.EnablePublicAdvancedMemberSearch)
			{
				AutomatedVisible = false;
				return;
			}
			
			// Inputs are filled from the query string only on a first load, so posted values are
			// not overwritten on a postback.
			if(!Page.IsPostBack)
			{
                CommunityServer.Components.UserQuery uq = CommunityServer.Components.UserQuery.GetUserQueryFromQueryString(Page.Request.QueryString);

			    if (string.IsNullOrEmpty(Page.Request.QueryString["so"]))
			    {
                    //there wasn't an explicit sort order specified in the URL,
                    //so we will do a descending sort (UserList sortorder)
			        uq.Order = SortOrder.Descending;
			    }


				if(QueryTextBox != null) QueryTextBox.Text = uq.SearchText;

				if( SearchTypeDropDownList != null)
				{
					// Both flags give "all" and email alone gives "email". Anything else,
					// including neither flag, gives "username".
					if (uq.SearchEmail && uq.SearchUsername) SearchTypeDropDownList.SelectedValue = "all";
					else if (uq.SearchEmail) SearchTypeDropDownList.SelectedValue = "email";
					else SearchTypeDropDownList.SelectedValue = "username";
				}

				if( CurrentAccountStatusDropDownList != null) CurrentAccountStatusDropDownList.SelectedValue = ((int) uq.Status).ToString();
					
				// Guid.Empty means no role filter, so the list keeps its rebuilt selection.
				if( SearchRoleDropDownList != null && uq.RoleID != Guid.Empty) SearchRoleDropDownList.SelectedValue = uq.RoleID.ToString();

				// DateTime.MinValue means no date filter. The selector is present here because of
				// the pair check in AttachChildControls.
				if( JoinedDateComparerDropDownList != null && uq.JoinedDate != DateTime.MinValue)
				{
					JoinedDateComparerDropDownList.SelectedValue = ((int) uq.JoinedDateComparer).ToString();
					JoinedDateTimeSelector.DateTime = uq.JoinedDate;
				}
				if( LastPostDateComparerDropDownList != null && uq.LastPostDate != DateTime.MinValue)
				{
					LastPostDateComparerDropDownList.SelectedValue = ((int) uq.LastPostDateComparer).ToString();
					LastPostDateTimeSelector.DateTime = uq.LastPostDate;
				}

				// Enum values are written as their integers, which match the item values added in
				// AttachChildControls.
				if( MemberSortDropDownList != null) MemberSortDropDownList.SelectedValue = ((int) uq.SortBy).ToString();
				// On a first load without an "so" parameter this selects descending, as set above.
				if( SortOrderDropDownList != null) SortOrderDropDownList.SelectedValue = ((int) uq.Order).ToString();		
			}
		}
		
		private void SubmitButton_Click(object sender, EventArgs e)
		{
			// Stops when page validation fails, which is checked only if the button causes
			// validation, or when the form's own IsValid check fails.
			if((SubmitButton.CausesValidation && !Page.IsValid) || !IsValid()) return;

			CommunityServer.Components.UserQuery uq = new CommunityServer.Components.UserQuery();
			if(QueryTextBox != null) uq.SearchText = QueryTextBox.Text;
			// A wildcard is appended unless the text already contains '*' or '%', so "smith"
			// becomes "smith*".
			if(!uq.SearchText.Contains("*") && !uq.SearchText.Contains("%")) uq.SearchText = uq.SearchText + "*";

			if( SearchTypeDropDownList != null)
			{
				// A value outside these three cases leaves both flags at their UserQuery defaults.
				switch(SearchTypeDropDownList.SelectedValue)
				{
					case "all":
						uq.SearchUsername = true;
						uq.SearchEmail = true;
						break;
					case "username":
						uq.SearchUsername = true;
						uq.SearchEmail = false;
						break;
					case "email":
						uq.SearchUsername = false;
						uq.SearchEmail = true;
						break;
				}
			}

			// Enum.Parse accepts the numeric item values. "9999" parses to a value with no
			// UserAccountStatus name, which this list uses to mean no filter.
			if( CurrentAccountStatusDropDownList != null) uq.Status = (UserAccountStatus) System.Enum.Parse(typeof(UserAccountStatus), CurrentAccountStatusDropDownList.SelectedValue, true);

			// An empty value or "all" leaves RoleID unset. Any other value is a role ID and is
			// parsed as a Guid.
			if( SearchRoleDropDownList != null && !string.IsNullOrEmpty(SearchRoleDropDownList.SelectedValue) && SearchRoleDropDownList.SelectedValue != "all") uq.RoleID = new Guid(SearchRoleDropDownList.SelectedValue);

			// Index 0 is the blank "--" item, so no date filter is set. Otherwise "0", "1" or "-1"
			// parse numerically; for example, "-1" gives the QueryDateComparison value -1.
			if( JoinedDateComparerDropDownList != null && JoinedDateComparerDropDownList.SelectedIndex != 0)
			{
				uq.JoinedDateComparer = (QueryDateComparison) (System.Enum.Parse(typeof(QueryDateComparison), JoinedDateComparerDropDownList.SelectedValue, true));
				uq.JoinedDate = JoinedDateTimeSelector.DateTime;
			}
			if( LastPostDateComparerDropDownList != null && LastPostDateComparerDropDownList.SelectedIndex != 0)
			{
				uq.LastPostDateComparer = (QueryDateComparison) (System.Enum.Parse(typeof(QueryDateComparison), LastPostDateComparerDropDownList.SelectedValue, true) );
				uq.LastPostDate = LastPostDateTimeSelector.DateTime;
			}

			if( MemberSortDropDownList != null) uq.SortBy = (SortUsersBy) System.Enum.Parse(typeof(SortUsersBy), MemberSortDropDownList.SelectedValue, true);
			// Sort field and sort direction are also parsed from their numeric item values.
			if( SortOrderDropDownList != null) uq.Order = (SortOrder) System.Enum.Parse(typeof(SortOrder), SortOrderDropDownList.SelectedValue, true);

            // Overrides run last, so they take precedence over any value taken from the form.
            if (QueryOverrides != null) QueryOverrides.ApplyQueryOverrides(uq);

            // The query is carried in the string built by UserSearchQueryString. On a first load,
            // DataBind parses a query string back with GetUserQueryFromQueryString.
            Page.Response.Redirect(CSControlUtility.Instance().ApplyUrlModification(DestinationUrl, CommunityServer.Components.UserQuery.UserSearchQueryString(uq), null));
		}
	}
}
