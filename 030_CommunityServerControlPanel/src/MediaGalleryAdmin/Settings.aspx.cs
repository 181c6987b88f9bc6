/*
 * A media gallery settings page for choosing the default view type and whether users may override
 * it. When the theme configuration does not support view types, the options and save button are
 * hidden and a notice is shown. Otherwise the view type list is rebuilt from the theme
 * configuration on every load and set from the stored configuration on the first request. Save
 * writes both values back.
 */
using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.MediaGalleries.Components;
using PlaceHolder = System.Web.UI.WebControls.PlaceHolder;

namespace CommunityServer.ControlPanel.MediaGalleryAdmin
{
    public class Settings : BaseMediaGalleryAdminPage
    {
        protected CommunityServer.ControlPanel.Controls.ConfigOKStatusMessage Status;
        protected CommunityServer.ControlPanel.Controls.ResourceButton Save;
        protected DropDownList ViewModeDropDown;
        protected CheckBox EnableOverrideViewModeCheckBox;
        protected PlaceHolder OptionHolder;
        protected PlaceHolder NotSupportedHolder;

        private void Page_Load(object sender, EventArgs e)
        {
            var config = MediaGalleryThemeConfiguration.Instance();
            if (!config.SupportsViewTypes)
            {
                // hide the controls
                OptionHolder.Visible = false;
                Save.Visible = false;
                NotSupportedHolder.Visible = true;
                return;
            }

            // The list is cleared and refilled on every request, so the posted selection is
            // captured first and restored afterwards.
            var selectedValue = ViewModeDropDown.SelectedValue;
            ViewModeDropDown.Items.Clear();
            foreach (MediaGalleryViewType viewType in config.MediaGalleryViewTypes)
            {
                ViewModeDropDown.Items.Add(new ListItem(viewType.Text, viewType.Name));
            }
            ViewModeDropDown.SelectedValue = selectedValue;

            if (!IsPostBack)
            {
                MediaGalleryConfiguration mgConfig = MediaGalleryConfiguration.Instance();
                // On the first request the stored default replaces the restored value; its text
                // has to match one of the view type names used as item values.
                ViewModeDropDown.SelectedValue = mgConfig.DefaultViewType.ToString();
                EnableOverrideViewModeCheckBox.Checked = mgConfig.EnableOverrideViewType;
            }
        }

        #region Form Handlers

        protected override void OnInit(EventArgs e)
        {

            InitializeComponent();
            base.OnInit(e);
            Save.Click += new EventHandler(Save_Click);
        }

        private void InitializeComponent()
        {
            this.Load += new EventHandler(this.Page_Load);
        }

        private void Save_Click(Object sender, EventArgs e)
        {

            // Only media gallery administrators may save; anyone else gets an exception before
            // anything changes.
            if (!CSContext.Current.User.IsMediaGalleryAdministrator)
            {
                throw new CSException(CSExceptionType.Unknown);
            }

            if (!Page.IsValid)
            {
                return;
            }

            MediaGalleryConfiguration config = MediaGalleryConfiguration.Instance();

            // The selected item's value is a view type Name taken from the theme configuration.
            config.DefaultViewType = ViewModeDropDown.SelectedValue;
            config.EnableOverrideViewType = EnableOverrideViewModeCheckBox.Checked;
            config.Save();

            Status.Visible = true;
        }
        #endregion

    }
}
