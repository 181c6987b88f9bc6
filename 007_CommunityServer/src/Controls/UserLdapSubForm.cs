/*
 * Sub-form that shows an LDAP configuration form and a profile-update checkbox, both found through
 * ID properties, and hides itself when no Ldap package is configured. Binding loads the LDAP
 * configuration for the current user. The LDAP form is committed before the base commit step, and
 * if the box is checked the user's profile is refreshed from LDAP after it.
 */
using CommunityServer.Components;
using System.Web.UI;
using CommunityServer.Configuration;
using System.Web.UI.WebControls;
using Valbeto.DynamicConfiguration.Controls;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Controls
{
    public class UserLdapSubForm : WrappedSubFormBase
    {
        #region Properties

		/// <summary>
		/// Each of the three ID properties names a control that AttachChildControls looks up; all
		/// are empty by default.
		/// </summary>
		public string LdapConfigurationFormID
		{
			get{return ViewState["LdapConfigurationFormID"] as string ?? string.Empty;}
			set{ViewState["LdapConfigurationFormID"] = value;}
		}

		public string LdapConnectionErrorControlID
		{
			get{return ViewState["LdapConnectionErrorControlID"] as string ?? string.Empty;}
			set{ViewState["LdapConnectionErrorControlID"] = value;}
		}

		public string LdapUpdateUserProfileID
		{
			get{return ViewState["LdapUpdateUserProfileID"] as string ?? string.Empty;}
			set{ViewState["LdapUpdateUserProfileID"] = value;}
		}

        #endregion

		#region Protected Members

		protected ConfigurationForm LdapConfigurationForm;
		protected ResourceControl LdapConnectionErrorControl;
		protected CheckBox LdapUpdateUserProfile;
		#endregion

		#region Public Methods

        /// <summary>
        /// Always reports itself as enabled; visibility is decided in DataBind.
        /// </summary>
        public override bool IsEnabled()
        {
			return true;
        }

        #endregion

        #region Protected Methods

		protected override void AttachChildControls()
        {
			// A missing ID, or a control of another type, leaves the field null.
			LdapConfigurationForm = CSControlUtility.Instance().FindControl(this, this.LdapConfigurationFormID) as ConfigurationForm;
			LdapConnectionErrorControl = CSControlUtility.Instance().FindControl(this, this.LdapConnectionErrorControlID) as ResourceControl;
			LdapUpdateUserProfile = CSControlUtility.Instance().FindControl(this, LdapUpdateUserProfileID) as CheckBox;
		}

        public override void ApplyChangesBeforeCommit(object activeObject)
        {
            base.ApplyChangesBeforeCommit(activeObject);

			// The LDAP settings are committed after the base step and before the wrapped object's
			// own commit.
			LdapConfigurationForm.Commit();
		}

		public override void ApplyChangesAfterCommit(object activeObject)
		{
			base.ApplyChangesAfterCommit(activeObject);

			// Runs after the base post-commit step, and only when the checkbox is ticked.
			if (LdapUpdateUserProfile.Checked)
			{
				// After the profile is rewritten from LDAP, the context user is looked up again by
				// username, so later code in the request sees the new values.
				Ldap.UpdateUserProfile(CSContext.Current.User);

				// Reload the current user in the context
				CSContext.Current.User = Users.GetUser(CSContext.Current.User.Username, false);
			}
		}

		public override void DataBind()
        {
            base.DataBind();
            
			// Visibility is reset first, so an error state from an earlier bind does not carry
			// over.
			LdapConfigurationForm.Visible = true;
			LdapUpdateUserProfile.Visible = true;
			LdapConnectionErrorControl.Visible = false;

			// Without the Ldap package the whole sub-form is hidden and LDAP data is never loaded.
			if(PackagesConfiguration.GetPackage("Ldap") == null)
			{
				this.AutomatedVisible = false;
				return;
			}
			
			try
			{
				LdapConfigurationData data = LdapConfigurationData.Get(CSContext.Current.User);
				data.GetPropertyGroups();
				LdapConfigurationForm.ConfigurationData = data;
				LdapConfigurationForm.DataBind();
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// A COM exception while loading the LDAP data hides the form and checkbox and
				// shows the connection error control.
				LdapConfigurationForm.Visible = false;
				LdapUpdateUserProfile.Visible = false;
				LdapConnectionErrorControl.Visible = true;
			}
		}
        #endregion
    }
}
