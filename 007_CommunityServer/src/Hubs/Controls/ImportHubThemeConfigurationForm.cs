/*
 * Uploads an XML file and merges it into the theme configuration of the current hub.
 * AttachChildControls finds the required file input and submit button by ID and wires the click.
 * The click handler validates the form, parses the upload, loads the configuration for the chosen
 * theme and the hub's section, imports into it and commits. SuccessActions then run with the hub
 * as data.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
    public class ImportHubThemeConfigurationForm : WrappedFormBase
    {
        public string FileHtmlInputFileId
        {
            get { return (string)(ViewState["FileHtmlInputFileId"] ?? string.Empty); }
            set { ViewState["FileHtmlInputFileId"] = value; }
        }

        public string SubmitButtonId
        {
            get { return (string)(ViewState["SubmitButtonId"] ?? string.Empty); }
            set { ViewState["SubmitButtonId"] = value; }
        }

        /// <summary>
        /// Replacing the actions removes the previous instance from Controls before adding the new
        /// one, so only the current one is in the tree.
        /// </summary>
        private Actions _successActions = null;
        [
            DefaultValue(null),
            Browsable(false),
            PersistenceMode(PersistenceMode.InnerProperty),
            Description("Defines the actions to take when the contact forum is submitted successfully")
        ]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            set
            {
                if (_successActions != null)
                    Controls.Remove(_successActions);

                _successActions = value;
                if (_successActions != null)
                    Controls.Add(_successActions);
            }
        }

        private Hub _hub;
        /// <summary>
        /// On first read this falls back to the hub resolved from the current context. The setter
        /// rejects null and non-Hub values with InvalidCastException.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_hub == null) _hub = HubControlUtility.Instance().GetCurrentHub(this);
                return _hub;
            }
            set
            {
                if (value is Hub)
                {
                    _hub = value as Hub;
                    return;
                }

                throw (new InvalidCastException("DataSource must be a valid Hub object"));
            }
        }

        protected override void AddPropertyControls()
        {
            if (SuccessActions != null)
                Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        protected System.Web.UI.HtmlControls.HtmlInputFile FileHtmlInputFile = null;
        protected CommunityServer.Controls.IButton SubmitButton = null;

        protected override void AttachChildControls()
        {
            SubmitButton = HubControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
            FileHtmlInputFile = HubControlUtility.Instance().FindControl(this, FileHtmlInputFileId) as System.Web.UI.HtmlControls.HtmlInputFile;

            if (SubmitButton == null || FileHtmlInputFile == null)
                throw new InvalidOperationException("SubmitButton and FileHtmlInputFile must be a valid controls for the ImportHubThemeConfigurationForm to render");

            SubmitButton.Click += new EventHandler(SubmitButton_Click);
            // Accept is only a hint for the browser's file picker; the handler does not check the
            // posted content type.
            FileHtmlInputFile.Accept = "text/xml";
        }

        private void SubmitButton_Click(object sender, EventArgs e)
        {
            //validate state before allowing post/commit
            Hub hub = DataSource as Hub;
            // Because && binds tighter than ||, this exits when page validation fails on a
            // validating button, when the form's own IsValid fails, when no hub resolves, or when
            // no file was posted.
            if (SubmitButton.CausesValidation && !Page.IsValid || !IsValid() || hub == null || FileHtmlInputFile.PostedFile == null)
                return;

            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver keeps external resources referenced by the uploaded XML from being
            // fetched while the document loads.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(FileHtmlInputFile.PostedFile.InputStream);

            // A theme query parameter overrides the hub's own theme; for example, ?theme=X imports
            // into X rather than hub.Theme.
            string themeName = (Page.Request.QueryString["theme"] ?? hub.Theme);

            ThemeConfigurationData themeConfigurationData = ThemeConfigurationDatas.GetThemeConfigurationData(
                themeName,
                HubConfiguration.Instance().ThemeLocation,
                hub.SectionID,
                false);

            //import the uploaded configuration into the theme data
            if (themeConfigurationData != null)
            {
                new ThemeConfigurationDataImporter(
                    themeConfigurationData, CSControlUtility.Instance().GetCurrentCSContext(Page)).Import(xmlDoc);
                themeConfigurationData.Commit();
            }

            // The actions run even when no configuration data was found and nothing was imported.
            if (SuccessActions != null)
                SuccessActions.Execute(this, this.DataSource);
        }
    }
}
