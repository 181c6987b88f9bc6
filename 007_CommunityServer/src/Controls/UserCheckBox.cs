/*
 * Renders one raw HTML checkbox for a user. Its value is the user's ID and its name comes from
 * Name, so several of these controls post back all ticked IDs under one form key. On render it
 * reads that key from the posted form and checks the box again if this user's ID is among the
 * values, which keeps selections across postbacks. The user comes from DataSource, which falls
 * back to the current user when none was set.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Controls 
{
    /// <summary>
    /// Renders a checkbox representation of a User object.
    /// </summary>
    public class UserCheckBox : WrappedContentBase
    {
        User _user;


        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                // Defaults to "UserCheckBox" when unset; every box sharing one Name posts into the
                // same form key.
                return (string)ViewState["Name"] ?? "UserCheckBox";
            }
            set
            {
                ViewState["Name"] = value;
            }
        }


        /// <summary>
        /// Binds the specified control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="dataItemContainer">The container object.</param>
        protected override void BindDefaultContent(System.Web.UI.Control control, System.Web.UI.IDataItemContainer dataItemContainer)
        {
            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

            User user = DataSource as User;
            if(user == null)
            {
                // With no user there is nothing to render, so the whole control is hidden instead
                // of emitting an empty checkbox.
                this.AutomatedVisible = false;
                return;
            }

            bool isChecked = false;
            // GetValues returns every value posted under this name, or null when nothing was
            // posted under it, in which case isChecked stays false.
            string[] selectedUsers = Page.Request.Form.GetValues(Name);
            if(selectedUsers != null)
            {
                foreach(string s in selectedUsers)
                {
                    // Compares as strings; for example, posted values "12" and "7" with a UserID
                    // of 7 check the box.
                    if(s == user.UserID.ToString())
                    {
                        isChecked = true;
                        break;
                    }
                }
            }

            // A literal keeps the name attribute exactly equal to Name; a CheckBox server control
            // would render its naming-container UniqueID instead.
            control.Controls.Add(
                new LiteralControl(
                    string.Format(
                        "<input type=\"checkbox\" name=\"{0}\" value=\"{1}\"{2}/>", 
                        this.Name,
                        user.UserID,
                        isChecked ? "checked=\"checked\"" : ""
                    )
                )
            );
        }

        /// <summary>
        /// Gets or sets the DataSource property
        /// </summary>
        /// <value>The data source.</value>
        public override object DataSource
        {
            get
            {
                // Resolved once and cached in _user; a value assigned through the setter takes
                // precedence over the current user.
                if (_user == null)
                {
                    _user = CSControlUtility.Instance().GetCurrentUser(this);
                }

                return _user;
            }
            set
            {
                if (value is User)
                {
                    _user = value as User;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid User object");
                }
            }
        }
    }
}
