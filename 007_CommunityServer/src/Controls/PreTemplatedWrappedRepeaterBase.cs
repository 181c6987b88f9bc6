using System.Web.UI;

namespace CommunityServer.Controls
{
	/// <summary>
	/// A <see cref="WrappedRepeater"/> whose templates fall back to defaults supplied by the
	/// inheriting control: a template set in the markup always takes precedence.
	/// </summary>
	public abstract class PreTemplatedWrappedRepeaterBase : WrappedRepeater
	{
		protected virtual ITemplate DefaultHeaderTemplate
		{
			get { return null; }
		}

		protected virtual ITemplate DefaultItemTemplate
		{
			get { return null; }
		}

		protected virtual ITemplate DefaultAlternatingTemplate
		{
			get { return null; }
		}

		protected virtual ITemplate DefaultSeparatorTemplate
		{
			get { return null; }
		}

		protected virtual ITemplate DefaultFooterTemplate
		{
			get { return null; }
		}

		protected virtual ITemplate DefaultNoneTemplate
		{
			get { return null; }
		}

		protected override void CreateControlHierarchy(bool useDataSource)
		{
			// Defaults are assigned to the template properties, so later rebuilds keep them.
			if (HeaderTemplate == null)
				HeaderTemplate = DefaultHeaderTemplate;
			if (ItemTemplate == null)
				ItemTemplate = DefaultItemTemplate;
			if (AlternatingItemTemplate == null)
				AlternatingItemTemplate = DefaultAlternatingTemplate;
			if (SeparatorTemplate == null)
				SeparatorTemplate = DefaultSeparatorTemplate;
			if (FooterTemplate == null)
				FooterTemplate = DefaultFooterTemplate;
			if (NoneTemplate == null)
				NoneTemplate = DefaultNoneTemplate;

			base.CreateControlHierarchy(useDataSource);
		}
	}
}
