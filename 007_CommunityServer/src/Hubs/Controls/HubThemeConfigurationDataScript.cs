/*
 * Script control whose source URL is read from a named URL value in the current theme
 * configuration data; any value assigned to Src is ignored.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Hubs.Controls
{
    public class HubThemeConfigurationDataScript : Script
    {
		#region Declarations

		private ThemeConfigurationData _dataSource;

		#endregion

		#region Properties

		public virtual string ScriptUrlProperty
		{
			get { return ViewState["ScriptUrlProperty"] as string ?? string.Empty; }
			set { ViewState["ScriptUrlProperty"] = value; }
		}

		public override string Src
		{
			// Returns null when there is no data, no property name, or no URL for that name; the
			// base Render then writes nothing, because it checks for an empty Src.
			get
			{
				ThemeConfigurationData data = this.DataSource as ThemeConfigurationData;

				if (data != null)
				{
					if (!string.IsNullOrEmpty(this.ScriptUrlProperty))
					{
						Uri uri = data.GetUrlValue(this.ScriptUrlProperty, (Uri)null);
						if (uri != null)
						{
							return uri.ToString();
						}
					}
				}
				return null;
			}
			set
			{
				//don't do anything, we are only exposing the script url as read only
			}
		}

		public virtual object DataSource
		{
			get
			{
				if (this._dataSource == null)
				{
					// Loaded once from the current context for the XML-defined theme type and then
					// cached; assigning a value that is not ThemeConfigurationData throws.
					this._dataSource = HubControlUtility.Instance().GetCurrentCSContext(this.Page).GetCurrent<ThemeConfigurationData>(
							ApplicationType.XmlDefinedTheme);
				}
				return this._dataSource;
			}
			set
			{
				if (value is ThemeConfigurationData)
				{
					_dataSource = value as ThemeConfigurationData;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid ThemeConfigurationData object");
				}
			}
		}

		#endregion
	}
}
