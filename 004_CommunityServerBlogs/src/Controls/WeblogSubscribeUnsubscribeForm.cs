/*
 * Lets the current user subscribe to or unsubscribe from email notices for the current blog by
 * showing one of two link buttons. AttachChildControls finds both buttons by their configured IDs
 * and wires their clicks. OnLoad records the user's email and the blog's section ID, which the
 * click handlers and ShowSubscribeOrUnsubscribe share. Subscription state is read through a
 * two-minute cache keyed by email plus section ID, and each click removes that entry before
 * redrawing, so the new state comes from the database. The control reports itself hidden unless
 * both site email and blog email subscriptions are enabled.
 */
#region Using

using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

#endregion

namespace CommunityServer.Blogs.Controls
{
	public class WeblogSubscribeUnsubscribeForm : WrappedFormBase
	{
        /// <summary>
        /// Found by ID in AttachChildControls; ShowSubscribeOrUnsubscribe toggles their visibility
        /// so only one shows.
        /// </summary>
        private LinkButton SubscribeButton = null;
        private LinkButton UnsubscribeButton = null;

		#region Private Members

        private string email = null;
        /// <summary>
        /// Set to -1 when no current blog is found. The out arguments of the confirm and
        /// unsubscribe calls overwrite it with the section ID those calls return, and that value
        /// then forms the cache key.
        /// </summary>
        private int sectionId;

		#endregion

		
		#region Public Properties

        public string SubscribeButtonId
        {
            get
            {
                string buttonId = (string)ViewState["SubscribeButtonID"];
                return (buttonId != null) ? buttonId : string.Empty;
            }
            set { ViewState["SubscribeButtonID"] = value; }
        }
        
        public string UnsubscribeButtonId
        {
            get
            {
                string buttonId = (string)ViewState["UnsubscribeButtonID"];
                return (buttonId != null) ? buttonId : string.Empty;
            }
            set { ViewState["UnsubscribeButtonID"] = value; }
        }

        public override bool Visible
        {
            get
            {
                //see if email is enabled
                CSContext csContext = WeblogControlUtility.Instance().GetCurrentCSContext(this.Page);
                // The getter returns false whenever either email setting is off, whatever was
                // assigned. The setter still stores the value, which takes effect once both
                // settings are on.
                if (csContext.SiteSettings.EnableEmail && WeblogConfiguration.Instance().EnableBlogEmailSubscriptions) {
                    return base.Visible;
                }

                //email is disabled, so hide this membership control
                return false;
            }
            set
            {
                base.Visible = value;
            }
        }

		#endregion


		#region Protected Methods

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            //Get the email and ID
            email = CSContext.Current.User.Email;
            Weblog weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
            sectionId = (weblog != null) ? weblog.SectionID : -1;
            
            // On postbacks the buttons are redrawn only by the click handlers.
            // ShowSubscribeOrUnsubscribe needs both buttons to be attached already.
            if (!Page.IsPostBack) 
            {
                ShowSubscribeOrUnsubscribe();
            }
        }

        protected override void AttachChildControls()
        {
            SubscribeButton = CSControlUtility.Instance().FindControl(this, SubscribeButtonId) as LinkButton;
            UnsubscribeButton = CSControlUtility.Instance().FindControl(this, UnsubscribeButtonId) as LinkButton;

            // Both IDs must resolve to LinkButtons; a missing control or one of another type
            // throws.
            if ((SubscribeButton == null) || (UnsubscribeButton == null))
            {
                throw new InvalidOperationException("SubscribeButton and UnsubscribeButton must both be defined.");
            }

            //Localize the strings
            SubscribeButton.Text = ResourceManager.GetString("Weblog_Subscribe");
            UnsubscribeButton.Text = ResourceManager.GetString("Weblog_Unsubscribe");

            if (SubscribeButton != null)
            {
                SubscribeButton.Click += new EventHandler(SubscribeButton_Click);
                UnsubscribeButton.Click += new EventHandler(UnsubscribeButton_Click);
            }
        }

        protected void UnsubscribeButton_Click(object sender, EventArgs e) 
        {
            //Find the ID of the subscription
            System.Collections.Hashtable ht = CommonDataProvider.Instance().GetSectionSubscription(email, sectionId);
            // The subscription is read straight from the database rather than the cache, to get
            // its Guid for the unsubscribe call.
            Guid id = new Guid(ht["SubscriptionID"].ToString());

            //Unsubscribe
            CommonDataProvider.Instance().UnsubscribeFromSection(id, out sectionId);

            //Remove the cache of the subscription
            CSCache.Remove(email + sectionId + "subscription");
          
            //Display subscription or unsubscription
            ShowSubscribeOrUnsubscribe();
        }

        protected void SubscribeButton_Click(object sender, EventArgs e) 
        {
            // subscribe
            Guid id = CommonDataProvider.Instance().SubscribeToSection(email, sectionId, EmailSubscriptionType.Thread, CSContext.Current.User.UserID);
            // confirm
            CommonDataProvider.Instance().ConfirmSectionSubscription(id, out sectionId);

            //Remove the cache of the subscription
            CSCache.Remove(email + sectionId + "subscription");
            
            //Display subscription or unsubscription
            ShowSubscribeOrUnsubscribe();
        }

        private void ShowSubscribeOrUnsubscribe()
        {
            System.Collections.Hashtable htSectionSubscription = CSCache.Get(email + sectionId + "subscription") as System.Collections.Hashtable;

            //Look in the cache, then in the database...
            if (htSectionSubscription == null)
            {
                htSectionSubscription = CommonDataProvider.Instance().GetSectionSubscription(email, sectionId);
                // The result is cached for two minutes (CSCache.MinuteFactor * 2); the click
                // handlers remove the entry so a change shows at once.
                CSCache.Insert(email + sectionId + "subscription", htSectionSubscription, CSCache.MinuteFactor * 2);
            }

            //if the user isn't subscribed, then make them subscribe
            if ((htSectionSubscription.Count == 0) || (!(bool)htSectionSubscription["IsConfirmed"])) {
                SubscribeButton.Visible = true;
                UnsubscribeButton.Visible = false;
            }
            else {
                UnsubscribeButton.Visible = true;
                SubscribeButton.Visible = false;
            }
        }

		#endregion
	}
}
