/*
 * Exposes an OpenId as the data of an ObjectDataBase control, looked up once from the current
 * context unless assigned. GetHyperLink returns null instead of a link.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class OpenIdData : ObjectDataBase
    {
        private OpenId _openId;
        
        #region IWrappedData Members
        
        public override Object DataSource
        {
            get
            {
                if (_openId == null)
                    _openId = CSControlUtility.Instance().GetCurrentOpenId(this);
                return _openId;
            }
            set
            {
                // Null and any other type throw InvalidCastException.
                if (value is OpenId)
                    _openId = value as OpenId;
                else
                    throw new InvalidCastException("DataSource must be a valid OpenId object");
            }
        }
        
        #endregion

        protected override HyperLink GetHyperLink()
        {
            return null;
        }
    }
}
