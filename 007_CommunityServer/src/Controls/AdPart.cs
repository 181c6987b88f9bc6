using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Defines an ad part control
	/// </summary>
	public class AdPart : ContentPart
	{
		/// <summary>
		/// Gets the url to use for modal editing of content
		/// </summary>
		/// <returns></returns>
		protected override string GetModalEditUrl()
		{
			return Contents.EditAdUrl();
		}

		private string _blankContent = "&nbsp;";
		/// <summary>
		/// Gets content to renders for blank content
		/// </summary>
		/// <returns></returns>
		protected override string GetBlankContent()
		{
			return _blankContent;
		}

		/// <summary>
		/// Binds the default content to the control
		/// </summary>
		/// <param name="control"></param>
		/// <param name="dataItemContainer"></param>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			AdsConfiguration adsConfiguration = AdsConfiguration.Instance(true);
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			if (AdsConfiguration.DisplayAd(csContext.User))
			{
				base.BindDefaultContent(control,dataItemContainer);
			}
			else
			{
				// Administrators still see a labelled placeholder where an ad would go, but cannot
				// edit default content; everyone else gets no control at all.
				if(adsConfiguration.Enabled && csContext.User.IsAdministrator)
				{
					EditDefaultContent = false;
					// Forcing blank content makes the base render the placeholder set just below
					// instead of the ad body.
					ForceBlankContent = true;

					Content content = DataSource as Content;
					// The label tells an inline template ad apart from a plain ad slot.
					if ((content == null || !content.Exists) && DefaultContentTemplate != null)
					{
						_blankContent = "<div style=\"text-align:center\">[ Ad via inline control ]</div>";
					}
					else
					{
						_blankContent = "<div style=\"text-align:center\">[ Ad placeholder ]</div>";
					}

					base.BindDefaultContent(control,dataItemContainer);
				}
				else
				{
					AutomatedVisible = false;
				}
			}
		}
	}
}
