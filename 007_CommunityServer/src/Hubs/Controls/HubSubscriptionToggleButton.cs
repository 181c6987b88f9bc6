/*
 * Toggle button that subscribes the current user to a hub's section or removes that subscription.
 * The on state means the user's subscription type for that section is NotifyAndBecomeParticipant.
 * That state is read once and cached, and setting IsOn writes the new type and flips the cache.
 * The button hides itself for anonymous users, for users without thread tracking, and when no hub
 * is found.
 */
using CommunityServer.Components;
using System.Web.UI;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
    public class HubSubscriptionToggleButton : CommunityServer.Controls.PreTemplatedToggleButtonBase
    {
        private bool _isOn = false;
        /// <summary>
        /// Set after the first read that finds a hub, so the subscription lookup runs once per
        /// instance.
        /// </summary>
        private bool _isOnLoaded = false;
        private Hub _hub = null;

        protected override void BindDefaultOffContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl(ResourceManager.GetString("Hubs_SubscribeToHub")));
        }

        public override void BindDefaultOnContent(System.Web.UI.Control control, System.Web.UI.IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl(ResourceManager.GetString("Hubs_UnSubscribeFromHub")));
        }

        public override void BindDefaultProcessingContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl("..."));
        }


        protected override bool IsOn
        {
            get
            {
                Hub hub = DataSource as Hub;
                // With no hub, the getter returns false without caching, so a later read retries.
                if (_isOnLoaded == false && hub != null)
                {
                    CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
                    _isOn = ThreadTracking.GetSectionSubscriptionType(hub.SectionID, context.User.UserID) == EmailSubscriptionType.NotifyAndBecomeParticipant;
                    _isOnLoaded = true;
                }
                return _isOn;
            }
            set
            {
                Hub hub = DataSource as Hub;
                if (hub != null)
                {
                    CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
                    // Reading IsOn here loads the cache before comparing, so flipping _isOn
                    // afterwards keeps it in step with the stored type.
                    if (IsOn != value)
                    {
                        // Turning off reverts to UseForumDefault rather than to a specific
                        // unsubscribed type.
                        if (IsOn)
                            ThreadTracking.SetSectionSubscriptionType(hub.SectionID, context.User.UserID, EmailSubscriptionType.UseForumDefault);
                        else
                            ThreadTracking.SetSectionSubscriptionType(hub.SectionID, context.User.UserID, EmailSubscriptionType.NotifyAndBecomeParticipant);

                        _isOn = !_isOn;
                    }
                }
            }
        }

        protected override void OnInit(System.EventArgs e)
        {
            // Enabled before base OnInit is called.
            this.EnableChangeStateCallback = true;
            base.OnInit(e);
        }

        public override bool Visible
        {
            get
            {
                // These checks override any Visible value that was set; when none applies, the
                // stored value is returned.
                if (DataSource == null || CSControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous || CSControlUtility.Instance().GetCurrentCSContext(Page).User.EnableThreadTracking == false)
                    return false;
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        public override object DataSource
        {
            get
            {
                if (_hub == null)
                {
                    _hub = HubControlUtility.Instance().GetCurrentHub(this);
                }

                return _hub;
            }
            set
            {
                // Null and non-Hub values throw InvalidCastException.
                if (value is Hub)
                {
                    _hub = value as Hub;
                }
                else
                {
                    throw new System.InvalidCastException(
                        "DataSource must be a valid Hub object");
                }
            }
        }
    }
}
