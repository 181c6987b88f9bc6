/*
 * Resolves comparison operands from an IContentContainer, taken from DataSource or else from the
 * current container in the context. The names titlehtml, uri and applicationtype are handled here
 * for either operand. Any other name, an empty property or a missing data source goes to the base
 * implementation.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class ContentContainerPropertyComparison : PropertyComparisonBase
	{
		private IContentContainer _container;

		#region PropertyComparisonBase Abstract Implementations

		protected override object GetLeftValue()
		{
			if (!string.IsNullOrEmpty(ComparisonProperty1) && DataSource != null)
			{
				IContentContainer container = DataSource as IContentContainer;
				// Names are lowered first, so "Uri" and "URI" both match "uri".
				switch (ComparisonProperty1.ToLower())
				{
					case "titlehtml":
						return container.TitleHtml(PostTarget.Link);
					case "uri":
						Uri uri = container.Uri;
						// A container without a Uri yields String.Empty rather than null.
						if (uri != null)
							return uri.ToString();
						break;
					case "applicationtype":
						return container.ApplicationType;
					default:
						return base.GetLeftValue();
				}
				return String.Empty;
			}

			return base.GetLeftValue();
		}

		protected override object GetRightValue()
		{
			if (!string.IsNullOrEmpty(ComparisonProperty2) && DataSource != null)
			{
				IContentContainer container = DataSource as IContentContainer;
				// Applies the same mapping as GetLeftValue to the second property.
				switch (ComparisonProperty2.ToLower())
				{
					case "titlehtml":
						return container.TitleHtml(PostTarget.Link);
					case "uri":
						Uri uri = container.Uri;
						if (uri != null)
							return uri.ToString();
						break;
					case "applicationtype":
						return container.ApplicationType;
					default:
						return base.GetRightValue();
				}
				return String.Empty;
			}

			return base.GetRightValue();
		}

		#endregion

		public override object DataSource
		{
			get
			{
				if (_container == null)
					_container = CSControlUtility.Instance().GetCurrentContentContainer(this);
				return _container;
			}
			set
			{
				if (value is IContentContainer)
					_container = value as IContentContainer;
				else
					throw new InvalidCastException("DataSource must be a valid IContentContainer object");
			}
		}
	}
}
