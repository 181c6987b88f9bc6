/*
 * Shows an API key's Enabled flag as a yes/no toggle and saves a flip. The key comes from
 * DataSource, which is taken from the current context on first read unless it has been set. IsOn
 * reads key.Enabled once and caches it. The IsOn setter writes a changed value back through
 * ApiKeys.UpdateApiKey and updates the cache.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class ApiKeyEnabledToggleButton : PreTemplatedToggleButtonBase
    {
        /// <summary>
        /// Cached copy of the key's Enabled flag, valid only once _isOnLoaded is true.
        /// </summary>
        private bool _isOn;
        private bool _isOnLoaded;

        protected override void BindDefaultOffContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl(ResourceManager.GetString("No")));
        }

        public override void BindDefaultOnContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl(ResourceManager.GetString("Yes")));
        }

        public override void BindDefaultProcessingContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl("..."));
        }

        protected override bool IsOn {

            get
            {
                // With no ApiKey the getter returns false without caching, so a key supplied later
                // is still read.
                if (!_isOnLoaded)
                {
                    if (DataSource == null)
                        return false;

                    ApiKey key = DataSource as ApiKey;
                    if (key == null)
                        return false;

                    _isOn = key.Enabled;
                    _isOnLoaded = true;
                }

                return _isOn;
            }

            set
            {
                if (DataSource == null)
                    return;

                ApiKey key = DataSource as ApiKey;
                if (key == null)
                    return;

                // Reading IsOn here loads _isOn first, so the negations below start from the
                // stored flag. Example: with Enabled true and value false, Enabled becomes false,
                // the key is saved and _isOn becomes false. Setting the current value does
                // nothing.
                if (IsOn != value)
                {
                    key.Enabled = !_isOn;
                    ApiKeys.UpdateApiKey(key);
                    _isOn = !_isOn;
                }
            }
        }

        protected override void OnInit(System.EventArgs e)
        {
            // Set before base.OnInit runs, so the setting is already in place during the base
            // initialization.
            EnableChangeStateCallback = true;
            base.OnInit(e);
        }

        #region Properties

        public override object DataSource
        {
            get
            {
                if (this._apiKey == null)
                    this._apiKey = CSControlUtility.Instance().GetCurrentApiKey(this);

                return this._apiKey;
            }
            set
            {
                // Any other value, null included, throws InvalidCastException.
                if (value is CommunityServer.Components.ApiKey)
                    this._apiKey = (CommunityServer.Components.ApiKey) value;
                else
                    throw new System.InvalidCastException("DataSource must be a valid ApiKey object");
            }
        }

        private CommunityServer.Components.ApiKey _apiKey;

        #endregion
    }
}
