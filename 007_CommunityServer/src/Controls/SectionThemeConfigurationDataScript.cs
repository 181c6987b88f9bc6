using System;
using System.Web;
using WcmlSecurityElevation = System.Security.Permissions.SecurityPermission;
using WcmlSecurityAction = System.Security.Permissions.SecurityAction;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Emits a script block tag based on a SectionThemeConfigurationData property
    /// 
    /// This control will pull the <see cref="CommunityServer.Components.ThemeConfigurationData"/> object from the Context,
    /// and read off the property named in <see cref="CommunityServer.Controls.SectionThemeConfigurationDataScript.ScriptUrlProperty"/>.
    /// You can specify the DataSource explicitly as well.
    /// </summary>
	public class SectionThemeConfigurationDataScript : Script
	{
		private ThemeConfigurationData _dataSource;

		/// <summary>
		/// Gets or sets the SectionThemeConfigurationData property name from which to obtain the Script url.
		/// </summary>
		/// <value></value>
		public virtual string ScriptUrlProperty
		{
			get { return((string)ViewState["ScriptUrlProperty"] ?? string.Empty); }
			set { ViewState["ScriptUrlProperty"] = value; }
		}

		/// <summary>
		/// Gets the script tag Src attribute.
		/// </summary>
		/// <value>The Src attribute.</value>
		public override string Src
		{
			get
			{
				ThemeConfigurationData ds = DataSource as ThemeConfigurationData;
				if (ds != null && !string.IsNullOrEmpty(ScriptUrlProperty))
				{
					Uri scriptUrl = ds.GetUrlValue(ScriptUrlProperty, null);
					if(scriptUrl != null)
						return(scriptUrl.ToString());
				}

				return null;
			}
			set { /* do nothing */ }
		}

		/// <summary>
		/// Gets/Sets the DataSource
		/// </summary>
		public virtual object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					_dataSource = CSControlUtility.Instance().GetCurrentCSContext(Page).GetCurrent<ThemeConfigurationData>();
				}

				return _dataSource;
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
	}
}
