/*
 * A control panel page where a hub administrator turns hub pages and each sub-application on or
 * off. On the first load it reads the hub configuration and sets a Yes/No list for each
 * application, found by the ID pattern of application type plus "Enabled". Saving walks the same
 * applications, enables or disables each one from its list, and saves the configuration once. When
 * the configuration is file-only, the options are hidden and saving changes nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Hubs.Components;
using PlaceHolder = System.Web.UI.WebControls.PlaceHolder;
using ResourceLinkButton = CommunityServer.ControlPanel.Controls.ResourceLinkButton;

namespace CommunityServer.ControlPanel.HubAdmin
{
    /// <summary>
    /// The application options a community has
    /// </summary>
    public class ApplicationOptionsPage : BaseHubAdminPage
    {
        protected YesNoRadioButtonList         HubPagesEnabled;
        protected ResourceLinkButton           SaveButton;
        protected ConfigOKStatusMessage        Status;
        protected FileOnlyStatusMessage        FOStatus;
        protected PlaceHolder                  OptionHolder;

        #region Event handling code

        protected override void OnInit(EventArgs e)
        {
            this.SaveButton.Click += new EventHandler(this.SaveButton_Click);
            this.Load             += new EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        #endregion

        private void Page_Load(object sender, EventArgs e)
        {
            // Set resource strings for .Text properties
            this.SaveButton.Text    = CommunityServer.Components.ResourceManager.GetString("Save");

            // Initial values load only on the first request, so postbacks keep the user's choices
            // for SaveButton_Click.
            if (!this.IsPostBack)
            {
                HubConfiguration hc = HubConfiguration.Instance(false);

                // A file-only configuration shows a notice and hides the options, but the values
                // below are still filled in.
                if (hc.FileOnly)
                {
                    this.FOStatus.Visible                  = true;
                    this.OptionHolder.Visible              = false;
                }

                this.HubPagesEnabled.SelectedValue = hc.EnablePages;

                foreach( CSApplicationData application in ApplicationSet.Applications )
                {
                    if( application != null )
                    {
                        // Only applications with a matching control on the page are handled. For
                        // example, the Weblog type looks for a control with ID WeblogEnabled.
                        YesNoRadioButtonList enabledBox = CSControlUtility.Instance().FindControl( this, application.ApplicationType.ToString() + "Enabled" ) as YesNoRadioButtonList;

                        if( enabledBox != null )
                        {
                            // The list shows Yes when the application is not disabled, which
                            // inverts IsSubApplicationDisabled.
                            enabledBox.SelectedValue = ! hc.IsSubApplicationDisabled( application.ApplicationType );
                        }
                    }
                }
            }
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (!this.Page.IsValid)
            {
                return;
            }

            HubConfiguration hc = HubConfiguration.Instance(false);

            // Checked again on save, so a file-only configuration is never changed from this page
            // even if the form is posted.
            if (hc.FileOnly)
            {
                return;
            }

            hc.EnablePages = this.HubPagesEnabled.SelectedValue;

            foreach( CSApplicationData application in ApplicationSet.Applications )
            {
                if( application != null )
                {
                    YesNoRadioButtonList enabledBox = CSControlUtility.Instance().FindControl( this, application.ApplicationType.ToString() + "Enabled" ) as YesNoRadioButtonList;

                    if( enabledBox != null )
                    {
                        if( enabledBox.SelectedValue )
                        {
                            hc.EnableSubApplication( application.ApplicationType );
                        }
                        else
                        {
                            hc.DisableSubApplication( application.ApplicationType );
                        }
                    }
                }
            }

            // Nothing is stored until this single Save, after every change has been applied.
            hc.Save();

            // The success message appears only after the save has completed.
            this.Status.Visible = true;
        }
    }
}
