/*
 * Supplies the current site configuration as the data of an ObjectDataBase control. The
 * configuration is read lazily from the request context on the first DataSource read unless one
 * was assigned, and no hyperlink is offered.
 */
using System;
using System.Web;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Controls
{
    public class CSConfigurationData : ObjectDataBase
    {
        protected override System.Web.UI.WebControls.HyperLink GetHyperLink()
        {
            return null;
        }

        public override object DataSource
        {
            get
            {
                if (_config == null)
                    _config = CSControlUtility.Instance().GetCurrentCSContext(Page).Config;

                return _config;
            }
            // Only a CSConfiguration is accepted; null or any other type throws, so the cached
            // value cannot be cleared here.
            set
            {
                if (value is CSConfiguration)
                    _config = value as CSConfiguration;
                else
                    throw new InvalidCastException("DataSource must be a valid CSConfiguration object");
            }
        }
        private CSConfiguration _config;
    }
}
