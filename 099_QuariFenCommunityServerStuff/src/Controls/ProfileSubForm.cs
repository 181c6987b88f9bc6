/*
 * Copies values from named child controls into a user's profile by reflection after a commit, then
 * saves the user. ProfileProperties holds a comma-separated list of names in ViewState, and its
 * setter parses that list into _profileProperties. ApplyChangesAfterCommit finds each named
 * control and reads its value. It writes the HTML-encoded value to the profile property with the
 * same name and logs each change. When the setter has not parsed a list on the current instance,
 * the apply step returns without changing anything.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace QuariFen.CommunityServerStuff.Controls
{
    public class ProfileSubForm : WrappedSubFormBase
    {
        public override bool IsEnabled()
        {
            return true;
        }

        /// <summary>
        ///  If defined, represents user object to be managed
        /// </summary>
        public override object DataSource
        {
            get { return base.DataSource; }
            set
            {
                // Null is accepted, so the source can be cleared; any value that is not a User
                // throws before it reaches the base property.
                if (value is User || value == null)
                {
                    base.DataSource = value;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid User object");
                }
            }
        }

        /// <summary>
        /// Holds the trimmed, non-empty names parsed by the ProfileProperties setter; it stays null
        /// until that setter receives a non-empty value.
        /// </summary>
        private List<string> _profileProperties;
        public string ProfileProperties
        {
            // Returns an empty string rather than null when nothing has been stored.
            get { return this.ViewState["ProfileProperties"] as string ?? string.Empty; }
            set
            {
                this.ViewState["ProfileProperties"] = value;

                // A null or empty value is still written to ViewState, but any list parsed earlier
                // is left as it was.
                if (!String.IsNullOrEmpty(value))
                {
                    _profileProperties = new List<string>();
                    // Blank entries are dropped and names are trimmed, so " Bio, ,Location "
                    // yields the two names Bio and Location.
                    foreach (string propertyName in value.Split(','))
                    {
                        if (!String.IsNullOrEmpty(propertyName.Trim()))
                            _profileProperties.Add(propertyName.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Controls are not wired here; ApplyChangesAfterCommit looks each one up by name when it
        /// runs.
        /// </summary>
        protected override void AttachChildControls()
        {
        }

        /// <summary>
        /// Reads each listed control, sets the matching profile property and saves the user once at
        /// the end; a missing list, failed validation or a non-User argument returns before
        /// anything is written.
        /// </summary>
        public override void ApplyChangesAfterCommit(object activeObject)
        {
            if (_profileProperties == null)
                return;

            // Child controls must exist before validation and lookup, or FindControl could miss
            // them.
            this.EnsureChildControls();
            if (!this.IsValid())
                return;

            User user = activeObject as User;
            if (user == null)
                return;

            // Properties are looked up on the runtime type of the profile object.
            Type type = user.Profile.GetType();
            foreach (string propertyName in _profileProperties)
            {
                Control control = CSControlUtility.Instance().FindControl(this, propertyName);
                if (control != null)
                {
                    string controlvalue = null;
                    // A TextBox gives trimmed text, a CheckBox gives "True" or "False", and a
                    // ListControl gives its selected value; any other control leaves the value
                    // null and is skipped.
                    if (control is TextBox)
                        controlvalue = ((TextBox)control).Text.Trim();
                    else if (control is CheckBox)
                        controlvalue = ((CheckBox)control).Checked.ToString();
                    else if (control is System.Web.UI.WebControls.ListControl)
                        controlvalue = ((System.Web.UI.WebControls.ListControl)control).SelectedValue;

                    if (controlvalue != null)
                    {
                        // The property is resolved by the control's ID, so each control ID must
                        // match a property name on the profile type.
                        System.Reflection.PropertyInfo propertyInfo = type.GetProperty(control.ID);
                        // The stored value is HTML-encoded, so the target property must accept a
                        // string.
                        propertyInfo.SetValue(user.Profile, Globals.HtmlEncode(controlvalue), null);

                        string LogMessage = string.Format("Type: {0}, Property: {1}, Value: {2}.",
                                                  type.Name,
                                                  propertyInfo.Name, controlvalue);
                        // Each change is logged as a warning under "Registration" with event ID
                        // 301, showing the value before encoding.
                        EventLogs.Warn(LogMessage, "Registration", 301);
                    }
                }
            }

            // Save newly updated profile data to cache/database
            Users.UpdateUser(user);
        }
    }
}
