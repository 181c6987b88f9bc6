/*
 * Exposes the hub center's theme configuration to ObjectDataBase as property values and an
 * optional link. DataSource is taken from the current context for ApplicationType.HubCenter unless
 * it has been set. GetPropertyValue reads a named value from it, and GetHyperLink builds a link
 * from the property named by LinkToProperty.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Hubs.Controls
{
	public class HubThemeConfigurationData : ObjectDataBase
    {

	    private ThemeConfigurationData _dataSource;

		#region Properties

		public override object DataSource
		{
			get
			{
                if (this._dataSource == null)
                    this._dataSource = HubControlUtility.Instance().GetCurrentCSContext(Page).GetCurrent<ThemeConfigurationData>(ApplicationType.HubCenter);

                return this._dataSource;
			}
            set
            {
                if(value is ThemeConfigurationData)
                    this._dataSource = value as ThemeConfigurationData;
                else
                    throw new System.InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
            }
		}

		#endregion

        protected override object GetPropertyValue(string property)
        {
            ThemeConfigurationData data = this.DataSource as ThemeConfigurationData;
            if (data != null)
            {
                Property prop = data.GetProperty(property);
                // HTML properties are rendered through GenericContent for the CMS target. All
                // other properties return the stored value, with null passed as the default. A
                // missing data source also gives null.
                if (prop != null && prop.DataType == PropertyType.Html)
                    return new GenericContent(data.GetHtmlValue(prop)).RenderedBody(PostTarget.CMS);
                else
                    return data.GetObjectValue(property, null);
            }
            return null;
        }

        protected override HyperLink GetHyperLink()
        {
           // A link is made only when LinkToProperty names a property whose value is a non-empty
           // string; otherwise null is returned and no link is shown.
           if (!string.IsNullOrEmpty(this.LinkToProperty)) 
           {
               ThemeConfigurationData data = this.DataSource as ThemeConfigurationData;
               if (data != null)
               {
                   string url = data.GetObjectValue(this.LinkToProperty, string.Empty).ToString();
                   if (!string.IsNullOrEmpty(url))
                   {
                       HyperLink hyperlink = new HyperLink();
                       hyperlink.NavigateUrl = url;
                       return hyperlink;
                   }
               }
           }

        	return null;
        }

        public string LinkToProperty
        {
            // Reads as empty when never set, which turns the link off.
            get { return (string)ViewState["LinkToProperty"] ?? string.Empty; }
            set { ViewState["LinkToProperty"] = value; }
        }
    }
}
