/*
 * A help icon for a dynamic theme configuration property. It is shown only when the property has a
 * description, and its popup text is built from that property. The property and the configuration
 * data are looked up on demand from the surrounding configuration control and cached, unless they
 * are assigned directly. Text combines an optional descriptionImageUrl attribute with the
 * localized or literal description, and falls back to the base text when there is nothing to show.
 */
using System.Web.UI;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.ControlPanel.Controls
{
    public class DynamicThemePropertyHelpIcon : CommunityServer.ControlPanel.Controls.Base.HelpIcon
    {
        private ConfigurationDataBase _configurationData = null;
        private Property _property = null;

        public override bool Visible
        {
            get
            {
                Property property = this.DataSource;
                // Hidden when there is no property, no configuration data, or neither a
                // description resource name nor literal text. An image on its own does not make
                // the icon visible.
                if ((property == null || this.ConfigurationData == null || (string.IsNullOrEmpty(property.DescriptionResourceName) && string.IsNullOrEmpty(property.DescriptionText))))
                    return false;

                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        public override string Text
        {
            get
            {
                Property property = this.DataSource;
                if (property == null)
                    return base.Text;

                // A missing attribute becomes an empty string, so the checks below only need to
                // test for empty.
                string imageUrl = property.Attributes["descriptionImageUrl"] == null ? string.Empty : property.Attributes["descriptionImageUrl"];
                if (this.ConfigurationData == null || (string.IsNullOrEmpty(imageUrl) && string.IsNullOrEmpty(property.DescriptionResourceName) && string.IsNullOrEmpty(property.DescriptionText)))
                    return base.Text;

                // Three outcomes here. No image gives the description alone, an image without a
                // description gives a centered image, and both give the image with the description
                // as alt text, repeated below it.
                if (string.IsNullOrEmpty(imageUrl))
                    return this.ConfigurationData.GetResourceOrText(property.DescriptionResourceName, property.DescriptionResourceFile, property.DescriptionText);

                if (string.IsNullOrEmpty(property.DescriptionResourceName) && string.IsNullOrEmpty(property.DescriptionText))
                    return string.Format("<div style=\"text-align:center;\"><img src=\"{0}\" alt=\"\" /></div>", ResolveUrl(imageUrl));

                return string.Format("<div style=\"text-align:center;margin-bottom:.5em;\"><img src=\"{0}\" alt=\"{1}\" /></div><div>{1}</div>",
                    ResolveUrl(imageUrl),
                    this.ConfigurationData.GetResourceOrText(property.DescriptionResourceName, property.DescriptionResourceFile, property.DescriptionText)
                    );
            }
            set
            {
                base.Text = value;
            }
        }

        public ConfigurationDataBase ConfigurationData
        {
            get
            {
                // Looked up from the surrounding configuration control and cached in the field. A
                // null result is looked up again on the next read.
                if(this._configurationData == null)
                    this._configurationData = Valbeto.DynamicConfiguration.Controls.ConfigurationControlUtility.Instance().GetCurrentConfigurationData(this);

                return this._configurationData;
            }
            set
            {
                this._configurationData = value;
            }
        }

        public Property DataSource
        {
            get
            {
                // Same on-demand lookup and caching as ConfigurationData, but for the property
                // being described.
                if(this._property == null)
                    this._property = Valbeto.DynamicConfiguration.Controls.ConfigurationControlUtility.Instance().GetCurrentProperty(this);

                return this._property;
            }
            set
            {
                this._property = value;
            }
        }
    }
}
