using System;
using System.Web.UI;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Data control over the current pager; it exposes no link of its own.
	/// </summary>
	public class PagerData : ObjectDataBase
	{
		#region Private Properties

		private IPager _pager;

		#endregion

		#region Overrides Protected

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
				if (_pager == null)
				{
					_pager = CSControlUtility.Instance().GetCurrent<IPager>(this);
				}
				return _pager;
			}
			set
			{
				if (value is IPager)
				{
					_pager = value as IPager;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid IPager object");
				}
			}
		}

		#endregion
	}
}
