using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer.Components;
using System.Security;
using System.Web;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Data control that renders an API key and its link.
	/// </summary>
	public class ApiKeyData : ObjectDataBase
	{
        private ApiKey _apiKey = null;

        /// <summary>
        /// Source data for control.  If it is not set explicitly, the current API key is used
        /// </summary>
        public override object DataSource
        {
            get
            {
                // The current API key is looked up when none was set; a null result is not cached,
                // so the lookup repeats on each access.
                if(_apiKey == null)
                    _apiKey = CSControlUtility.Instance().GetCurrentApiKey(this);
                return _apiKey;
            }
            set
            {
                // Null is rejected as well, because it is not an ApiKey.
                if( value is ApiKey )
                    _apiKey = (ApiKey) value;
                else
                    throw new System.InvalidCastException("DataSource must be a valid ApiKey object");
            }
         }

        /// <summary>
        /// Returns up the hyperlink control that serves as the data bound controls link
        /// </summary>
        /// <returns></returns>
        protected override HyperLink GetHyperLink()
        {

            ApiKey data = DataSource as ApiKey;
            if(data == null) 
                return null;

            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
            HyperLink H = null;

            switch (LinkTo)
            {
                case ApiKeyLinkTo.Edit:
                    // Only the key's owner gets the edit link. IgnoreLinkPermissions skips the
                    // anonymous check but not the owner check; anyone else hides the whole
                    // control.
                    if ((IgnoreLinkPermissions || !csContext.User.IsAnonymous) && data.UserId == csContext.User.UserID)
                    {
                        H = new HyperLink();
                        H.NavigateUrl = "#";
                        // The link target is "#"; the click opens the edit dialog at 500 by 200.
                        H.Attributes["onclick"] = ModalHelper.BuildHandler(Page, SiteUrls.Instance().EditApiKey(data.Value), 500, 200, "null", true);
                    }
                    else AutomatedVisible = false;
                    break;
                case ApiKeyLinkTo.Nothing:
                    break;
            }
            return H;
        }

        /// <summary>
        /// Where the link created by this control should go
        /// </summary>
        public ApiKeyLinkTo LinkTo
        {
            get
            {
                // The default Nothing yields no hyperlink.
                return (ApiKeyLinkTo)(ViewState["LinkTo"] ?? ApiKeyLinkTo.Nothing);
            }
            set
            {
                ViewState["LinkTo"] = value;
            }
        }
	}
}
