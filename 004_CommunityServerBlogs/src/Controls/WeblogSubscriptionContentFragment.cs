/*
 * Content fragment for weblog sidebars. It adds optional RSS, Atom and all-comments RSS links and
 * an email subscription form, each rendered as a list item, and wraps them in a `ul` when anything
 * was added. Every option is read by key through `GetBoolValue` or `GetStringValue`, and those
 * keys and defaults are declared in `GetPropertyGroups`. The subscription form's template is
 * split: `CreateDefaultContentControls` builds the header, text box, button and validator, while
 * `BindDefaultContent` adds the description literal and panel. All of their IDs must match the IDs
 * set on the form.
 */
namespace CommunityServer.Blogs.Controls
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using CommunityServer.Blogs.Components;
    using CommunityServer.Components;
    using CommunityServer.Controls;

    public class WeblogSubscriptionContentFragment : ConfigurableContentFragmentBase
    {
        public override ApplicationType[] GetApplicationTypes()
        {
            return new [] {ApplicationType.Weblog};
        }

        public override void AddContentControls(Control control)
        {
            Weblog weblog = WeblogControlUtility.Instance().GetCurrentWeblog(control);
			// Without a current blog the fragment adds nothing, not even an empty list.
			if(weblog == null) return;

			// Syndication links are off by default. Only the RSS link gets a configurable CSS
			// class.
			if(GetBoolValue("rss", false))
			{
				WeblogData rssLink = new WeblogData();
				rssLink.ResourceName = "Weblog_Link_Rss";
                rssLink.Tag = WrappedControlTag.Li;
				rssLink.LinkTo = WeblogLinkTo.Rss;
                rssLink.CssClass = GetStringValue("rssCss", "rss");
				control.Controls.Add(rssLink);
			}

			if(GetBoolValue("atom", false))
			{
				WeblogData atomLink = new WeblogData();
				atomLink.ResourceName = "Weblog_Link_Atom";
				atomLink.Tag = WrappedControlTag.Li;
				atomLink.LinkTo = WeblogLinkTo.Atom;

				control.Controls.Add(atomLink);
			}

			if(GetBoolValue("rssComments", false))
			{
				WeblogData rssCommentLink = new WeblogData();
				rssCommentLink.ResourceName = "Weblog_Link_Rss_AllComments";
				rssCommentLink.Tag = WrappedControlTag.Li;
				rssCommentLink.LinkTo = WeblogLinkTo.RssComments;

				control.Controls.Add(rssCommentLink);
			}

            // Defaults to true, matching the "True" default declared for this key.
            if(GetBoolValue("enableSubscriptionForm", true))
            {
                WeblogSubscriptionForm subForm = new WeblogSubscriptionForm();
                // These IDs must equal those given to the controls built in
                // `CreateDefaultContentControls` and `BindDefaultContent`.
                subForm.ID = "EmailSubscriptionForm";
                subForm.SubscriptionEmailTextBoxId = "SectionSubscriptionTextBox";
                subForm.SubscriptionEmailButtonId = "SectionSubscriptionButton";
                subForm.SubscriptionDescriptionId = "SectionSubscriptionDescription";
                subForm.SubscriptionPanelId = "SubscriptionPanel";
                subForm.Tag = WrappedControlTag.Li;
                // Both callbacks come from this class, so the form's layout follows the fragment's
                // style settings.
                subForm.FormTemplate = new SingleBoundItemTemplate(
                    new SingleBoundItemTemplate.DataBinder(BindDefaultContent),
                    new SingleBoundItemTemplate.ChildControlCreator(CreateDefaultContentControls)
                    );

                control.Controls.Add(subForm);
            }

            // The count covers every child of `control`, so an empty `ul` is avoided when every
            // option is off. Example: with rss and the form on, the output is the opening `ul`,
            // the rss item, the form, then the closing `ul`.
            if(control.Controls.Count > 0)
            {
                // `AddAt(0)` places the opening tag before the items already added; the closing
                // tag is appended after them.
                control.Controls.AddAt(0,new LiteralControl(string.Format("<ul class='{0}'>", GetStringValue("listCssClass", "CommonSidebarList"))));
                control.Controls.Add(new LiteralControl("</ul>"));
            }
        }
        
        #region FragmentName
        public override string FragmentName
        {
            get { return GetStringValue("fragmentTitle", ResourceManager.GetString("CF_BlogSubsForm"));}
        }
        #endregion
        
        #region FragmentDescription
        public override string FragmentDescription
        {
            get
            {
                return ResourceManager.GetString( "CF_BlogSubsFormDesc"); 
            }
        }
        #endregion

        public override Valbeto.DynamicConfiguration.Components.PropertyGroup[] GetPropertyGroups()
        {
            // Options and Style each get a "syndication" and a "subscription" subgroup. The
            // indexes `[0]` and `[1]` used below depend on the order in which the subgroups are
            // added.
            Valbeto.DynamicConfiguration.Components.PropertyGroup[] groups = new Valbeto.DynamicConfiguration.Components.PropertyGroup[] { new Valbeto.DynamicConfiguration.Components.PropertyGroup("group1", ResourceManager.GetString("Options"), 1), new Valbeto.DynamicConfiguration.Components.PropertyGroup("group2", ResourceManager.GetString("Style"), 2) };
            // Reused for each property that also needs a description text.
            Valbeto.DynamicConfiguration.Components.Property prop;
            
            // general options
            groups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("fragmentTitle", ResourceManager.GetString("CF_Title"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 0, ResourceManager.GetString("CF_BlogSubsForm")));
            
            // syndication links
            groups[0].PropertySubGroups.Add(new Valbeto.DynamicConfiguration.Components.PropertySubGroup("syndication", ResourceManager.GetString("CF_SyndicationLinks"), 2));
            
            // Each "false" default matches the `false` fallback passed to `GetBoolValue` for the
            // same key.
            groups[0].PropertySubGroups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("rss", ResourceManager.GetString("Rss"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 0, "false"));
            groups[0].PropertySubGroups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("atom", ResourceManager.GetString("Weblog_Link_Atom"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 1, "false"));
            groups[0].PropertySubGroups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("rssComments", ResourceManager.GetString("Weblog_Link_Rss_AllComments"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 2, "false"));
            
            // email subscription form
            groups[0].PropertySubGroups.Add(new Valbeto.DynamicConfiguration.Components.PropertySubGroup("subscription", ResourceManager.GetString("CF_EmailSubsForm"), 3));
            groups[0].PropertySubGroups[1].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("enableSubscriptionForm", ResourceManager.GetString("CF_EnableSubsForm"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 0, "True"));
            // Controls the optional header added in `CreateDefaultContentControls`, default on.
            groups[0].PropertySubGroups[1].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("enableSubscriptionHeader", ResourceManager.GetString("CF_DisplayEmailSubsHeader"), Valbeto.DynamicConfiguration.Components.PropertyType.Bool, 5, "true"));
            
            // Sits directly in the Style group because it applies to the wrapping list, not to one
            // item.
            prop = new Valbeto.DynamicConfiguration.Components.Property("listCssClass", ResourceManager.GetString("CF_ListCSS"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 1, "CommonSidebarList");
            prop.DescriptionText = ResourceManager.GetString("CF_ListCSS_Description");
            groups[1].Properties.Add(prop);

            groups[1].PropertySubGroups.Add(new Valbeto.DynamicConfiguration.Components.PropertySubGroup("syndication", ResourceManager.GetString("CF_SyndicationLinks"), 2));

            // The only syndication style setting; the Atom and comments links have no CSS
            // property.
            prop = new Valbeto.DynamicConfiguration.Components.Property("rssCss", ResourceManager.GetString("CF_RssCss"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 3, "rss");
            prop.DescriptionText = ResourceManager.GetString("CF_RssCss_Description");
            groups[1].PropertySubGroups[0].Properties.Add(prop);

            groups[1].PropertySubGroups.Add(new Valbeto.DynamicConfiguration.Components.PropertySubGroup("subscription", ResourceManager.GetString("CF_EmailSubsForm"), 3));
            // The four subscription style defaults here equal the fallbacks in the template
            // methods, e.g. `descriptionCss` is "BlogSubNotification" in both places.
            prop = new Valbeto.DynamicConfiguration.Components.Property("descriptionCss", ResourceManager.GetString("CF_DescriptionCss"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 1, "BlogSubNotification");
            prop.DescriptionText = ResourceManager.GetString("CF_DescriptionCss_Description");
            groups[1].PropertySubGroups[1].Properties.Add(prop);

            prop = new Valbeto.DynamicConfiguration.Components.Property("headerCss", ResourceManager.GetString("CF_HeaderCss"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 2, "BlogSubscriptionItem");
            prop.DescriptionText = ResourceManager.GetString("CF_HeaderCss_Description");
            groups[1].PropertySubGroups[1].Properties.Add(prop);

            prop = new Valbeto.DynamicConfiguration.Components.Property("textboxCss", ResourceManager.GetString("CF_TextBoxCss"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 3, "BlogSubscriptionItem");
            prop.DescriptionText = ResourceManager.GetString("CF_TextBoxCss_Description");
            groups[1].PropertySubGroups[1].Properties.Add(prop);

            prop = new Valbeto.DynamicConfiguration.Components.Property("validationCss", ResourceManager.GetString("CF_ValidationCss"), Valbeto.DynamicConfiguration.Components.PropertyType.String, 4, "validationWarning");
            prop.DescriptionText = ResourceManager.GetString("CF_ValidationCss_Description");
            groups[1].PropertySubGroups[1].Properties.Add(prop);

            return groups;
        }

        /// <summary>
        /// Adds the description literal and panel whose IDs match `SubscriptionDescriptionId` and
        /// `SubscriptionPanelId` on the form.
        /// </summary>
        protected void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
            WrappedLiteral descriptionLabel = new WrappedLiteral();
            descriptionLabel.ID = "SectionSubscriptionDescription";
            descriptionLabel.CssClass = GetStringValue("descriptionCss", "BlogSubNotification");
            control.Controls.Add(descriptionLabel);

            Panel subscriptionPanel = new Panel();
            subscriptionPanel.ID = "SubscriptionPanel";
            control.Controls.Add(subscriptionPanel);
		}

        protected void CreateDefaultContentControls(Control control)
        {
            // The header is shown unless `enableSubscriptionHeader` is set false.
            if(GetBoolValue("enableSubscriptionHeader", true))
            {
                ResourceControl resControl = new ResourceControl();
                resControl.ResourceName = "Weblog_Email_Subscription_Header";
                resControl.CssClass = GetStringValue("headerCss", "BlogSubscriptionItem");
                control.Controls.Add(resControl);
            }
            
            DefaultButtonTextBox subscriptionTextbox = new DefaultButtonTextBox();
            subscriptionTextbox.ID = "SectionSubscriptionTextBox";
            // The box starts with localized prompt text rather than empty.
            subscriptionTextbox.Text = ResourceManager.GetString("Weblog_Subscription_EmailAddress");
            subscriptionTextbox.ToolTip = ResourceManager.GetString("Weblog_Subscription_EmailAddress_Tooltip");
            subscriptionTextbox.AutoCompleteType = AutoCompleteType.Email;
            // Caps input at 256 characters.
            subscriptionTextbox.MaxLength = 256;
            subscriptionTextbox.ButtonId = "SectionSubscriptionButton";
            subscriptionTextbox.CssClass = GetStringValue("textboxCss", "BlogSubscriptionItem");

            control.Controls.Add(subscriptionTextbox);

            ResourceLinkButton subscriptionButton = new ResourceLinkButton();
            subscriptionButton.ID = "SectionSubscriptionButton";
            // The shared "EmailSubscription" group makes this button run only the email validator
            // below.
            subscriptionButton.ValidationGroup = "EmailSubscription";
            subscriptionButton.ResourceName = "Weblog_Subscription_Subscribe";
            control.Controls.Add(subscriptionButton);
            
            RegularExpressionValidator emailValidator = new RegularExpressionValidator();
            emailValidator.CssClass = GetStringValue("validationCss", "validationWarning");
            emailValidator.ValidationExpression = "\\w+([-+.]\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*";
            emailValidator.ErrorMessage = ResourceManager.GetString("Weblog_Subscription_ValidationError");
            emailValidator.ValidationGroup = "EmailSubscription";
            // Must equal the text box ID set above.
            emailValidator.ControlToValidate = "SectionSubscriptionTextBox";
            // Dynamic display takes no layout space while the input is valid.
            emailValidator.Display = ValidatorDisplay.Dynamic;
            control.Controls.Add(emailValidator);
        }
    }
}
