/*
 * Implements a user registration form control. It finds its input controls by configurable IDs,
 * fills the choice lists from site settings and configuration, checks the entry against site
 * rules, and creates the account. OnInit picks the activation mode and may refuse registration
 * outright. AttachChildControls then binds the fields and hooks the create button. On a click,
 * CreateButton_Click runs IsValid, copies the form into a new User and runs the sub forms around
 * the commit made by CreateNewUser. It then either reports the failure through the custom
 * validator or passes the user to ProcessNewUser, which saves profile data, may sign the user in
 * and picks a destination.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.Glow;
using DropDownList = System.Web.UI.WebControls.DropDownList;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Renders a user creation UI
	/// </summary>
	public class CreateUserForm : WrappedFormBase
	{
		/// <summary>
		/// Activation mode for this request, read from site settings in OnInit and forced to
		/// Automatic for administrators. It later decides the initial password, the account status,
		/// which password checks run, whether a login cookie is issued and which success message is
		/// shown.
		/// </summary>
		protected CommunityServer.Components.AccountActivation activation;
		/// <summary>
		/// Set in AttachChildControls when the request's authentication type equals "passport"
		/// after lowering its case. It makes the click handler take the password from the
		/// PassportUID context item and makes IsValid skip the membership password check.
		/// </summary>
		private bool passportAuthentication = false;

		/// <summary>
		/// These references are filled by AttachChildControls from the matching Id properties. Only
		/// the username, password, email, create button and custom validator are required; any
		/// other may stay null, and each later use checks for that first.
		/// </summary>
		private TextBox UserNameTextBox;
		private TextBox PasswordTextBox;
		private TextBox SecondPasswordTextBox;
		private TextBox EmailAddressTextBox;
		private TextBox SecondEmailAddressTextBox;
		/// <summary>
		/// Typed as IButton rather than a concrete button class, so any control that
		/// FindButtonControl resolves for CreateButtonId can serve as the submit trigger.
		/// </summary>
		private IButton CreateButton;
		private CheckBox AcceptAgreementCheckBox;
		private HyperLink AcceptAgreementHyperLink;
		private DropDownList TimeZoneDropDownList;
		private CheckBox AllowSiteToContactCheckBox;
		private CheckBox AllowSitePartnersToContactCheckBox;
		private CustomValidator CreateUserCustomValidator;
		private TextBox NameTextBox;
		private TextBox LocationTextBox;
		private TextBox OccupationTextBox;
		private TextBox InterestsTextBox;
		private TextBox WebAddressTextBox;
		private TextBox WeblogTextBox;
		private TextBox WebGalleryTextBox;
		private Editor SignatureEditor;
		private Editor BioEditor;
		private TextBox PublicEmailTextBox;
		private TextBox MsnIMTextBox;
		private TextBox AolIMTextBox;
		private TextBox YahooIMTextBox;
		private TextBox IcqIMTextBox;
		private TextBox RssFeedUrlsTextBox;
		private CheckBox HideReadPostsCheckBox;
		private CheckBox EnableEmailTrackingCheckBox;
		private CheckBox DisplayInMemberListCheckBox;
		private CheckBox EnableHtmlEmailCheckBox;
		private CheckBox EnableEmailCheckBox;
		private CheckBox EnableDisplayNameCheckBox;
		private CheckBox EnableUserSignatureCheckBox;
		private RadioButtonList GenderRadioButtonList;
		private DropDownList LanguageDropDownList;
		private DropDownList DateFormatDropDownList;
		private RadioButton DisableBirthdayRadioButton;
		private RadioButton EnableBirthdayRadioButton;
		private DateTimeSelector BirthdayDateTimeSelector;
		private DropDownList DefaultThreadDateFilterDropDownList;
		private CustomValidator SignatureMaxLengthCustomValidator;
		private CheckBox EnablePostPreviewPopupCheckBox;
		private CheckBox EnableEmoticonsCheckBox;
		private CheckBox EnableCollapsingPanelsCheckBox;
		private CheckBox EnableConversationNotificationsCheckBox;
		private DropDownList FontSizeDropDownList;
		private DropDownList DefaultPostSortOrderDropDownList;
		private DropDownList EditorDropDownList;
		private DropDownList DefaultThreadViewDropDownList;
		private CheckBox EnableHelpCheckBox;
		private CheckBoxList SectionFilterLanguageCheckBoxList;
		private CheckBox ShareFavoritesCheckBox;
		private CheckBox EnableUserAvatarsCheckBox;
		private RadioButtonList EnableStartConversationsRadioButtonList;

        /// <summary>
        /// Backing field for SuccessActions. When it is set, ProcessNewUser runs these actions
        /// instead of showing the built-in activation message, unless an invitation is in play.
        /// </summary>
        private Actions _successActions = null;

        /// <summary>
        /// The actions to execute on Successful user creation
        /// </summary>
        /// <value>The success actions.</value>
        [
        DefaultValue(null),
        Browsable(false),
        Description("Defines the actions to take when the user is created successfully"),
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            // Swaps the child control: the previous Actions control is removed from Controls
            // before the new one is stored and added. Assigning null just removes the old one.
            set
            {
                if (_successActions != null)
                {
                    Controls.Remove(_successActions);
                }
                _successActions = value;
                if (_successActions != null)
                {
                    Controls.Add(_successActions);
                }
            }
        }

        /// <summary>
        /// Gets or sets a comma delimited list of IDs of sub forms to execute with this form
        /// </summary>
        /// <value></value>
        /// <remarks>
        ///     <para>
        ///         A sub form is a control that derives from <see cref="WrappedFormBase"/>.  This collection
        ///         forms will be executed along with this form.  This allows separate forms to be rendered seperately, 
        ///         but be tie into one logical unit.
        ///     </para>
        ///     <para>
        ///         A common use of the multi-form pattern would be to render sections of a profile that need to be displayed
        ///         in multiple parts of a page, but need to be saved as a single unit.
        ///     </para>
        /// </remarks>
        public string SubFormIds
        {
            // Passes straight through to InternalSubFormIds, which is held by the base class.
            get { return InternalSubFormIds; }
            set { InternalSubFormIds = value; }
        }

		/// <summary>
		/// Gets or sets CreateUserCustomValidator control id.
		/// </summary>
		public string CreateUserCustomValidatorId{
			// Each Id property keeps its value in ViewState so it survives postbacks. It reads
			// back as an empty string, never null, when it has not been set.
			get{ return (ViewState["CreateUserCustomValidatorId"] as string) ?? string.Empty; }
			set{ ViewState["CreateUserCustomValidatorId"] = value; }
		}

		/// <summary>
		/// Gets or sets UserNameTextBox control id.
		/// </summary>
		public string UserNameTextBoxId{
			get{ return (ViewState["UserNameTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["UserNameTextBoxId"] = value; }
		}

		/// <summary>
		/// Gets or sets PasswordTextBox control id.
		/// </summary>
		public string PasswordTextBoxId{
			get{ return (ViewState["PasswordTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["PasswordTextBoxId"] = value; }
		}

		/// <summary>
		/// Gets or sets SecondPasswordTextBox control id.
		/// </summary>
		public string SecondPasswordTextBoxId{
			get{ return (ViewState["SecondPasswordTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["SecondPasswordTextBoxId"] = value; }
		}

		/// <summary>
		/// Gets or sets EmailAddressTextBox control id.
		/// </summary>
		public string EmailAddressTextBoxId{
			get{ return (ViewState["EmailAddressTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["EmailAddressTextBoxId"] = value; }
		}

		/// <summary>
		/// Gets or sets SecondEmailAddressTextBox control id.
		/// </summary>
		public string SecondEmailAddressTextBoxId{
			get{ return (ViewState["SecondEmailAddressTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["SecondEmailAddressTextBoxId"] = value; }
		}

		/// <summary>
		/// Gets or sets CreateButton control id.
		/// </summary>
		public string CreateButtonId{
			get{ return (ViewState["CreateButtonId"] as string) ?? string.Empty; }
			set{ ViewState["CreateButtonId"] = value; }
		}

		/// <summary>
		/// Gets or sets AcceptAgreementHyperLink control id.
		/// </summary>
		public string AcceptAgreementHyperLinkId{
			get{ return (ViewState["AcceptAgreementHyperLinkId"] as string) ?? string.Empty; }
			set{ ViewState["AcceptAgreementHyperLinkId"] = value; }
		}

		/// <summary>
		/// Gets or sets AcceptAgreementCheckBox control id.
		/// </summary>
		public string AcceptAgreementCheckBoxId{
			get{ return (ViewState["AcceptAgreementCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["AcceptAgreementCheckBoxId"] = value; }
		}

		/// <summary>
		/// Gets or sets TimeZoneDropDownList control id.
		/// </summary>
		public string TimeZoneDropDownListId{
			get{ return (ViewState["TimeZoneDropDownListId"] as string) ?? string.Empty; }
			set{ ViewState["TimeZoneDropDownListId"] = value; }
		}

		/// <summary>
		/// Gets or sets AllowSiteToContactCheckBox control id.
		/// </summary>
		public string AllowSiteToContactCheckBoxId{
			get{ return (ViewState["AllowSiteToContactCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["AllowSiteToContactCheckBoxId"] = value; }
		}

		/// <summary>
		/// Gets or sets AllowSitePartnersToContactCheckBox control id.
		/// </summary>
		public string AllowSitePartnersToContactCheckBoxId{
			get{ return (ViewState["AllowSitePartnersToContactCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["AllowSitePartnersToContactCheckBoxId"] = value; }
		}

		public string PasswordPlaceholderId{
			get{ return (ViewState["PasswordPlaceholderId"] as string) ?? string.Empty; }
			set{ ViewState["PasswordPlaceholderId"] = value; }
		}

		public string NameTextBoxId{
			get{ return (ViewState["NameTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["NameTextBoxId"] = value; }
		}

		public string LocationTextBoxId{
			get{ return (ViewState["LocationTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["LocationTextBoxId"] = value; }
		}

		public string OccupationTextBoxId{
			get{ return (ViewState["OccupationTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["OccupationTextBoxId"] = value; }
		}

		public string InterestsTextBoxId{
			get{ return (ViewState["InterestsTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["InterestsTextBoxId"] = value; }
		}

		public string WebAddressTextBoxId{
			get{ return (ViewState["WebAddressTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["WebAddressTextBoxId"] = value; }
		}

		public string WeblogTextBoxId{
			get{ return (ViewState["WeblogTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["WeblogTextBoxId"] = value; }
		}

		public string WebGalleryTextBoxId{
			get{ return (ViewState["WebGalleryTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["WebGalleryTextBoxId"] = value; }
		}

		public string SignatureEditorId{
			get{ return (ViewState["SignatureEditorId"] as string) ?? string.Empty; }
			set{ ViewState["SignatureEditorId"] = value; }
		}

		public string BioEditorId{
			get{ return (ViewState["BioEditorId"] as string) ?? string.Empty; }
			set{ ViewState["BioEditorId"] = value; }
		}

		public string PublicEmailTextBoxId{
			get{ return (ViewState["PublicEmailTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["PublicEmailTextBoxId"] = value; }
		}

		public string MsnIMTextBoxId{
			get{ return (ViewState["MsnIMTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["MsnIMTextBoxId"] = value; }
		}

		public string AolIMTextBoxId{
			get{ return (ViewState["AolIMTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["AolIMTextBoxId"] = value; }
		}

		public string YahooIMTextBoxId{
			get{ return (ViewState["YahooIMTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["YahooIMTextBoxId"] = value; }
		}

		public string IcqIMTextBoxId{
			get{ return (ViewState["IcqIMTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["IcqIMTextBoxId"] = value; }
		}

		public string RssFeedUrlsTextBoxId{
			get{ return (ViewState["RssFeedUrlsTextBoxId"] as string) ?? string.Empty; }
			set{ ViewState["RssFeedUrlsTextBoxId"] = value; }
		}

		public string HideReadPostsCheckBoxId{
			get{ return (ViewState["HideReadPostsCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["HideReadPostsCheckBoxId"] = value; }
		}

		public string EnableEmailTrackingCheckBoxId{
			get{ return (ViewState["EnableEmailTrackingCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["EnableEmailTrackingCheckBoxId"] = value; }
		}

		public string DisplayInMemberListCheckBoxId{
			get{ return (ViewState["DisplayInMemberListCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["DisplayInMemberListCheckBoxId"] = value; }
		}

		public string EnableHtmlEmailCheckBoxId{
			get{ return (ViewState["EnableHtmlEmailCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["EnableHtmlEmailCheckBoxId"] = value; }
		}

		public string EnableEmailCheckBoxId{
			get{ return (ViewState["EnableEmailCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["EnableEmailCheckBoxId"] = value; }
		}

		public string EnableDisplayNameCheckBoxId{
			get{ return (ViewState["EnableDisplayNameCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["EnableDisplayNameCheckBoxId"] = value; }
		}

		public string EnableUserSignatureCheckBoxId{
			get{ return (ViewState["EnableUserSignatureCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["EnableUserSignatureCheckBoxId"] = value; }
		}

		public string GenderRadioButtonListId{
			get{ return (ViewState["GenderRadioButtonListId"] as string) ?? string.Empty; }
			set{ ViewState["GenderRadioButtonListId"] = value; }
		}

		public string LanguageDropDownListId{
			get{ return (ViewState["LanguageDropDownListId"] as string) ?? string.Empty; }
			set{ ViewState["LanguageDropDownListId"] = value; }
		}

		public string DateFormatDropDownListId{
			get{ return (ViewState["DateFormatDropDownListId"] as string) ?? string.Empty; }
			set{ ViewState["DateFormatDropDownListId"] = value; }
		}

		public string DisableBirthdayRadioButtonId{
			get{ return (ViewState["DisableBirthdayRadioButtonId"] as string) ?? string.Empty; }
			set{ ViewState["DisableBirthdayRadioButtonId"] = value; }
		}

		public string EnableBirthdayRadioButtonId{
			get{ return (ViewState["EnableBirthdayRadioButtonId"] as string) ?? string.Empty; }
			set{ ViewState["EnableBirthdayRadioButtonId"] = value; }
		}

		public string BirthdayDateTimeSelectorId{
			get{ return (ViewState["BirthdayDateTimeSelectorId"] as string) ?? string.Empty; }
			set{ ViewState["BirthdayDateTimeSelectorId"] = value; }
		}

		public string DefaultThreadDateFilterDropDownListId{
			get{ return (ViewState["DefaultThreadDateFilterDropDownListId"] as string) ?? string.Empty; }
			set{ ViewState["DefaultThreadDateFilterDropDownListId"] = value; }
		}

		public string SignatureMaxLengthCustomValidatorId{
			get{ return (ViewState["SignatureMaxLengthCustomValidatorId"] as string) ?? string.Empty; }
			set{ ViewState["SignatureMaxLengthCustomValidatorId"] = value; }
		}

		public string EnablePostPreviewPopupCheckBoxId{
			get{ return (ViewState["EnablePostPreviewPopupCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["EnablePostPreviewPopupCheckBoxId"] = value; }
		}

		public string EnableEmoticonsCheckBoxId{
			get{ return (ViewState["EnableEmoticonsCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["EnableEmoticonsCheckBoxId"] = value; }
		}

		public string EnableCollapsingPanelsCheckBoxId{
			get{ return (ViewState["EnableCollapsingPanelsCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["EnableCollapsingPanelsCheckBoxId"] = value; }
		}

		public string EnableConversationNotificationsCheckBoxId{
			get{ return (ViewState["EnableConversationNotificationsCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["EnableConversationNotificationsCheckBoxId"] = value; }
		}

		public string FontSizeDropDownListId{
			get{ return (ViewState["FontSizeDropDownListId"] as string) ?? string.Empty; }
			set{ ViewState["FontSizeDropDownListId"] = value; }
		}

		public string DefaultPostSortOrderDropDownListId{
			get{ return (ViewState["DefaultPostSortOrderDropDownListId"] as string) ?? string.Empty; }
			set{ ViewState["DefaultPostSortOrderDropDownListId"] = value; }
		}

		public string EditorDropDownListId{
			get{ return (ViewState["EditorDropDownListId"] as string) ?? string.Empty; }
			set{ ViewState["EditorDropDownListId"] = value; }
		}

		public string DefaultThreadViewDropDownListId{
			get{ return (ViewState["DefaultThreadViewDropDownListId"] as string) ?? string.Empty; }
			set{ ViewState["DefaultThreadViewDropDownListId"] = value; }
		}

		public string EnableHelpCheckBoxId{
			get{ return (ViewState["EnableHelpCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["EnableHelpCheckBoxId"] = value; }
		}

		public string SectionFilterLanguageCheckBoxListId{
			get{ return (ViewState["SectionFilterLanguageCheckBoxListId"] as string) ?? string.Empty; }
			set{ ViewState["SectionFilterLanguageCheckBoxListId"] = value; }
		}

		public string ShareFavoritesCheckBoxId{
			get{ return (ViewState["ShareFavoritesCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["ShareFavoritesCheckBoxId"] = value; }
		}

		public string EnableUserAvatarsCheckBoxId{
			get{ return (ViewState["EnableUserAvatarsCheckBoxId"] as string) ?? string.Empty; }
			set{ ViewState["EnableUserAvatarsCheckBoxId"] = value; }
		}

		public string EnableStartConversationsRadioButtonListId{
			get{ return (ViewState["EnableStartConversationsRadioButtonListId"] as string) ?? string.Empty; }
			set{ ViewState["EnableStartConversationsRadioButtonListId"] = value; }
		}
		/// <summary>
		/// Perform steps to add properties.
		/// </summary>
		protected override void AddPropertyControls()
		{
			//add actions
			if( SuccessActions != null)
				Controls.Add( SuccessActions );
		
			// The base implementation runs after the actions control has been added, so anything
			// it adds comes after it in the Controls collection.
			base.AddPropertyControls();
		}

		/// <summary>
		/// Resolves every field from its configured ID, checks the five required ones, fills the
		/// option lists, applies site-driven visibility, and then subscribes CreateButton_Click.
		/// The lists that are rebuilt here first save their current selection and restore it only
		/// if the value still exists among the new items.
		/// </summary>
		protected override void AttachChildControls()
		{
			// Any casing of "passport" matches, because the type is lowered before the comparison.
			// Any other authentication type leaves the flag at its false default.
			if( Context.User.Identity.AuthenticationType.ToLower() == "passport")
			{
				passportAuthentication = true;
			}

			// Each lookup starts from this control and casts with as. A missing control and a
			// control of the wrong type both leave the field null.
			UserNameTextBox = CSControlUtility.Instance().FindControl(this, UserNameTextBoxId) as TextBox;
			PasswordTextBox = CSControlUtility.Instance().FindControl(this, PasswordTextBoxId) as TextBox;
			SecondPasswordTextBox = CSControlUtility.Instance().FindControl(this, SecondPasswordTextBoxId) as TextBox;
			EmailAddressTextBox = CSControlUtility.Instance().FindControl(this, EmailAddressTextBoxId) as TextBox;
			SecondEmailAddressTextBox = CSControlUtility.Instance().FindControl(this, SecondEmailAddressTextBoxId) as TextBox;
			// The button is found through FindButtonControl rather than FindControl, which lets
			// the ID point at any control the utility accepts as an IButton.
			CreateButton = CSControlUtility.Instance().FindButtonControl(this, CreateButtonId);
			AcceptAgreementCheckBox = CSControlUtility.Instance().FindControl(this, AcceptAgreementCheckBoxId) as CheckBox;
			AcceptAgreementHyperLink = CSControlUtility.Instance().FindControl(this, AcceptAgreementHyperLinkId) as HyperLink;
			TimeZoneDropDownList = CSControlUtility.Instance().FindControl(this, TimeZoneDropDownListId) as DropDownList;
			AllowSiteToContactCheckBox = CSControlUtility.Instance().FindControl(this, AllowSiteToContactCheckBoxId) as CheckBox;
			AllowSitePartnersToContactCheckBox = CSControlUtility.Instance().FindControl(this, AllowSitePartnersToContactCheckBoxId) as CheckBox;
			CreateUserCustomValidator = CSControlUtility.Instance().FindControl(this, CreateUserCustomValidatorId) as CustomValidator;

			NameTextBox = CSControlUtility.Instance().FindControl(this, NameTextBoxId) as TextBox;
			LocationTextBox = CSControlUtility.Instance().FindControl(this, LocationTextBoxId) as TextBox;
			OccupationTextBox = CSControlUtility.Instance().FindControl(this, OccupationTextBoxId) as TextBox;
			InterestsTextBox = CSControlUtility.Instance().FindControl(this, InterestsTextBoxId) as TextBox;
			WebAddressTextBox = CSControlUtility.Instance().FindControl(this, WebAddressTextBoxId) as TextBox;
			WeblogTextBox = CSControlUtility.Instance().FindControl(this, WeblogTextBoxId) as TextBox;
			WebGalleryTextBox = CSControlUtility.Instance().FindControl(this, WebGalleryTextBoxId) as TextBox;
			SignatureEditor = CSControlUtility.Instance().FindControl(this, SignatureEditorId) as Editor;
			BioEditor = CSControlUtility.Instance().FindControl(this, BioEditorId) as Editor;
			PublicEmailTextBox = CSControlUtility.Instance().FindControl(this, PublicEmailTextBoxId) as TextBox;
			MsnIMTextBox = CSControlUtility.Instance().FindControl(this, MsnIMTextBoxId) as TextBox;
			AolIMTextBox = CSControlUtility.Instance().FindControl(this, AolIMTextBoxId) as TextBox;
			YahooIMTextBox = CSControlUtility.Instance().FindControl(this, YahooIMTextBoxId) as TextBox;
			IcqIMTextBox = CSControlUtility.Instance().FindControl(this, IcqIMTextBoxId) as TextBox;
			HideReadPostsCheckBox = CSControlUtility.Instance().FindControl(this, HideReadPostsCheckBoxId) as CheckBox;
			EnableEmailTrackingCheckBox = CSControlUtility.Instance().FindControl(this, EnableEmailTrackingCheckBoxId) as CheckBox;
			DisplayInMemberListCheckBox = CSControlUtility.Instance().FindControl(this, DisplayInMemberListCheckBoxId) as CheckBox;
			EnableHtmlEmailCheckBox = CSControlUtility.Instance().FindControl(this, EnableHtmlEmailCheckBoxId) as CheckBox;
			EnableEmailCheckBox = CSControlUtility.Instance().FindControl(this, EnableEmailCheckBoxId) as CheckBox;
			EnableDisplayNameCheckBox = CSControlUtility.Instance().FindControl(this, EnableDisplayNameCheckBoxId) as CheckBox;
			EnableUserSignatureCheckBox = CSControlUtility.Instance().FindControl(this, EnableUserSignatureCheckBoxId) as CheckBox;
			GenderRadioButtonList = CSControlUtility.Instance().FindControl(this, GenderRadioButtonListId) as RadioButtonList;
			LanguageDropDownList = CSControlUtility.Instance().FindControl(this, LanguageDropDownListId) as DropDownList;
			DateFormatDropDownList = CSControlUtility.Instance().FindControl(this, DateFormatDropDownListId) as DropDownList;
			DisableBirthdayRadioButton = CSControlUtility.Instance().FindControl(this, DisableBirthdayRadioButtonId) as RadioButton;
			EnableBirthdayRadioButton = CSControlUtility.Instance().FindControl(this, EnableBirthdayRadioButtonId) as RadioButton;
			BirthdayDateTimeSelector = CSControlUtility.Instance().FindControl(this, BirthdayDateTimeSelectorId) as DateTimeSelector;
			DefaultThreadDateFilterDropDownList = CSControlUtility.Instance().FindControl(this, DefaultThreadDateFilterDropDownListId) as DropDownList;
			SignatureMaxLengthCustomValidator = CSControlUtility.Instance().FindControl(this, SignatureMaxLengthCustomValidatorId) as CustomValidator;
			EnablePostPreviewPopupCheckBox = CSControlUtility.Instance().FindControl(this, EnablePostPreviewPopupCheckBoxId) as CheckBox;
			EnableEmoticonsCheckBox = CSControlUtility.Instance().FindControl(this, EnableEmoticonsCheckBoxId) as CheckBox;
			EnableCollapsingPanelsCheckBox = CSControlUtility.Instance().FindControl(this, EnableCollapsingPanelsCheckBoxId) as CheckBox;
			FontSizeDropDownList = CSControlUtility.Instance().FindControl(this, FontSizeDropDownListId) as DropDownList;
			DefaultPostSortOrderDropDownList = CSControlUtility.Instance().FindControl(this, DefaultPostSortOrderDropDownListId) as DropDownList;
			EditorDropDownList = CSControlUtility.Instance().FindControl(this, EditorDropDownListId) as DropDownList;
			DefaultThreadViewDropDownList = CSControlUtility.Instance().FindControl(this, DefaultThreadViewDropDownListId) as DropDownList;
			EnableHelpCheckBox = CSControlUtility.Instance().FindControl(this, EnableHelpCheckBoxId) as CheckBox;
			SectionFilterLanguageCheckBoxList = CSControlUtility.Instance().FindControl(this, SectionFilterLanguageCheckBoxListId) as CheckBoxList;
			ShareFavoritesCheckBox = CSControlUtility.Instance().FindControl(this, ShareFavoritesCheckBoxId) as CheckBox;
			EnableUserAvatarsCheckBox = CSControlUtility.Instance().FindControl(this, EnableUserAvatarsCheckBoxId) as CheckBox;
			RssFeedUrlsTextBox = CSControlUtility.Instance().FindControl(this, RssFeedUrlsTextBoxId) as TextBox;
			EnableConversationNotificationsCheckBox = CSControlUtility.Instance().FindControl(this, EnableConversationNotificationsCheckBoxId) as CheckBox;
			EnableStartConversationsRadioButtonList = CSControlUtility.Instance().FindControl(this, EnableStartConversationsRadioButtonListId) as RadioButtonList;


			// The click handler and IsValid use these five controls without null checks. If any of
			// them is unresolved, the form stops here with an InvalidOperationException that names
			// the ID properties.
			if(UserNameTextBox == null || PasswordTextBox == null || EmailAddressTextBox == null ||
					CreateButton == null || CreateUserCustomValidator == null)
				throw new InvalidOperationException("UserNameTextBoxId, PasswordTextBoxId, EmailAddressTextBoxId, CreateUserCustomValidatorId, and CreateButtonId must be valid controls to render a CreateUserForm");

			if(BirthdayDateTimeSelector != null)
			{
				// Blank values are turned off on the birthday selector, because
				// SaveAdditionalProfileData copies its DateTime straight into the profile when the
				// birthday is enabled.
				BirthdayDateTimeSelector.AllowBlankValues = false;
			}

			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

			if(TimeZoneDropDownList != null)
			{
				// The time zone list is filled on every pass. The site's default offset is
				// preselected only on the first load, so a postback does not reapply it. The
				// offset's string form must equal an item value exactly; otherwise nothing is
				// preselected.
				CSControlUtility.Instance().PopulateWithTimeZones(TimeZoneDropDownList);

                if (!Page.IsPostBack)
                {
                    if (TimeZoneDropDownList.Items.FindByValue(csContext.SiteSettings.TimezoneOffset.ToString()) != null)
                    {
                        TimeZoneDropDownList.Items.FindByValue(csContext.SiteSettings.TimezoneOffset.ToString()).Selected = true;
                    }
                }
			}

			if(GenderRadioButtonList != null && csContext.SiteSettings.AllowGender)
			{
                // Captured before Items.Clear because clearing discards the selection. The three
                // options carry the Gender enum's integer values, which SaveAdditionalProfileData
                // later parses back with int.Parse.
                string selectedGender = GenderRadioButtonList.SelectedValue;
				//clear all items
				GenderRadioButtonList.Items.Clear();
				//add gender pulldown
				GenderRadioButtonList.Items.Add( new ListItem(ResourceManager.GetString("NotSet"), ((int)Gender.NotSet).ToString()));
				GenderRadioButtonList.Items.Add( new ListItem(ResourceManager.GetString("Male"), ((int)Gender.Male).ToString()));
				GenderRadioButtonList.Items.Add( new ListItem(ResourceManager.GetString("Female"), ((int)Gender.Female).ToString()));

                // The earlier choice is restored only if it exists among the new items. A stale or
                // empty value leaves the list as freshly built.
                if (GenderRadioButtonList.Items.FindByValue(selectedGender) != null)
                {
                    GenderRadioButtonList.SelectedValue = selectedGender;
                }
			}
			
			if(LanguageDropDownList != null)
			{
				CSControlUtility.Instance().PopulateWithLanguages(LanguageDropDownList);
			}

			if(DateFormatDropDownList != null)
			{
				CSControlUtility.Instance().PopulateWithDateFormats(DateFormatDropDownList);
			}

			if(DefaultThreadDateFilterDropDownList != null)
			{
				CSControlUtility.Instance().PopulateWithThreadDateFilterModes(DefaultThreadDateFilterDropDownList, csContext.User);
			}

			if(FontSizeDropDownList != null)
			{
				CSControlUtility.Instance().PopulateWithFontSizes(FontSizeDropDownList);
			}

			if(DefaultPostSortOrderDropDownList != null)
			{
				CSControlUtility.Instance().PopulateWithSortOrders(DefaultPostSortOrderDropDownList);
			}

			if(EditorDropDownList != null)
			{
				// The editor list is rebuilt from csContext.Config.Editors, and each item's value
				// is the editor's Name, which the handler stores as EditorType. If ResourceName is
				// empty, the Name is also the label. Otherwise the label is looked up by
				// ResourceName, in ResourceFile when one is given.
				string editorType = EditorDropDownList.SelectedValue;
				EditorDropDownList.Items.Clear();
				foreach(SelectableEditor editorSetting in csContext.Config.Editors)
				{
					string text = editorSetting.Name;

					if(string.IsNullOrEmpty(editorSetting.ResourceName))
					{
						EditorDropDownList.Items.Add(new ListItem(text, editorSetting.Name));
					}
					else
					{
						if(string.IsNullOrEmpty(editorSetting.ResourceFile))
						{
							text = ResourceManager.GetString(editorSetting.ResourceName);
						}
						else
						{
							text = ResourceManager.GetString(editorSetting.ResourceName, editorSetting.ResourceFile);
						}

						// If the looked-up text contains "Missing Resource" after its first
						// character (IndexOf greater than zero), the editor's Name is shown
						// instead of the resource text.
						text = text.IndexOf("Missing Resource") > 0 ? editorSetting.Name : text;
						EditorDropDownList.Items.Add(new ListItem(text, editorSetting.Name));
					}
				}

				// The previous editor choice is kept only if that editor is still configured.
				if(EditorDropDownList.Items.FindByValue(editorType) != null)
				{
					EditorDropDownList.SelectedValue = editorType;
				}
			}

			if(DefaultThreadViewDropDownList != null)
			{
				// Flat and Threaded are offered with PostViewType integer values.
				// CreateButton_Click converts the selection back with int.Parse and a cast, so the
				// values must stay numeric.
				string viewType = DefaultThreadViewDropDownList.SelectedValue;
				DefaultThreadViewDropDownList.Items.Clear();
				DefaultThreadViewDropDownList.Items.Add( new ListItem(ResourceManager.GetString("EditProfile_PostViewType_Flat"), ((int)PostViewType.Flat).ToString()));
				DefaultThreadViewDropDownList.Items.Add( new ListItem(ResourceManager.GetString("EditProfile_PostViewType_Threaded"), ((int)PostViewType.Threaded).ToString()));

				if(DefaultThreadViewDropDownList.Items.FindByValue(viewType) != null)
				{
					DefaultThreadViewDropDownList.SelectedValue = viewType;
				}
			}

			if(SectionFilterLanguageCheckBoxList != null && csContext.SiteSettings.EnableSectionLocalization)
			{
				//remember
				List<string> savedLanguages = new List<string>();
				// Selected language keys are collected before the items are cleared, because Clear
				// discards selection state. After the list is refilled from the configured
				// FilterLanguages by Key, each saved key that still exists is selected again, and
				// keys no longer configured are dropped.
				foreach(ListItem item in SectionFilterLanguageCheckBoxList.Items)
				{
					if(item.Selected)
						savedLanguages.Add(item.Value);
				}

				//clear all
				SectionFilterLanguageCheckBoxList.Items.Clear();

				//go repopulate
				foreach(FilterLanguage language in CSConfiguration.GetConfig().FilterLanguages)
				{
					SectionFilterLanguageCheckBoxList.Items.Add(new ListItem(language.Name, language.Key));
				}

				//go reset
				foreach(string language in savedLanguages)
				{
					ListItem item = SectionFilterLanguageCheckBoxList.Items.FindByValue(language);
					if(item != null)
					{
						item.Selected = true;
					}
				}
			}

			if(EnableStartConversationsRadioButtonList != null && csContext.SiteSettings.EnableConversations)
			{
				// The current choice is saved before rebuilding. The three options map to the
				// UserContactType values None, Friend and PreApproved, with PreApproved used for
				// the "all users" label. The handler casts the selected integer back to
				// UserContactType.
				string perms = EnableStartConversationsRadioButtonList.SelectedValue;

				EnableStartConversationsRadioButtonList.Items.Clear();
				EnableStartConversationsRadioButtonList.Items.Add(new ListItem(ResourceManager.GetString("EditProfile_AllowConversationsFromNone"), ((int)UserContactType.None).ToString()));
				EnableStartConversationsRadioButtonList.Items.Add(new ListItem(ResourceManager.GetString("EditProfile_AllowConversationsFromFriendsOnly"), ((int)UserContactType.Friend).ToString()));
				EnableStartConversationsRadioButtonList.Items.Add(new ListItem(ResourceManager.GetString("EditProfile_AllowConversationsFromAllUsers"), ((int)UserContactType.PreApproved).ToString()));

                if (EnableStartConversationsRadioButtonList.Items.FindByValue(perms) != null)
                {
                    EnableStartConversationsRadioButtonList.SelectedValue = perms;
                }
			}
			
            // The handler is attached only after the required controls have passed the null check
            // above, so CreateButton_Click can rely on them.
            CreateButton.Click += new EventHandler(CreateButton_Click);

			// The terms link gets the site's URL only when the agreement checkbox is present and
			// visible and a URL is configured. Otherwise the link keeps whatever NavigateUrl it
			// already had.
			if( HasAgreement && ! string.IsNullOrEmpty(csContext.SiteSettings.TermsOfServiceUrl) &&
					AcceptAgreementHyperLink != null )
				AcceptAgreementHyperLink.NavigateUrl = csContext.SiteSettings.TermsOfServiceUrl;

			if(EnableEmailCheckBox != null)
			{
				// The e-mail related checkboxes are hidden when the site has e-mail turned off.
				// The handler also forces EnableEmail to false in that case, whatever the checkbox
				// holds.
				EnableEmailCheckBox.Visible = csContext.SiteSettings.EnableEmail;
			}

			if(EnableEmailTrackingCheckBox != null)
			{
				EnableEmailTrackingCheckBox.Visible = csContext.SiteSettings.EnableEmail;
			}
			if(EnableHtmlEmailCheckBox != null)
			{
				EnableHtmlEmailCheckBox.Visible = csContext.SiteSettings.EnableEmail;
			}

			if(GenderRadioButtonList != null)
			{
				// Visibility follows AllowGender. Both the list rebuild above and the save in
				// SaveAdditionalProfileData also require AllowGender, so a hidden list is never
				// read.
				GenderRadioButtonList.Visible = csContext.SiteSettings.AllowGender;
			}


			if(EnableStartConversationsRadioButtonList != null)
			{
				EnableStartConversationsRadioButtonList.Visible = csContext.SiteSettings.EnableConversations;
			}

			if(SignatureMaxLengthCustomValidator != null)
			{
				// The resource text is used as a format string, with the site's maximum signature
				// length passed as a string argument. This message shows when IsValid marks this
				// validator invalid.
				SignatureMaxLengthCustomValidator.ErrorMessage = string.Format(ResourceManager.GetString("EditProfile_SigMaxLength"), csContext.SiteSettings.UserSignatureMaxLength.ToString());
			}

			if(SectionFilterLanguageCheckBoxList != null)
			{
				SectionFilterLanguageCheckBoxList.Visible = csContext.SiteSettings.EnableSectionLocalization;
			}

			if(RssFeedUrlsTextBox != null)
			{
				// Forced to multi-line so several feed URLs can be typed one per line. The handler
				// splits the text on line feeds.
				RssFeedUrlsTextBox.TextMode = TextBoxMode.MultiLine;
			}
		}


		/// <summary>
		/// Create event: creates the account if the entered information is valid.
		/// </summary>
        private void CreateButton_Click(
			object sender,
			System.EventArgs e)
		{
			// Returns without action when the form's own checks fail, or when the button triggers
			// page validation and some page validator failed. IsValid is called first, so the
			// custom validator is re-evaluated on every click, even when CausesValidation is
			// false.
			if(! IsValid() || ( CreateButton.CausesValidation && ! Page.IsValid ) )
				return;

			User user = new User();
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

			// Apply form data to new user profile
            user.Username = UserNameTextBox.Text;
			// Username and e-mail are copied as typed, without trimming. Only the password is
			// trimmed.
			user.Email = EmailAddressTextBox.Text;
			
			if( passportAuthentication && Context.Items.Contains("PassportUID") )
			{
				// For passport sign-ups with a PassportUID item, that value becomes both the app
				// token and the password, and the password box is ignored. Under passport without
				// the item, the trimmed box text is used.
				user.AppUserToken = (string)Context.Items["PassportUID"];
				user.Password = user.AppUserToken;
			}
			else
				user.Password = PasswordTextBox.Text.Trim();

			if(activation == AccountActivation.Email)
			{  //Use a system generated password until user creation is confirmed
 				// With e-mail activation, the entered password is replaced by one from the
 				// provider's generator, called with 8 and 2. This is why IsValid's membership
 				// compliance switch leaves out the Email mode.
 				user.Password = MemberRoleProfileProvider.Instance().Members.GeneratePassword(8,2);
			}

			if(activation == AccountActivation.Administrator)
			{
				// Only administrator activation creates the account as waiting for approval. Every
				// other mode, including e-mail confirmation, starts it as Approved.
				user.AccountStatus = UserAccountStatus.WaitingForAdminApproval;
			}
			else
			{
				user.AccountStatus = UserAccountStatus.Approved;
			}

			//Anonymous flag
			user.IsAnonymous = false;


			//Check box contact options
			if(csContext.SiteSettings.ShowContactCheckboxes)
			{
				// The contact preferences are copied only when the site shows these checkboxes.
				// Otherwise the new User keeps its own defaults for both flags.
				if(AllowSiteToContactCheckBox != null)
				{
					user.AllowSiteToContact = AllowSiteToContactCheckBox.Checked;
				}

				if(AllowSitePartnersToContactCheckBox != null)
				{
					user.AllowSitePartnersToContact = AllowSitePartnersToContactCheckBox.Checked;
				}
			}

			//Make sure we set the date format first.
			if(DateFormatDropDownList != null)
			{
                // SelectedItem is dereferenced directly. This relies on the list having items,
                // since a DropDownList with items always reports one of them as selected.
                user.Profile.DateFormat = DateFormatDropDownList.SelectedItem.Value;
			}

			//Emails Options
			if(EnableEmailTrackingCheckBox != null)
			{
                user.EnableThreadTracking = EnableEmailTrackingCheckBox.Checked;
			}

			if(DisplayInMemberListCheckBox != null)
			{
                user.EnableDisplayInMemberList = DisplayInMemberListCheckBox.Checked;
			}

			if(EnableHtmlEmailCheckBox != null)
			{
				user.EnableHtmlEmail = EnableHtmlEmailCheckBox.Checked;
			}

			//Forum Options
			if( EditorDropDownList != null )
			{
                user.EditorType = EditorDropDownList.SelectedValue;
			}

			if(EnableConversationNotificationsCheckBox != null)
			{
				user.EnableConversationNotifications = EnableConversationNotificationsCheckBox.Checked;
			}

			if(DefaultThreadViewDropDownList != null)
			{
				// The value is one of the PostViewType integers written in AttachChildControls. A
				// non-numeric value would make int.Parse throw FormatException.
				user.PostViewType = (PostViewType)int.Parse(DefaultThreadViewDropDownList.SelectedValue);
			}

			if(DefaultPostSortOrderDropDownList != null)
			{
                // Only the value 1 gives Descending. For example, "1" gives Descending, while "0"
                // or "2" gives Ascending. A non-numeric value throws in int.Parse.
                if (int.Parse(DefaultPostSortOrderDropDownList.SelectedItem.Value) == 1)
                {
                    user.PostSortOrder = SortOrder.Descending;
                }
                else
                {
                    user.PostSortOrder = SortOrder.Ascending;
                }
			}

			if(EnableDisplayNameCheckBox != null)
			{
				user.EnableDisplayName = EnableDisplayNameCheckBox.Checked;
			}

			if(EnableEmailCheckBox != null)
			{
				// The site setting overrides the checkbox. With site e-mail off, a checked box
				// still results in EnableEmail false.
				user.EnableEmail = EnableEmailCheckBox.Checked;
				if(!csContext.SiteSettings.EnableEmail)
				{
					user.EnableEmail = false;
				}
			}

			if(EnableCollapsingPanelsCheckBox != null)
			{
				user.EnableCollapsingPanels = EnableCollapsingPanelsCheckBox.Checked;
			}

			if(EnableUserSignatureCheckBox != null)
			{
				user.EnableUserSignatures = EnableUserSignatureCheckBox.Checked;
			}

			if(EnableHelpCheckBox != null)
			{
				// Stored as an extended attribute under the key "CPShowHelpIcons", with
				// Boolean.ToString giving "True" or "False".
				user.SetExtendedAttribute("CPShowHelpIcons", EnableHelpCheckBox.Checked.ToString());
			}

			if(csContext.SiteSettings.EnableSectionLocalization && SectionFilterLanguageCheckBoxList != null)
			{
				// The exclusion list is cleared and then refilled from the checked items. Each
				// checked language is therefore added as a language to exclude, not one to
				// include.
				user.ClearFilterLanguagesToExclude();

				foreach(ListItem item in SectionFilterLanguageCheckBoxList.Items)
				{
					if(item.Selected)
					{
						user.AddFilterLanguageToExclude(item.Value);
					}
				}
			}

			if(ShareFavoritesCheckBox != null)
			{
				user.EnableFavoriteSharing = ShareFavoritesCheckBox.Checked;
			}

			if (EnableUserAvatarsCheckBox != null)
			{
				user.EnableUserAvatars = EnableUserAvatarsCheckBox.Checked;
			}

			if(RssFeedUrlsTextBox != null)
			{
				user.ClearRssFeedUrls();

				// Split on '\n' and trimmed, which also removes a trailing '\r'. For example,
				// "a\r\n\r\n b" yields the two URLs "a" and "b", and blank lines are skipped.
				string[] feeds = RssFeedUrlsTextBox.Text.Split('\n');
				foreach(string feed in feeds)
				{
					if(! string.IsNullOrEmpty(feed.Trim()))
					{
						user.AddRssFeedUrl(feed.Trim());
					}
				}
			}

			if(csContext.SiteSettings.EnableConversations && EnableStartConversationsRadioButtonList != null)
			{
				// Read only when conversations are enabled, matching the rebuild and the
				// visibility rule in AttachChildControls. The selected integer is cast straight to
				// UserContactType.
				user.EnableStartConversations = (UserContactType)int.Parse(EnableStartConversationsRadioButtonList.SelectedItem.Value);
			}

            //Set any extended attributes we've found matching up form IDs and Attribute Keys
            SetExtendedUserData(user);

            // Sub forms get the unsaved user before CreateNewUser runs. Their after-commit step
            // runs only when creation returned Created.
            ExecuteSubFormsBeforeCommit(user);

			CreateUserStatus createStatus = CreateNewUser(user);

            // On success, the sub forms' commit step runs before ProcessNewUser saves the profile
            // and chooses the next page. Any other status goes to ErrorStatus, which puts the
            // message on the custom validator.
            if (createStatus == CreateUserStatus.Created)
            {
                ExecuteSubFormsAfterCommit(user);
                ProcessNewUser(user);
            }
            else
            {
                ErrorStatus(createStatus);
            }
		}

		protected override void OnInit(EventArgs e)
		{
			// The base initialisation runs first. The secure-connection demand then comes before
			// any access decision.
			base.OnInit (e);

			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

			// Ensure that this page is accessed through HTTPS
			CSControlUtility.Instance().EnsureSecureConnection(Context);

			// Get the account activation method
			activation = csContext.SiteSettings.AccountActivation;
			
			// Allow administrators to add users whenever they like (bypass membership admin approval process)
			if(csContext.User.IsMembershipAdministrator || csContext.User.IsAdministrator)
			{
				// Administrators bypass approval, e-mail confirmation and invitation checks by
				// forcing Automatic. They also skip the AllowNewUserRegistration test in the else
				// branch.
				activation = AccountActivation.Automatic;
			}
			else
			{
				// Make sure user creation is enabled
				if(csContext.SiteSettings.AllowNewUserRegistration == false)
				{
                    // Non-administrators are stopped with a CSException when the site has closed
                    // registration, before any field is bound.
                    throw new CSException(CSExceptionType.NewUsersCannotRegister);
				}

				// If the activation method is UserInvitation, ensure the user has a valid invitation with
				// which to register.
				if(activation == AccountActivation.UserInvitation)
				{
					// In invitation mode, a visitor without a current invitation is refused with a
					// CSException. ProcessNewUser fetches the same invitation again to choose the
					// redirect.
					if(CSControlUtility.Instance().GetCurrentUserInvitation(Page) == null)
					{
                        throw new CSException(CSExceptionType.UserRegisterInviteOnly);
					}
				}
			}

		}

		/// <summary>
		///	Create new user.
		/// </summary>
		/// <param name="user"></param>
		/// <returns></returns>
		protected CreateUserStatus CreateNewUser(User user)
		{
			// A null user, or the exact username "Anonymous", is reported as DuplicateUsername
			// without calling the store. The comparison is case-sensitive, so "anonymous" goes on
			// to Users.Create.
			if( user == null || user.Username == "Anonymous" )
				return CreateUserStatus.DuplicateUsername;

			try
			{
				// Users.Create receives the user, true, and whether the acting user is an
				// administrator. A CSException supplies its own CreateUserStatus, and any other
				// exception is translated by the membership provider's GetCreateUserStatus.
				return Users.Create( user, true, CSControlUtility.Instance().GetCurrentCSContext(Page).User.IsAdministrator);
			}
			catch( CSException err )
			{
				return err.CreateUserStatus;
			}
			catch( Exception err )
			{
				return MemberRoleProfileProvider.Instance().Members.GetCreateUserStatus(err);
			}
		}

		/// <summary>
		/// Translates the CreateUserStatus to a displayable error message.
		/// </summary>
		/// <param name="status"></param>
		private void ErrorStatus( CreateUserStatus status )
		{
			// Each listed failure status sets a resource message on the custom validator and marks
			// it invalid. Created and any unlisted status fall to the default branch and leave the
			// validator unchanged, so no message is shown for them.
			switch( status )
			{
				case CreateUserStatus.DisallowedUsername:
					CreateUserCustomValidator.ErrorMessage = ResourceManager.GetString( "CreateNewAccount_CreateUserStatus_DisallowedUsername" );
					CreateUserCustomValidator.IsValid = false;
					break;
				case CreateUserStatus.DuplicateUsername:
					CreateUserCustomValidator.ErrorMessage = ResourceManager.GetString( "CreateNewAccount_CreateUserStatus_DuplicateUsername" );
					CreateUserCustomValidator.IsValid = false;
					break;
				case CreateUserStatus.DuplicateEmailAddress:
					CreateUserCustomValidator.ErrorMessage = ResourceManager.GetString( "CreateNewAccount_CreateUserStatus_DuplicateEmailAddress" );
					CreateUserCustomValidator.IsValid = false;
					break;
				case CreateUserStatus.InvalidEmail:
					CreateUserCustomValidator.ErrorMessage = ResourceManager.GetString( "CreateNewAccount_CreateUserStatus_InvalidEmail" );
					CreateUserCustomValidator.IsValid = false;
					break;
				case CreateUserStatus.InvalidPassword:
					CreateUserCustomValidator.ErrorMessage = ResourceManager.GetString( "CreateNewAccount_CreateUserStatus_InvalidPassword" );
					CreateUserCustomValidator.IsValid = false;
					break;
				case CreateUserStatus.InvalidQuestionAndAnswer:
					CreateUserCustomValidator.ErrorMessage = ResourceManager.GetString( "CreateNewAccount_CreateUserStatus_QA" );
					CreateUserCustomValidator.IsValid = false;
					break;
				case CreateUserStatus.InvalidUserName:
					CreateUserCustomValidator.ErrorMessage = ResourceManager.GetString( "CreateNewAccount_CreateUserStatus_InvalidUserName" );
					CreateUserCustomValidator.IsValid = false;
					break;
				case CreateUserStatus.UnknownFailure:
					CreateUserCustomValidator.ErrorMessage = ResourceManager.GetString( "CreateNewAccount_CreateUserStatus_UnknownFailure" );
					CreateUserCustomValidator.IsValid = false;
					break;
				case CreateUserStatus.Spam:
					CreateUserCustomValidator.ErrorMessage = ResourceManager.GetString( "CreateNewAccount_CreateUserStatus_SpamUser" );
					CreateUserCustomValidator.IsValid = false;
					break;

				default:	
					break;
			}
		}

		/// <summary>
		/// Determines what action to take after the user has been created.
		/// </summary>
		/// <param name="user"></param>
		protected virtual void ProcessNewUser(User user)
		{
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);
			// Profile data is saved first, through the single Users.UpdateUser call at the end of
			// SaveAdditionalProfileData, before any cookie is issued or destination chosen.
			SaveAdditionalProfileData(user);

			if ((activation == AccountActivation.Automatic) || (activation == AccountActivation.UserInvitation))
			{
				
				// Allow the created user to log in if the site is configured to allow login
				if(csContext.SiteSettings.AllowLogin && !Page.Request.IsAuthenticated)							
				{
					FormsAuthentication.SetAuthCookie(user.Username, true);
				}
			}
			
			UserInvitation invitation = CSControlUtility.Instance().GetCurrentUserInvitation(Page);

			// The destination is chosen in this order: the invitation acceptance page when an
			// invitation exists, then SuccessActions when set, and otherwise the success message
			// for the activation mode.
			if(invitation != null)
			{
				CSControlUtility.Instance().LeaveSecureConnection( Globals.GetSiteUrls().AcceptUserInvitation(invitation.InvitationKey), Context );
			}
            else if (SuccessActions != null)
			{
                SuccessActions.Execute(this, user);
			}
			else
			{
				// Each activation mode maps to its own success message page. A mode outside these
				// four leaves the method without choosing a destination.
				switch(activation)
				{
					// The user has been created awaiting Administrator approval
					case AccountActivation.Administrator:
                        CSControlUtility.Instance().LeaveSecureConnection(Globals.GetSiteUrls().Message(CSExceptionType.CreateUserSuccessAwaitingAdministratorApproval), Context);
						break;

					// The user must receive an e-mail to confirm the account, before logging in
					case AccountActivation.Email:
                        CSControlUtility.Instance().LeaveSecureConnection(Globals.GetSiteUrls().Message(CSExceptionType.CreateUserSuccessAwaitingEmailConfirmation), Context);
						break;

					// The account is valid from creation
					case AccountActivation.Automatic:
                        CSControlUtility.Instance().LeaveSecureConnection(Globals.GetSiteUrls().Message(CSExceptionType.CreateUserSuccessAuto), Context);
						break;

					case AccountActivation.UserInvitation:
                        CSControlUtility.Instance().LeaveSecureConnection(Globals.GetSiteUrls().Message(CSExceptionType.UserInviteRegistrationSuccess), Context);
						break;
				}
			}
		}

		/// <summary>
		/// After the user has been created, this method is called in order to save
		/// the data in the User Profile object, which should have multiple mappings.
		/// </summary>
		/// <param name="user"></param>
		protected virtual void SaveAdditionalProfileData(User user)
		{
			// Copies profile fields from whichever controls were resolved and then persists them
			// with one Users.UpdateUser call. It runs only from ProcessNewUser, after Users.Create
			// has returned Created.
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

			//Default profile for user
			if(TimeZoneDropDownList != null)
			{
				// The selected value is parsed as a double, so fractional offsets such as 5.5 keep
				// their half hour.
				user.Profile.Timezone = double.Parse(TimeZoneDropDownList.SelectedItem.Value);
			}

			// Gender
			if(GenderRadioButtonList != null && csContext.SiteSettings.AllowGender)
			{
				// Parsed back to the Gender enum from the integer values written in
				// AttachChildControls. This is skipped when AllowGender is off, matching the
				// hidden list.
				user.Profile.Gender = (Gender) int.Parse( GenderRadioButtonList.SelectedItem.Value );
			}

			if(NameTextBox != null)
			{
				user.Profile.CommonName = NameTextBox.Text;
			}

			if(LocationTextBox != null)
			{
				user.Profile.Location = LocationTextBox.Text;
			}

			if(OccupationTextBox != null)
			{
				user.Profile.Occupation = OccupationTextBox.Text;
			}

			if(InterestsTextBox != null)
			{
				user.Profile.Interests = InterestsTextBox.Text;
			}

			if(SignatureEditor != null)
			{
				user.Profile.Signature = SignatureEditor.Text;
			}

			if(BioEditor != null)
			{
				user.Profile.Bio = BioEditor.Text;
			}			

			if(FontSizeDropDownList != null)
			{
				user.Profile.FontSize = int.Parse(FontSizeDropDownList.SelectedValue);
			}

			if(WebAddressTextBox != null)
			{
				user.Profile.WebAddress = WebAddressTextBox.Text;
			}

			if(WeblogTextBox != null)
			{
				user.Profile.WebLog =WeblogTextBox.Text;
			}

			if(WebGalleryTextBox != null)
			{
				user.Profile.WebGallery = WebGalleryTextBox.Text;
			}

			if(SignatureEditor != null)
			{
				// SignatureFormatted receives the same editor text as Signature.
				user.Profile.SignatureFormatted = SignatureEditor.Text;
			}

			if(PublicEmailTextBox != null)
			{
				user.Profile.PublicEmail = PublicEmailTextBox.Text;
			}

			if(MsnIMTextBox != null)
			{
				user.Profile.MsnIM = MsnIMTextBox.Text;
			}

			if(AolIMTextBox != null)
			{
				user.Profile.AolIM = AolIMTextBox.Text;
			}

			if(YahooIMTextBox != null)
			{
				user.Profile.YahooIM = YahooIMTextBox.Text;
			}

			if(IcqIMTextBox != null)
			{
				user.Profile.IcqIM = IcqIMTextBox.Text;
			}

			if(EnableEmoticonsCheckBox != null)
			{
				user.Profile.EnableEmoticons = EnableEmoticonsCheckBox.Checked;
			}

			if(LanguageDropDownList != null)
			{
				user.Profile.Language = LanguageDropDownList.SelectedItem.Value;
			}

			if(EnablePostPreviewPopupCheckBox != null)
			{
				user.Profile.EnablePostPreviewPopup = EnablePostPreviewPopupCheckBox.Checked;
			}

			if(BirthdayDateTimeSelector != null)
			{
				// If the enable radio button is missing, the selector's date is saved. If it is
				// present, the date is saved only when it is checked. For example, when the
				// disable option is chosen, BirthDate becomes DateTime.MinValue.
				if(EnableBirthdayRadioButton == null || EnableBirthdayRadioButton.Checked)
				{
					user.Profile.BirthDate = BirthdayDateTimeSelector.DateTime;
				}
				else
				{
					//disabled
					user.Profile.BirthDate = DateTime.MinValue;
				}
			}

			// One update persists all the profile changes made above in a single call.
			Users.UpdateUser(user);
		}

        /// <summary>
        /// Fills extended attributes from controls whose IDs match the keys in
        /// ExtendedUserData.Fields. Keys with no matching control, and controls of other types, add
        /// nothing.
        /// </summary>
        private void SetExtendedUserData(User user)
        {
            //Set extended attributes from controls whose IDs match the attribute keys
            foreach (string attributeKey in ExtendedUserData.Fields)
            {
                Control control = CSControlUtility.Instance().FindControl(this, attributeKey);

                if(null != control)
                {
                    string valueFromControl = null;

                    if(control is TextBox)
                    {
                        valueFromControl = ((TextBox)control).Text;
                    }
                    else if(control is CheckBox)
                    {
                        // RadioButton derives from CheckBox, so radio buttons are read here too.
                        // Their value is stored as "True" or "False".
                        valueFromControl = ((CheckBox)control).Checked.ToString();
                    }
                    else if(control is ListControl)
                    {
                        // ListControl covers drop-down lists, radio button lists and checkbox
                        // lists. For a checkbox list, SelectedValue gives only the first selected
                        // item's value.
                        valueFromControl = ((ListControl)control).SelectedValue;
                    }

                    if(null != valueFromControl)
                    {
                        // The value is stored under the control's own ID, not under the loop key.
                        user.SetExtendedAttribute(control.ID, valueFromControl);
                    }
                }
            }
        }

		/// <summary>
		/// Method for validating the user entered on the form.
		/// </summary>
		/// <returns>True if the data entered is valid.</returns>
		public override bool IsValid()
		{
			CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

			// Reset first so a message from an earlier check or a failed create does not carry
			// over when this check passes.
			CreateUserCustomValidator.IsValid = true;

			// The base checks run before the form's own rules. The rules that follow stop at the
			// first failure, each setting its own message.
			if(!base.IsValid())
				return false;

			// TOS
			if ( HasAgreement && ! AcceptAgreementCheckBox.Checked )
			{
				// HasAgreement guarantees the checkbox is not null here. Each apostrophe in the
				// message is replaced by a backslash and an apostrophe.
				CreateUserCustomValidator.ErrorMessage = ResourceManager.GetString("CreateNewAccount_ServicesAgreementRequired").Replace("'", "\\'");
				CreateUserCustomValidator.IsValid = false;
				return false;
			}

			// Username size check
			if (UserNameTextBox.Text.Length > csContext.SiteSettings.UsernameMaxLength ||
				UserNameTextBox.Text.Length < csContext.SiteSettings.UsernameMinLength)
			{
				// The length must fall within the inclusive range. For example, with a minimum of
				// 3 and a maximum of 10, "ab" (2 characters) and an 11-character name fail, while
				// "abc" passes. The message is formatted with the minimum and then the maximum.
				CreateUserCustomValidator.ErrorMessage = string.Format(
					ResourceManager.GetString("CreateNewAccount_UsernameLimits"),
					csContext.SiteSettings.UsernameMinLength.ToString(),
					csContext.SiteSettings.UsernameMaxLength.ToString());

				CreateUserCustomValidator.IsValid = false;
				return false;
			}

			// Username regex check
			if (!string.IsNullOrEmpty(csContext.SiteSettings.UsernameRegex) &&
				! Regex.IsMatch(UserNameTextBox.Text, csContext.SiteSettings.UsernameRegex) )
			{
				// An empty UsernameRegex turns this check off. Regex.IsMatch succeeds on a match
				// anywhere in the name, so only an anchored pattern limits the whole string.
				CreateUserCustomValidator.ErrorMessage = ResourceManager.GetString("CreateNewAccount_usernameRegExValidator").Replace("'", "\\'");
				CreateUserCustomValidator.IsValid = false;
				return false;
			}

			// Password regex check
			if (!string.IsNullOrEmpty(csContext.SiteSettings.PasswordRegex) &&
				! Regex.IsMatch(PasswordTextBox.Text, csContext.SiteSettings.PasswordRegex) && PasswordTextBox.Visible)
			{
				// Runs only when a pattern is set and the password box is visible. The pattern is
				// tested on the text as typed, while the compliance check below and the stored
				// password use the trimmed text.
				CreateUserCustomValidator.ErrorMessage = ResourceManager.GetString("CreateNewAccount_PasswordRegExValidator").Replace("'", "\\'");
				CreateUserCustomValidator.IsValid = false;
				return false;
			}

			// Verify membership password requirement
			string failureMessage = "";
			if (!passportAuthentication && PasswordTextBox.Visible)
			{
				// Runs unless passport is in use or the password box is hidden. E-mail activation
				// is left out because the click handler replaces the entered password with a
				// generated one. The provider's failure text becomes the validator message as is.
				switch(activation)
				{
					// For administrator, automatic and user invitation activation the entered password
					// must comply with the current Membership Provider password requirements.
					case AccountActivation.Administrator:
					case AccountActivation.Automatic:
					case AccountActivation.UserInvitation:
						if(Users.PasswordIsMembershipCompliant(PasswordTextBox.Text.Trim(), out failureMessage) == false)
						{
							CreateUserCustomValidator.IsValid = false;
							CreateUserCustomValidator.ErrorMessage = failureMessage;
							return false;
						}
						break;
				}
			}

            // An over-long signature marks the signature validator, whose message was built in
            // AttachChildControls, and leaves the custom validator valid. If that validator is
            // absent, the form still fails, but only through the false return.
            if (SignatureEditor != null && SignatureEditor.Text.Length > csContext.SiteSettings.UserSignatureMaxLength)
            {
                if (SignatureMaxLengthCustomValidator != null)
                {
                    SignatureMaxLengthCustomValidator.IsValid = false;
                }
                return false;
            }

			return true;
		}

        /// <summary>
        /// Returns true if the "need to accept agreement" checkbox is visible.
        /// </summary>
        protected bool HasAgreement 
		{
            get 
			{
                // The agreement is required only when its checkbox was resolved and is visible.
                // Hiding the checkbox therefore removes both the terms check in IsValid and the
                // link setup in AttachChildControls.
                return AcceptAgreementCheckBox != null && AcceptAgreementCheckBox.Visible;
            }
        }

		
	}
}
