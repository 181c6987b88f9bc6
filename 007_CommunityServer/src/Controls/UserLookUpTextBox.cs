/*
 * A user picker built on a LookUpTextBox that suggests users while the visitor types and maps
 * chosen entries to User objects. OnPreRender registers per-instance browser functions, prefixed
 * with the ClientID, that debounce typing, show a spinner and parse server replies.
 * RaiseCallbackEvent lowercases the search text. GetCallbackResult then searches friends, approved
 * users, or directory users and groups, depending on LookUpType and the two LDAP flags. Replies
 * are '&'-separated entries of three '='-separated parts: a label, the display name and the value.
 * SelectedUsers converts between the text box's lookups and User objects, dropping
 * case-insensitive duplicates.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Web.UI.WebControls;
using System.Drawing;
using CommunityServer.Components;
using Valbeto.Glow;
using ICallbackEventHandler = System.Web.UI.ICallbackEventHandler;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Validators read RawValue, the text box's delimited list of selected values.
    /// </summary>
    [ValidationProperty("RawValue")]
    public class UserLookUpTextBox : WrappedContentBase, ICallbackEventHandler
    {
        /// <summary>
        /// Created in CreateDefaultContentControls; the forwarding properties reach it through
        /// LookUpTextBox so it always exists first.
        /// </summary>
        private LookUpTextBox _textBox;
        private System.Web.UI.WebControls.Image _pleaseWaitImage;
        /// <summary>
        /// Cached result of the SelectedUsers getter; replaced by the setter.
        /// </summary>
        private List<User> _selectedUsers;
        /// <summary>
        /// Holds the lowercased search text or group value for the current callback.
        /// </summary>
        private string _callbackArgument;

        /// <summary>
        /// Calls EnsureChildControls so that the forwarding properties below work even before the
        /// control tree is built.
        /// </summary>
        protected LookUpTextBox LookUpTextBox
        {
            get
            {
                EnsureChildControls();

                return _textBox;
            }
        }

	    public string RawValue
	    {
            get
            {
                return LookUpTextBox.DelimitedValues;
            }
	    }

        #region Control Properties

        public Color BackColor
        {
            get
            {
                return LookUpTextBox.BackColor;
            }
            set
            {
                LookUpTextBox.BackColor = value;
            }
        }
        public Color BorderColor
        {
            get
            {
                return LookUpTextBox.BorderColor;
            }
            set
            {
                LookUpTextBox.BorderColor = value;
            }
        }
        public BorderStyle BorderStyle
        {
            get
            {
                return LookUpTextBox.BorderStyle;
            }
            set
            {
                LookUpTextBox.BorderStyle = value;
            }
        }
        public Unit BorderWidth
        {
            get
            {
                return LookUpTextBox.BorderWidth;
            }
            set
            {
                LookUpTextBox.BorderWidth = value;
            }
        }

        public string TextBoxCssClass
        {
            get
            {
                return LookUpTextBox.CssClass;
            }
            set
            {
                LookUpTextBox.CssClass = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return LookUpTextBox.Enabled;
            }
            set
            {
                LookUpTextBox.Enabled = value;
            }
        }

        public FontInfo Font
        {
            get
            {
                return LookUpTextBox.Font;
            }
        }

        public Color ForeColor
        {
            get
            {
                return LookUpTextBox.ForeColor;
            }
            set
            {
                LookUpTextBox.ForeColor = value;
            }
        }

        public Unit Height
        {
            get
            {
                return LookUpTextBox.Height;
            }
            set
            {
                LookUpTextBox.Height = value;
            }
        }

        public string OnChangeClientFunction
        {
            get
            {
                return LookUpTextBox.OnChangeClientFunction;
            }
            set
            {
                LookUpTextBox.OnChangeClientFunction = value;
            }
        }

        public short TabIndex
        {
            get
            {
                return LookUpTextBox.TabIndex;
            }
            set
            {
                LookUpTextBox.TabIndex = value;
            }
        }

        public string ToolTip
        {
            get
            {
                return LookUpTextBox.ToolTip;
            }
            set
            {
                LookUpTextBox.ToolTip = value;
            }
        }

        public char ValueDelimiter
        {
            get
            {
                return LookUpTextBox.ValueDelimiter;
            }
            set
            {
                LookUpTextBox.ValueDelimiter = value;
            }
        }

        public Unit Width
        {
            get
            {
                return LookUpTextBox.Width;
            }
            set
            {
                LookUpTextBox.Width = value;
            }
        }

        public bool EnableDuplicates
        {
            get
            {
                return LookUpTextBox.EnableDuplicates;
            }
            set
            {
                LookUpTextBox.EnableDuplicates = value;
            }
        }

        public int MaximumUsers
        {
            get
            {
                return LookUpTextBox.MaximumValues;
            }
            set
            {
                LookUpTextBox.MaximumValues = value;
            }
        }

        /// <summary>
        /// The getter resolves each lookup value through Users.GetUser once and caches the list.
        /// Duplicates are skipped case-insensitively: for example, lookups "Bob" and "bob" give one
        /// User. An unresolved value becomes a new User only when an LDAP flag is set. A lookup
        /// that throws is skipped silently.
        /// </summary>
        public List<User> SelectedUsers
        {
            get
            {
                if (_selectedUsers == null)
                {
                    _selectedUsers = new List<User>();

                    Dictionary<string, bool> cachedSelectedUsers = new Dictionary<string, bool>();

                    foreach (LookUpTextBoxLookUp selectedLookup in LookUpTextBox.LookUps)
                    {
                        if (!cachedSelectedUsers.ContainsKey(selectedLookup.Value.ToLower()))
                        {
							try {
								User user = Users.GetUser(selectedLookup.Value);
								if (user != null)
								{
									_selectedUsers.Add(user);
									cachedSelectedUsers[selectedLookup.Value.ToLower()] = true;
								}
								if (user == null)
								{
									if (this.LoadUsersFromLdap || this.LoadGroupsFromLdap)
									{
										User newUser = new User(selectedLookup.Value);
										_selectedUsers.Add(newUser);
									}
								}
							} catch {}
                        }
                    }
                }

                return _selectedUsers;
            }
            // A null list becomes empty. The lookups are rebuilt from scratch with DisplayName as
            // text and Username as value, skipping usernames already added regardless of case. The
            // stored list itself keeps any duplicates.
            set
            {
                _selectedUsers = value;

                if(_selectedUsers == null)
                {
                    _selectedUsers = new List<User>();
                }

                Dictionary<string, bool> cachedSelectedUsers = new Dictionary<string, bool>();

                LookUpTextBox.LookUps.Clear();

                foreach (User u in _selectedUsers)
                {
                    if (!cachedSelectedUsers.ContainsKey(u.Username.ToLower()))
                    {
                        LookUpTextBox.LookUps.Add(new LookUpTextBoxLookUp(u.DisplayName, u.Username));
                        cachedSelectedUsers[u.Username.ToLower()] = true;
                    }
                }
            }
        }

        public UserLookUpType LookUpType
        {
            get
            {
                // Defaults to AllUsers, which GetCallbackResult treats as a search of approved
                // users.
                return (UserLookUpType)(ViewState["LookUpType"] ?? UserLookUpType.AllUsers);
            }
            set
            {
                ViewState["LookUpType"] = value;
            }
        }

        public int MaximumLookUpCount
        {
            get
            {
                // Caps the number of suggestions; defaults to 20.
                return (int)(ViewState["MaximumLookUpCount"] ?? 20);
            }
            set
            {
                ViewState["MaximumLookUpCount"] = value;
            }
        }

        public int MinimumCharactersToLookUp
        {
            get
            {
                // Written into the client script as the length below which typing triggers no
                // search; defaults to 2.
                return (int)(ViewState["MinimumCharactersToLookUp"] ?? 2);
            }
            set
            {
                ViewState["MinimumCharactersToLookUp"] = value;
            }
        }

        public SortUsersBy SortBy
        {
            get
            {
                return (SortUsersBy)(ViewState["SortBy"] ?? SortUsersBy.Username);
            }
            set
            {
                ViewState["SortBy"] = value;
            }
        }

        public SortOrder SortOrder
        {
            get
            {
                return (SortOrder)(ViewState["SortOrder"] ?? SortOrder.Ascending);
            }
            set
            {
                ViewState["SortOrder"] = value;
            }
        }

        public bool LoadUsersFromLdap
        {
            get
            {
                return (bool)(ViewState["LoadUsersFromLdap"] ?? false);
            }
            set
            {
                ViewState["LoadUsersFromLdap"] = value;
            }
        }

        public bool LoadGroupsFromLdap
        {
            get
            {
                return (bool)(ViewState["LoadGroupsFromLdap"] ?? false);
            }
            set
            {
                ViewState["LoadGroupsFromLdap"] = value;
            }
        }

        #endregion

        /// <summary>
        /// Never rebuilding on DataBind keeps the text box and its selected lookups intact.
        /// </summary>
        protected override ConfigurationTriState RecreateChildControlsOnDataBind
        {
            get
            {
                return ConfigurationTriState.Never;
            }
            set
            {
            }
        }

        /// <summary>
        /// Anonymous visitors get no control for friend lookups. For CurrentUserFriends the control
        /// is also hidden when no current user can be found. Other lookup types bind nothing here.
        /// </summary>
        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            switch (LookUpType)
            {
                case UserLookUpType.AccessingUserFriends:
                    if(CSControlUtility.Instance().GetCurrentCSContext(this.Page).User.IsAnonymous)
                    {
                        this.AutomatedVisible = false;
                        return;
                    }
                    break;
                case UserLookUpType.CurrentUserFriends:
                    User currentUser = CSControlUtility.Instance().GetCurrentUser(this);
                    if(currentUser == null || currentUser.IsAnonymous)
                    {
                        this.AutomatedVisible = false;
                    }
                    break;
            }
        }

        protected override void CreateDefaultContentControls(Control control)
        {
            // Comma delimiter and no duplicates are defaults; the forwarding properties can change
            // both afterwards.
            _textBox = new LookUpTextBox();
            _textBox.ValueDelimiter = ',';
            _textBox.EnableDuplicates = false;
            // Added to this control's own Controls rather than to the control passed in.
            Controls.Add(_textBox);

            _pleaseWaitImage = new System.Web.UI.WebControls.Image();
            _pleaseWaitImage.ImageUrl = ResolveUrl("~/utility/spinner.gif");
            _pleaseWaitImage.Style.Add("padding", "5px");
            // Starts hidden; the group change script shows it while a group is being expanded.
            _pleaseWaitImage.Style.Add("display", "none");
            Controls.Add(_pleaseWaitImage);

            // Fixes the ID so ClientID is stable, because it names the script functions and is
            // used to find the spinner image.
            EnsureID();

            base.CreateDefaultContentControls(control);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // On postback, assigning SelectedUsers to itself runs the getter then the setter. This
            // rewrites the lookups from the resolved users, refreshing their text and dropping
            // values that resolved to nothing.
            if (Page.IsPostBack)
            {
                this.SelectedUsers = SelectedUsers;
            }

            // The names must match the functions registered in OnPreRender under the same ClientID
            // prefix.
            _textBox.OnGetLookUpsClientFunction = ClientID + "_getLookUps";

            // The change handler is only needed in group mode, where choosing a 'GS:' entry
            // expands the group into its members.
            if (this.LoadGroupsFromLdap)
            {
                _textBox.OnChangeClientFunction = ClientID + "_onChangeLookUps";
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            string noMatchMessage;

            User user = CSControlUtility.Instance().GetCurrentUser(this);

            // Chooses the text shown when a search returns nothing. CurrentUserFriends with no
            // current user falls through to the all-users message.
            if(LookUpType == UserLookUpType.AccessingUserFriends)
            {
                noMatchMessage = ResourceManager.GetString("UserLookUpTextBox_NoMatches_AccessingUserFriends");
            }
            else if(LookUpType == UserLookUpType.CurrentUserFriends && user != null)
            {
                noMatchMessage = string.Format(ResourceManager.GetString("UserLookUpTextBox_NoMatches_CurrentUserFriends"), user.DisplayName);
            }
            else 
            {
                noMatchMessage = ResourceManager.GetString("UserLookUpTextBox_NoMatches_AllUsers");
            }

            // Registers one script block per instance, keyed by ClientID. The placeholders are
            // filled as follows: {0} is the function prefix, {1} the text box client ID, {2} the
            // minimum length, {4} the spinner URL, {5} the no-match text and {7} the spinner image
            // ID. In {3} and {6}, the argument name in the callback call is replaced by a quoted
            // concatenation. This way new Function bakes in the search text, or the 'GS:' group
            // value, current when the timer is set. Typing clears any pending timer and waits 749
            // ms. A reply whose search text no longer matches is dropped, and an empty reply shows
            // {5}.
            CSControlUtility.Instance().RegisterClientScriptBlock(
                this,
                typeof(UserLookUpTextBox),
                this.ClientID,
                string.Format(@"
var {0}_timeout = null;

function {0}_updateLookUps(lookups, searchText)
{{
    if (searchText != {1}.GetCurrentSearchText())
        return;

    var lu = new Array();
    var lur = lookups.split('&');

    for (var i = 0;i < lur.length;i++)
    {{
        var keyValue = lur[i].split('=');
        if (keyValue.length == 3)
            lu[lu.length] = new Valbeto_LookUpTextBoxLookUp(decodeURIComponent(keyValue[2]).replace(/\+/g,' '),decodeURIComponent(keyValue[1]).replace(/\+/g,' '),decodeURIComponent(keyValue[0]).replace(/\+/g,' '),true)
    }}

    if (lu.length == 0)
        lu[lu.length] = new Valbeto_LookUpTextBoxLookUp('','{5}','{5}',false);

    {1}.UpdateLookUps(lu);
}}

function {0}_getLookUps(lookupTB, searchText)
{{
    window.clearTimeout({0}_timeout);

    if (searchText && searchText.length >= {2})
    {{
        {1}.UpdateLookUps(new Array(new Valbeto_LookUpTextBoxLookUp('','<div style=""text-align: center;""><img src=""{4}"" /></div>','<div style=""text-align: center;""><img src=""{4}"" /></div>',false)));
        {0}_timeout = window.setTimeout(new Function('{3}'), 749);
    }}
}}

function {0}_onChangeLookUps()
{{
    window.clearTimeout({0}_timeout);
    
    var count = {1}.GetSelectedLookUpCount();

    if (count > 0)    
    {{
        var lastItem = {1}.GetSelectedLookUpByIndex(count - 1);
        
        if(lastItem.Value.substring(0, 3)== 'GS:')
        {{
            var pleasewait = document.getElementById('{7}');
            pleasewait.style.display = 'block';

            {1}.RemoveSelectedLookUpsByValue(lastItem.Value);
        }}
            
        {0}_timeout = window.setTimeout(new Function('{6}'), 749);
    }}
}}

function {0}_onChangeLookUpsReturn(lookupText)
{{
    var lur = lookupText.split('&');

    for (var i = 0;i < lur.length;i++)
    {{
        var keyValue = lur[i].split('=');
        if (keyValue.length == 3)
        {{
            var item = new Valbeto_LookUpTextBoxLookUp(decodeURIComponent(keyValue[2]).replace(/\+/g,' '),decodeURIComponent(keyValue[1]).replace(/\+/g,' '),decodeURIComponent(keyValue[0]).replace(/\+/g,' '),true)
            {1}.AddSelectedLookUp(item);
        }}
    }}

    var pleasewait = document.getElementById('{7}');
    pleasewait.style.display = 'none';
}}
",
                    this.ClientID,
                    this.LookUpTextBox.ClientID,
                    this.MinimumCharactersToLookUp,
                    JavaScript.Encode(Page.ClientScript.GetCallbackEventReference(this, "searchText", ClientID + "_updateLookUps", "searchText")).Replace("searchText", "\\'' + searchText + '\\'"),
                    JavaScript.Encode(Context.Response.ApplyAppPathModifier("~/utility/spinner.gif")),
                    JavaScript.Encode(noMatchMessage),
                    JavaScript.Encode(Page.ClientScript.GetCallbackEventReference(this, "groupSelected", ClientID + "_onChangeLookUpsReturn", "groupSelected")).Replace("groupSelected", "\\'GS:' + lastItem.Value + '\\'"),
                    _pleaseWaitImage.ClientID
                ),
                true
            );

            base.OnPreRender(e);
        }

        #region ICallbackEventHandler Members

        /// <summary>
        /// Builds the reply for the text stored by RaiseCallbackEvent. For example, a user with
        /// display name "Ann Lee" and username "ann", searched as "ann", yields a first entry whose
        /// parts are the URL-encoded "&lt;b&gt;Ann Lee (ann)&lt;/b&gt;", "Ann Lee" and "ann". The
        /// client script splits on '&amp;' and '=', so entries with other part counts are ignored
        /// there.
        /// </summary>
        public string GetCallbackResult()
        {
            StringBuilder sb = new StringBuilder();
            List<User> users = new List<User>();

            if (!this.LoadGroupsFromLdap)
            {
                if (LookUpType == UserLookUpType.AccessingUserFriends || LookUpType == UserLookUpType.CurrentUserFriends || LookUpType == UserLookUpType.AccessingUserFriendsCanStartConversation)
                {
                    User user;

                    // Both "accessing user" types search the context user's friends;
                    // CurrentUserFriends uses the user this control is showing.
                    if (LookUpType == UserLookUpType.AccessingUserFriends || LookUpType == UserLookUpType.AccessingUserFriendsCanStartConversation)
                    {
                        user = CSControlUtility.Instance().GetCurrentCSContext(this.Page).User;
                    }
                    else
                    {
                        user = CSControlUtility.Instance().GetCurrentUser(this);
                    }

                    if (user != null && !user.IsAnonymous)
                    {
                        List<User> allFriends = Friendships.GetFriends(user.UserID);
                        allFriends.Sort(new UserSorter(SortBy, SortOrder));

                        // The first pass puts friends whose username equals the search text in
                        // front, so the reply can bold the exact match.
                        foreach (User possibleFriend in allFriends)
                        {
                            if (possibleFriend.Username.ToLower() == _callbackArgument)
                            {
                                if (LookUpType != UserLookUpType.AccessingUserFriendsCanStartConversation || user.CanStartConversationWith(possibleFriend))
                                {
                                    users.Add(possibleFriend);
                                }
                            }
                        }

                        foreach (User possibleFriend in allFriends)
                        {
                            // The second pass adds partial matches on username or email, skipping
                            // the exact match already added. The cap is checked after each such
                            // match and counts the exact matches too.
                            if (possibleFriend.Username.ToLower().Contains(_callbackArgument) || possibleFriend.Email.ToLower().Contains(_callbackArgument))
                            {
                                if (possibleFriend.Username.ToLower() != _callbackArgument)
                                {
                                    if (LookUpType != UserLookUpType.AccessingUserFriendsCanStartConversation || user.CanStartConversationWith(possibleFriend))
                                    {
                                        users.Add(possibleFriend);
                                    }

                                    if (users.Count >= MaximumLookUpCount)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Wildcards on both sides search approved users, including hidden ones, by
                    // username and email. Only one page of MaximumLookUpCount results is fetched,
                    // in the configured sort.
                    CommunityServer.Components.UserQuery userQuery = new CommunityServer.Components.UserQuery();
                    userQuery.Status = UserAccountStatus.Approved;
                    userQuery.IncludeHiddenUsers = true;
                    userQuery.SearchEmail = true;
                    userQuery.SearchUsername = true;
                    userQuery.SearchText = "*" + _callbackArgument + "*";
                    userQuery.PageSize = MaximumLookUpCount;
                    userQuery.PageIndex = 0;
                    userQuery.SortBy = SortBy;
                    userQuery.Order = SortOrder;

                    try
                    {
                        // An exact username match is placed first; any failure in this lookup is
                        // ignored, and the loop below skips that username to avoid a repeat.
                        User matchedUser = Users.FindUserByUsername(_callbackArgument);

                        if (matchedUser != null)
                        {
                            users.Add(matchedUser);
                        }
                    }
                    catch
                    {

                    }

                    foreach (User possibleUser in Users.GetUsers(userQuery, true).Users)
                    {
                        if (possibleUser.Username.ToLower() != _callbackArgument)
                        {
                            users.Add(possibleUser);

                            if (users.Count >= MaximumLookUpCount)
                            {
                                break;
                            }
                        }
                    }
                }

                foreach (User user in users)
                {
                    // Entries are joined with '&', written before every entry except the first.
                    if (sb.Length > 0)
                    {
                        sb.Append("&");
                    }

                    // Only the first entry can be bolded, and only when it is the exact username
                    // match that the passes above placed first.
                    if (sb.Length == 0 && user.Username.ToLower() == _callbackArgument)
                    {
                        sb.Append(Globals.UrlEncode("<b>"));

                        // The label shows "Display (username)" when the two differ, so users with
                        // the same display name can be told apart.
                        if (user.DisplayName != user.Username)
                        {
                            sb.Append(Globals.UrlEncode(user.DisplayName + " (" + user.Username + ")"));
                        }
                        else
                        {
                            sb.Append(Globals.UrlEncode(user.DisplayName));
                        }

                        sb.Append(Globals.UrlEncode("</b>"));
                    }
                    else if (user.DisplayName != user.Username)
                    {
                        sb.Append(Globals.UrlEncode(user.DisplayName + " (" + user.Username + ")"));
                    }
                    else
                    {
                        sb.Append(Globals.UrlEncode(user.DisplayName));
                    }

                    sb.Append("=");
                    sb.Append(Globals.UrlEncode(user.DisplayName));
                    sb.Append("=");
                    sb.Append(Globals.UrlEncode(user.Username));
                }

                // Directory users are offered only when no local user matched. The lookup is a
                // prefix search, and a failure leaves the list empty. These parts are HTML-encoded
                // rather than URL-encoded, and the label and display name share the same suffixed
                // text.
                if (this.LoadUsersFromLdap && sb.Length == 0)
                {
                    List<string> possibleLdapUsers = new List<string>();

                    try
                    {
                        possibleLdapUsers = Ldap.GetFriendlyUserNames(_callbackArgument.ToLower() + "*");
                    }
                    catch
                    {
                    }

                    foreach (string possibleLdapUser in possibleLdapUsers)
                    {
                        if (sb.Length > 0) { sb.Append("&"); }
                        string lookup = Globals.HtmlEncode(possibleLdapUser) + " " + ResourceManager.GetString("Hubs_Ldap_Name_Suffix");
                        sb.Append(lookup + "=" + lookup + "=" + Globals.HtmlEncode(Ldap.GetUsernameFromFriendlyName(possibleLdapUser)));
                    }

                }
            }
            else
            {
                // In group mode, plain text searches group names by prefix. Each result's value
                // carries a "GS:" prefix, which the client's change handler recognizes to request
                // expansion.
                if (!_callbackArgument.ToLower().StartsWith("gs:"))
                {
                    List<string> possibleLdapUsers = new List<string>();

                    try
                    {
                        possibleLdapUsers = Ldap.FindGroupsByName(_callbackArgument.ToLower() + "*");
                    }
                    catch
                    {
                    }

                    foreach (string possibleLdapUser in possibleLdapUsers)
                    {
                        if (sb.Length > 0) { sb.Append("&"); }
                        string displayName = Globals.HtmlEncode(possibleLdapUser) + " " + ResourceManager.GetString("Hubs_Ldap_Name_Suffix");
                        sb.Append(displayName + "=" + displayName + "=GS:" + possibleLdapUser);
                    }
                }
                else
                {
                    // The stored argument is already lowercased. For example, "GS:Sales Team"
                    // arrives as "gs:sales team" and is looked up as group "sales team".
                    string groupName = _callbackArgument.ToLower().Replace("gs:", "");

                    List<string> possibleLdapUsers = Ldap.GetUsersFromGroup(groupName);

                    // Each member becomes a selectable entry whose value is the username resolved
                    // from the member's friendly name.
                    foreach (string possibleLdapUser in possibleLdapUsers)
                    {
                        if (sb.Length > 0) { sb.Append("&"); }
                        string lookup = Globals.HtmlEncode(possibleLdapUser);
                        sb.Append(lookup + "=" + lookup + "=" + Globals.HtmlEncode(Ldap.GetUsernameFromFriendlyName(possibleLdapUser)));
                    }

                }

            }
            return sb.ToString();
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // Lowercasing once here makes every comparison in GetCallbackResult case-insensitive;
            // ASP.NET calls this before GetCallbackResult.
            _callbackArgument = eventArgument.ToLower();
        }

        #endregion
    }
}
