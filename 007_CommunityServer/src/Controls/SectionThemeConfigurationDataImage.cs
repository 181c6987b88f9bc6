/*
 * Renders an image whose URL comes from a named property of theme configuration data. Its border,
 * CSS class and size settings are kept in view state. BindDefaultContent reads ImageUrlProperty
 * from the ThemeConfigurationData data source, which defaults to the current context's data. It
 * adds an Image only when a non-empty URL comes back, and otherwise turns AutomatedVisible off.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Controls
{
	public class SectionThemeConfigurationDataImage : WrappedContentBase
	{
		private ThemeConfigurationData _dataSource;

		[DefaultValue(typeof(int), "0")]
		public int BorderWidth
		{
			// Defaults to a border width of 0 when unset.
			get { return (int)(ViewState["BorderWidth"] ?? 0); }
			set { ViewState["BorderWidth"] = value; }
		}

		public string ImageCssClass
		{
			get { return (string)ViewState["ImageCssClass"] ?? string.Empty; }
			set { ViewState["ImageCssClass"] = value; }
		}

		public Unit Width
		{
			// Unit.Empty, the default, leaves the image width unset on the rendered element;
			// Height works the same way.
			get { return (Unit)(ViewState["Width"] ?? Unit.Empty); }
			set { ViewState["Width"] = value; }
		}

		public Unit Height
		{
			get { return (Unit)(ViewState["Height"] ?? Unit.Empty); }
			set { ViewState["Height"] = value; }
		}

		public string ImageUrlProperty
		{
			get { return (string)ViewState["ImageUrlProperty"] ?? string.Empty; }
			set { ViewState["ImageUrlProperty"] = value; }
		}

		public override object DataSource
		{
			get
			{
				if (_dataSource == null)
				{
					// The data is taken from the current context by type and cached; a null result
					// is looked up again on the next read.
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

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			// With no ImageUrlProperty nothing is added and AutomatedVisible is left as it was.
			if (!string.IsNullOrEmpty(this.ImageUrlProperty))
			{
				ThemeConfigurationData theme = this.DataSource as ThemeConfigurationData;

				if (theme != null)
				{
					// A null default means an unknown or empty property yields null here.
					Uri imageUrl = theme.GetUrlValue(this.ImageUrlProperty, null);

					// A null URI and a URI that prints as empty both count as having no image.
					if (imageUrl != null && !string.IsNullOrEmpty(imageUrl.ToString()))
					{
						Image image = new Image();
						image.CssClass = this.ImageCssClass;
						image.BorderWidth = this.BorderWidth;
						image.ImageUrl = imageUrl.ToString();
						image.Height = this.Height;
						image.Width = this.Width;

						control.Controls.Add(image);
					}
					else
					{
						this.AutomatedVisible = false;
					}
				}
				else
				{
					// With no theme data available, the control is also marked not visible.
					this.AutomatedVisible = false;
				}
			}
		}
	}
}
