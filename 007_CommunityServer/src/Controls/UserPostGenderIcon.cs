using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Displays the User's gender titles. This control will hide itself if it is unable to bind a user or the user preferencse
    /// hide gender as a health indicator.
    /// </summary>
    public class UserPostGenderIcon : WrappedContentBase
    {
        private User _user;

        /// <summary>
        /// Binds default content.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="dataItemContainer">The data item container.</param>
        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            // DataSource falls back to the current or accessing user, so null here means neither
            // could be found.
            User user = DataSource as User;


            if (user == null || user.IsAnonymous)
            {
                this.AutomatedVisible = false;
                return;
            }

            // The image name is filled in from a fixed set of values, GenderMale or GenderFemale,
            // under the skin's rankicons folder; the title and alt come from resources.
            string iconFormat = "<img title=\"{0}\" alt=\"{0}\" src=\"" + Globals.GetSkinPath() + "/images/rankicons/{1}.gif\" />";
            bool hasValue = false;
            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

            if (csContext.SiteSettings.AllowGender)
            {
                if (user.Profile.Gender != Gender.NotSet)
                {
                    // Every defined gender other than Male is shown with the female icon.
                    if (user.Profile.Gender == Gender.Male)
                        control.Controls.Add(new LiteralControl(string.Format(iconFormat, ResourceManager.GetString("Male"), "GenderMale")));
                    else
                        control.Controls.Add(new LiteralControl(string.Format(iconFormat, ResourceManager.GetString("Female"), "GenderFemale")));

                    hasValue = true;
                }
            }
            
            // The control hides when gender is turned off for the site or the user has not set a
            // gender, so no empty wrapper is rendered.
            if (!hasValue)
            {
                this.AutomatedVisible = false;
            }
        }

        /// <summary>
        /// Caches File.Exists results in one shared table for the whole application; a result is
        /// stored on first lookup and never refreshed.
        /// </summary>
        private bool FileExists(string filename)
        {
            string key = "fileExistsLookupTable";
            System.Collections.Hashtable theFileExistsTable = CSCache.Get(key) as System.Collections.Hashtable;
            if (theFileExistsTable == null)
            {
                theFileExistsTable = new System.Collections.Hashtable();
                CSCache.Max(key, theFileExistsTable);
            }

            if (!theFileExistsTable.ContainsKey(filename))
                theFileExistsTable[filename] = File.Exists(filename);

            return (bool)theFileExistsTable[filename];
        }

        /// <summary>
        /// Gets or sets the source of the User values to display.
        /// </summary>
        /// <value></value>
        /// <returns>The source User object to bind to this control, or null to attempt to detect this value at runtime.</returns>
        /// <exception cref="T:System.ArgumentException">DataSource is set to a value which is not a User object instance.</exception>
        public override object DataSource
        {
            get
            {
                // The user is resolved lazily once and then cached for the life of the control.
                if (_user == null)
                {
                    if (UseAccessingUser)
                        _user = CSControlUtility.Instance().GetCurrentCSContext(Page).User;
                    else
                        _user = CSControlUtility.Instance().GetCurrentUser(this);
                }
                return _user;
            }
            set
            {
                // Null is rejected here as well, unlike the poll form's DataSource.
                if (value is User)
                    _user = value as User;
                else
                    throw new System.InvalidCastException("DataSource must be a valid User object");
            }
        }

        /// <summary>
        /// Gets/sets whether the control sholud extract the user from the context of the request. This means that unless
        /// overridden the control will always display the currently accessing user.
        /// </summary>
        /// <value><c>true</c> if [use accessing user]; otherwise, <c>false</c>.</value>
        public bool UseAccessingUser
        {
            get
            {
                object val = ViewState["UseAccessingUser"];
                return (val != null && (bool)val);
            }
            set { ViewState["UseAccessingUser"] = value; }
        }
    }
}
