using System;
using System.Web;
using System.Web.UI.WebControls;
using WcmlSecurityElevation = System.Security.Permissions.SecurityPermission;
using WcmlSecurityAction = System.Security.Permissions.SecurityAction;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Control to display related ThemeConfigurationData
    /// 
    /// This control will pull the <see cref="CommunityServer.Components.ThemeConfigurationData"/> object for the current CSContext
    ///  and value swap any linked resources depending on the bound element item (the 
    /// linked tag on the ItemTemplate).
    /// 
    /// For each list item where the item Eval is not null, a wrapped link value will be searched for. If the item is not
    /// null, then the items will be wrapped in a link using <see cref="CommunityServer.Controls.SectionThemeConfigurationData.LinkToProperty"/> as the 
    /// target of the NavigateUrl attribute.
    /// </summary>
    public class SectionThemeConfigurationData : ObjectDataBase
	{
		private ThemeConfigurationData _dataSource;

		/// <summary>
		/// Gets/Sets the DataSource
		/// </summary>
		public override object DataSource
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

		/// <summary>
		/// Gets the custom Eval
		/// </summary>
		/// <param name="property">the property to fetch.</param>
		/// <returns>the value of the property on the ThemeConfigurationData.</returns>
		protected override object GetPropertyValue(string property)
		{
			ThemeConfigurationData ds = DataSource as ThemeConfigurationData;
			if (ds != null)
				return ds.GetObjectValue(property, null);

			return null;
		}

		/// <summary>
		/// Gets the hyper link.
		/// </summary>
		/// <returns>
		/// A <see cref="HyperLink"/> instance.
		/// </returns>
		protected override HyperLink GetHyperLink()
		{
			if (!string.IsNullOrEmpty(LinkToProperty))
			{
				ThemeConfigurationData item = DataSource as ThemeConfigurationData;

				if (item != null)
				{
					string linkTo = item.GetObjectValue(LinkToProperty, string.Empty).ToString();

					if (!string.IsNullOrEmpty(linkTo))
					{
						HyperLink _hyperLink = new HyperLink();

						_hyperLink.NavigateUrl = linkTo;

						return (_hyperLink);
					}
				}
			}

			return (null);
		}

        /// <summary>
        /// Gets or sets the ThemeConfigurationData property used as the link target.
        /// <para>
        /// If your DataSource is a ThemeConfigurationData object the value of this property
        /// will be used as the NavigateUrl of the wrapping link.
        /// </para>
        /// </summary>
        /// <value>The ThemeConfigurationData link property.</value>
        public string LinkToProperty
        {
            get { return (string)ViewState["LinkToProperty"] ?? string.Empty; }
            set { ViewState["LinkToProperty"] = value; }
        }
	}
}
