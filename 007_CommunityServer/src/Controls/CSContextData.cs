using System;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Data control over the current CSContext that exposes "tags" as a comma-separated string.
	/// </summary>
	public class CSContextData : ObjectDataBase
	{
		#region Private Fields

		private CSContext _csContext;

		#endregion

		#region Overrides Private

		/// <summary>
		/// Gets the property value for specified property
		/// </summary>
		/// <returns></returns>
		protected override object GetPropertyValue(string property)
		{
			if (!string.IsNullOrEmpty(property) && DataSource != null)
			{
				CSContext context = DataSource as CSContext;
				switch (property.ToLower())
				{
					case "tags":
						// No tags gives an empty string rather than null, e.g. tags {a, b} render
						// as "a, b".
						if (context.Tags == null) { return string.Empty; }
						else { return string.Join(", ", context.Tags); }
				}
			}

			return base.GetPropertyValue(property);
		}

		#endregion

		#region Overrides Protected

		/// <summary>
		/// Context data has no link target, so it never renders a hyperlink.
		/// </summary>
		protected override HyperLink GetHyperLink()
		{
			return null;
		}

		#endregion

		#region Overrides Public

		/// <summary>
		/// Gets or sets the object that serves as the default data source for data. The default is null.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if ( _csContext == null)
				{
					_csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
				}
				return _csContext;
			}
			set
			{
				if (value is CSContext)
				{
					 _csContext = (CSContext)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid CSContext object");
				}
			}
		}

		#endregion
	}
}
