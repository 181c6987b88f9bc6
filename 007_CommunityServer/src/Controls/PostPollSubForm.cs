/*
 * Edits the poll attached to a post: title, description, expiry in days and an ordered list of
 * answers. Child controls are found through IDs kept in view state. The answer list travels
 * through a hidden "Answers" field holding comma-separated "answerId:textBoxUniqueID" pairs, which
 * is rebuilt each time the repeater binds and parsed back by GetPollItems. Script registered in
 * OnPreRender sends ASP.NET client callbacks for add, move and delete; RaiseCallbackEvent stores
 * the argument and GetCallbackResult applies it, returning the new hidden value and the
 * re-rendered repeater HTML. ApplyChangesBeforeCommit then writes the fields and answers onto the
 * Post.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using System.Web.UI.HtmlControls;

namespace CommunityServer.Controls
{
    public class PostPollSubForm : WrappedSubFormBase, System.Web.UI.ICallbackEventHandler
    {

        /// <summary>
        /// Pairs a PollItem with the UniqueID of the text box that showed it. Items loaded straight
        /// from the stored post have an empty ClientID. Posted items carry the ID that callback
        /// arguments are matched against.
        /// </summary>
        protected class PollItemContainer
        {
            public PollItem PollItem;
            public string ClientID;
            public PollItemContainer(PollItem item, string clientID)
            {
                PollItem = item;
                ClientID = clientID;
            }
        }

        protected CheckBox IncludePollCheckBox;
        protected HtmlGenericControl ContentContainerGenericControl;

        protected TextBox NewAnswerTextBox;
        protected IButton AddButton;
        protected HtmlInputHidden AnswerInputHidden;
        protected WrappedRepeater PollAnswerWrappedRepeater;
        protected TextBox PollTitleTextBox;
        protected TextBox ExpireAfterDaysTextBox;
        protected Editor PollDescriptionEditor;
        protected Control ContentPlaceHolder;

        //ICallbackEventHandler
        private string _callbackArgument;


        #region Public Properties

        /// <summary>
        /// Each ...Id property keeps a control ID in view state and returns an empty string when
        /// unset; AttachChildControls resolves the controls from them.
        /// </summary>
        public string IncludePollCheckBoxId
        {
            get { return (string)this.ViewState["IncludePollCheckBoxId"] ?? string.Empty; }
            set { this.ViewState["IncludePollCheckBoxId"] = value; }
        }

        public string NewAnswerTextBoxId
        {
            get { return (string)this.ViewState["NewAnswerTextBoxId"] ?? string.Empty; }
            set { this.ViewState["NewAnswerTextBoxId"] = value; }
        }

        public string AddButtonId
        {
            get { return (string)this.ViewState["AddButtonId"] ?? string.Empty; }
            set { this.ViewState["AddButtonId"] = value; }
        }

        public string PollAnswerWrappedRepeaterId
        {
            get { return (string)this.ViewState["PollAnswerWrappedRepeaterId"] ?? string.Empty; }
            set { this.ViewState["PollAnswerWrappedRepeaterId"] = value; }
        }

        public string PollTitleTextBoxId
        {
            get { return (string)this.ViewState["PollTitleTextBoxId"] ?? string.Empty; }
            set { this.ViewState["PollTitleTextBoxId"] = value; }
        }

        public string ExpireAfterDaysTextBoxId
        {
            get { return (string)this.ViewState["ExpireAfterDaysTextBoxId"] ?? string.Empty; }
            set { this.ViewState["ExpireAfterDaysTextBoxId"] = value; }
        }

        public string PollDescriptionEditorId
        {
            get { return (string)this.ViewState["PollDescriptionEditorId"] ?? string.Empty; }
            set { this.ViewState["PollDescriptionEditorId"] = value; }
        }

        /// <summary>
        /// These four IDs are looked up inside each repeater item in
        /// PollAnswerRepeater_ItemDataBound, not on the form itself.
        /// </summary>
        public string PollAnswerRepeaterAnswerTextBoxId
        {
            get { return (string)this.ViewState["PollAnswerRepeaterAnswerTextBoxId"] ?? string.Empty; }
            set { this.ViewState["PollAnswerRepeaterAnswerTextBoxId"] = value; }
        }
        public string PollAnswerRepeaterMoveUpButtonId
        {
            get { return (string)this.ViewState["PollAnswerRepeaterMoveUpButtonId"] ?? string.Empty; }
            set { this.ViewState["PollAnswerRepeaterMoveUpButtonId"] = value; }
        }
        public string PollAnswerRepeaterMoveDownButtonId
        {
            get { return (string)this.ViewState["PollAnswerRepeaterMoveDownButtonId"] ?? string.Empty; }
            set { this.ViewState["PollAnswerRepeaterMoveDownButtonId"] = value; }
        }
        public string PollAnswerRepeaterDeleteButtonId
        {
            get { return (string)this.ViewState["PollAnswerRepeaterDeleteButtonId"] ?? string.Empty; }
            set { this.ViewState["PollAnswerRepeaterDeleteButtonId"] = value; }
        }

        public override object DataSource
        {
            get
            {
                return base.DataSource;
            }
            set
            {
                // Only a Post or null is accepted; any other value throws InvalidCastException.
                if (value is Post || value == null)
                {
                    base.DataSource = value;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid Post object");
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Only the new-answer text box, Add button and repeater are required and throw if missing;
        /// the checkbox, title, expiry and description controls may be absent, and later code
        /// checks each for null.
        /// </summary>
        protected override void AttachChildControls()
        {
            IncludePollCheckBox = CSControlUtility.Instance().FindControl(this, IncludePollCheckBoxId) as CheckBox;
            NewAnswerTextBox = CSControlUtility.Instance().FindControl(this, NewAnswerTextBoxId) as TextBox;
            AddButton = CSControlUtility.Instance().FindButtonControl(this, AddButtonId);
            PollAnswerWrappedRepeater = CSControlUtility.Instance().FindControl(this, PollAnswerWrappedRepeaterId) as WrappedRepeater;
            PollTitleTextBox = CSControlUtility.Instance().FindControl(this, PollTitleTextBoxId) as TextBox;
            ExpireAfterDaysTextBox = CSControlUtility.Instance().FindControl(this, ExpireAfterDaysTextBoxId) as TextBox;
            PollDescriptionEditor = CSControlUtility.Instance().FindControl(this, PollDescriptionEditorId) as Editor;

            if (NewAnswerTextBox == null || AddButton == null || PollAnswerWrappedRepeater == null)
                throw new InvalidOperationException("NewAnswerTextBoxId, AddButtonId, and PollAnswerWrappedRepeaterId must be valid controls to render a PostPollSubForm");

            // ensure we don't render the repeater control as span
            if (PollAnswerWrappedRepeater.Tag == WrappedControlTag.Unknown)
                PollAnswerWrappedRepeater.Tag = WrappedControlTag.Div;

            // The container ID defaults to the repeater's ClientID so the client script, which
            // receives it as {0}, can find the element whose innerHTML it replaces.
            if (string.IsNullOrEmpty(PollAnswerWrappedRepeater.ContainerId))
                PollAnswerWrappedRepeater.ContainerId = PollAnswerWrappedRepeater.ClientID;


            // The hidden field is created in code, so it always exists; its UniqueID is the key
            // GetPollItems reads from Request.Form.
            AnswerInputHidden = new HtmlInputHidden();
            AnswerInputHidden.Name = "Answers";
            AnswerInputHidden.ID = "Answers";
            Controls.Add(AnswerInputHidden);

            // The item handler fills each answer row, wires its buttons and rebuilds the hidden
            // field value.
            PollAnswerWrappedRepeater.ItemDataBound += new RepeaterItemEventHandler(PollAnswerRepeater_ItemDataBound);

            // The Add button never posts back: its onclick runs AddPollItem, which sends a
            // callback instead, and returns false to cancel the submit.
            AddButton.CausesValidation = false;
            AddButton.Attributes.Add("onclick","AddPollItem(); return false;");
            AddButton.Text = ResourceManager.GetString("Add");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The script is a string.Format template, so JavaScript braces are doubled; {0} is the
            // repeater container, {1} the new-answer box, {2} the hidden field, {3} the delete
            // confirmation text and {4} the callback call. RefreshPollContent splits the result at
            // its first '?': the part before goes into the hidden field and the rest becomes the
            // repeater HTML. CanProcess sets pollIsProcessing so a second action is ignored until
            // the first result arrives. UpdatePollAnswers clears the cached form data and calls
            // WebForm_InitCallback so the callback carries the current answer texts.
            string pollScript = @"<script type=""text/javascript"">
            // <![CDATA[
			var pollIsProcessing = false;
			function RefreshPollContent(result)
			{{
                var delIndex = result.indexOf('?');
                document.getElementById('{2}').value = result.substr(0, delIndex);
    			document.getElementById('{0}').innerHTML = result.substr(delIndex + 1);
				document.getElementById('{0}').style.cursor = 'auto';
				pollIsProcessing = false;
			}}
			function DeletePollItem(id) {{ if (CanProcess()) {{ if (window.confirm('{3}')) {{ UpdatePollAnswers('Delete:' + id, RefreshPollContent); }} else {{ pollIsProcessing = false ; }} }} }}
			function AddPollItem() {{ if (document.getElementById('{1}').value != '' && CanProcess()) {{ UpdatePollAnswers('Add:', RefreshPollContent); document.getElementById('{1}').value = ''; }} }}
			function MovePollItemUp(id)	{{ if (CanProcess()) {{ UpdatePollAnswers('MoveUp:' + id, RefreshPollContent); }} }}
			function MovePollItemDown(id) {{ if (CanProcess()) {{ UpdatePollAnswers('MoveDown:' + id, RefreshPollContent); }} }}
			function CanProcess() {{ if (pollIsProcessing) {{ return false; }} document.getElementById('{0}').style.cursor = 'progress'; pollIsProcessing = true; return true; }}
            function UpdatePollAnswers(parameter, callback) {{ __theFormPostData = ""; __theFormPostCollection = new Array(); WebForm_InitCallback(); {4} }}
			// ]]>
            </script>";

            // Format arguments are read here, after AttachChildControls has created the hidden
            // field and resolved the text box and repeater.
            CSControlUtility.Instance().RegisterStartupScript(this, typeof(PostPollSubForm), ClientID,
                string.Format(pollScript, new object[] {PollAnswerWrappedRepeater.ContainerId,
                                         NewAnswerTextBox.ClientID,
                                         AnswerInputHidden.ClientID,
                                         ResourceManager.GetString("PollEditor_DeleteAnswerConfirmation"),
                                         Page.ClientScript.GetCallbackEventReference(this, "parameter", "callback", "")}),
                                         false);
        }

        #endregion

        /// <summary>
        /// Copies the form onto the Post passed in when the host form commits.
        /// </summary>
        public override void ApplyChangesBeforeCommit(object activeObject)
        {
            EnsureChildControls();

            Section section = GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
            Post post = activeObject as Post;

            // Nothing is changed when the form is hidden or invalid, when there is no section or
            // post, or when the user lacks poll permission.
            if (!this.Visible || !this.IsValid() || section == null || post == null || !EnableSubForm(section, post))
                return;

            // An unchecked Include Poll box only clears HasPoll and returns, so existing answers
            // and poll fields stay on the post.
            if ((IncludePollCheckBox != null) && !IncludePollCheckBox.Checked)
            {
                post.HasPoll = false;
                return;
            }

            // The title is HTML-encoded on save and decoded again in DataBind before display.
            if (PollTitleTextBox != null)
                post.PollTitle = Page.Server.HtmlEncode(PollTitleTextBox.Text);

            if (PollDescriptionEditor != null)
                post.PollDescription = PollDescriptionEditor.Text;

            // The expiry is today plus the entered days, so "7" gives the date seven days ahead; a
            // blank box stores DateTime.MinValue, which DataBind treats as no expiry.
            if ((ExpireAfterDaysTextBox != null) && (ExpireAfterDaysTextBox.Text.Trim() != string.Empty))
                post.PollExpirationDate = DateTime.Today.AddDays(int.Parse(ExpireAfterDaysTextBox.Text));
            else
                post.PollExpirationDate = DateTime.MinValue;


            // Persist Poll Answers Order
            List<PollItem> existingPollItems = post.GetPollItems();
            // Order numbers start at 0 and follow the list order built by the callbacks.
            int sortOrder = 0;
            List<PollItemContainer> pollItems = GetPollItems();
            // With any answers present, the post is flagged as carrying poll media and the
            // AnswerIDs of already-saved answers are joined in order into "PollItemIndexes"; new
            // answers with empty IDs are skipped, so IDs "5", "", "3" give "5,3".
            if (pollItems != null && pollItems.Count > 0)
            {
                post.SetPostMedia(Components.PostMediaType.Poll, true);
                string itemIndexes = "";
                foreach (PollItemContainer pi in pollItems)
                {
                    if (itemIndexes == "" && pi.PollItem.AnswerID != "")
                    {
                        itemIndexes = pi.PollItem.AnswerID;
                    }
                    else if (pi.PollItem.AnswerID != "")
                    {
                        itemIndexes += "," + pi.PollItem.AnswerID;
                    }
                }
                post.SetExtendedAttribute("PollItemIndexes", itemIndexes);
            }

            // New answers (empty AnswerID) are added; saved ones are updated and taken out of
            // existingPollItems so the loop below keeps them.
            foreach (PollItemContainer pi in pollItems)
            {
                pi.PollItem.OrderNumber = sortOrder++;
                if (pi.PollItem.AnswerID == string.Empty)
                    post.AddPollItem(pi.PollItem);
                else
                {
                    post.UpdatePollItem(pi.PollItem);
                    // find item and remove from existing so they aren't deleted
                    for (int count = 0; count < existingPollItems.Count; count++)
                    {
                        if (existingPollItems[count].AnswerID == pi.PollItem.AnswerID)
                        {
                            existingPollItems.RemoveAt(count);
                            break;
                        }
                    }
                }
            }

            // Whatever is still in existingPollItems was dropped from the form, so it is removed
            // from the post.
            foreach (PollItem pi in existingPollItems)
            {
                post.RemovePollItem(pi);
            }
        }

        /// <summary>
        /// Binds the form to the post, or hides it when there is no section or the user lacks poll
        /// permission.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();

            Section section = GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
            Post post = DataSource as Post;

            if (section == null || !EnableSubForm(section, post))
            {
                this.AutomatedVisible = false;
                return;
            }

            // Fields are filled from the post only on first load; on postback they keep what the
            // user posted.
            if (post != null && !Page.IsPostBack)
            {
                if (PollTitleTextBox != null)
                    PollTitleTextBox.Text = Page.Server.HtmlDecode(post.PollTitle);
                if (PollDescriptionEditor != null)
                    PollDescriptionEditor.Text = post.PollDescription;
                if (ExpireAfterDaysTextBox != null && post.PollExpirationDate != DateTime.MinValue)
                {
                    // The expiry is shown as whole days remaining, so a date three days ahead
                    // shows "3"; today or an earlier date shows "0".
                    if (post.PollExpirationDate > DateTime.Today)
                        ExpireAfterDaysTextBox.Text = post.PollExpirationDate.Subtract(DateTime.Today).Days.ToString();
                    else
                        this.ExpireAfterDaysTextBox.Text = "0";
                }
                if (IncludePollCheckBox != null)
                    IncludePollCheckBox.Checked = post.HasPoll;
            }

            // The repeater is bound only when there are answers. On postback, including callbacks,
            // the list comes from the posted form, not the post.
            List<PollItemContainer> pollItems = GetPollItems();
            if ((pollItems.Count > 0))
            {
                PollAnswerWrappedRepeater.DataSource = pollItems;
                PollAnswerWrappedRepeater.DataBind();
            }
        }

        /// <summary>
        /// Fills one answer row and appends its "answerId:textBoxUniqueID" pair to the hidden
        /// field, so two rows might give "12:x,:y" where the second is still unsaved.
        /// </summary>
        private void PollAnswerRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {

            PollItemContainer pi = e.Item.DataItem as PollItemContainer;
            switch (e.Item.ItemType)
            {
                case ListItemType.Item:
                case ListItemType.AlternatingItem:
                    // The first item clears the hidden value so each bind rebuilds it from scratch
                    // instead of appending to an earlier list.
                    if (e.Item.ItemIndex == 0)
                    {
                        AnswerInputHidden.Value = "";
                    }

                    TextBox answerTextBox = e.Item.FindControl(this.PollAnswerRepeaterAnswerTextBoxId) as TextBox;
                    IButton moveUpButton = ButtonManager.Create(e.Item.FindControl(this.PollAnswerRepeaterMoveUpButtonId));
                    IButton moveDownButton = ButtonManager.Create(e.Item.FindControl(this.PollAnswerRepeaterMoveDownButtonId));
                    IButton deleteButton = ButtonManager.Create(e.Item.FindControl(this.PollAnswerRepeaterDeleteButtonId));

                    
                    // Stored answers are HTML-encoded, so they are decoded for editing;
                    // GetPollItems encodes them again when read back.
                    answerTextBox.Text = Page.Server.HtmlDecode(pi.PollItem.Answer);
                    // Each button passes the row's text box UniqueID, which GetCallbackResult
                    // matches against PollItemContainer.ClientID.
                    moveUpButton.Attributes.Add("onclick", "MovePollItemUp('" + answerTextBox.UniqueID + "'); return false;");
                    moveDownButton.Attributes.Add("onclick", "MovePollItemDown('" + answerTextBox.UniqueID + "'); return false;");
                    deleteButton.Attributes.Add("onclick", "DeletePollItem('" + answerTextBox.UniqueID + "'); return false;");


                    // ids
                    if (AnswerInputHidden.Value.Length > 0)
                    {
                        AnswerInputHidden.Value += ",";
                    }
                    AnswerInputHidden.Value += pi.PollItem.AnswerID + ":" + answerTextBox.UniqueID;


                    break;
            }
        }

        /// <summary>
        /// Returns the current answers in display order, and returns an empty list when there is
        /// neither posted data nor a post with a poll.
        /// </summary>
        protected List<PollItemContainer> GetPollItems()
        {
            List<PollItemContainer> retVal = new List<PollItemContainer>();
            Post post = this.DataSource as Post;

            // On postback the hidden field is the source of truth. Each comma-separated entry is
            // split at its first ':' only, so the text box UniqueID stays whole. The answer text
            // is read from the form under that UniqueID and HTML-encoded, so edits typed into rows
            // are picked up.
            if (Page.IsPostBack)
            {
                // populate from POST
                string postContainedIds = Page.Request.Form[AnswerInputHidden.UniqueID];

                if (postContainedIds != null && postContainedIds != string.Empty)
                {
                    string[] theAnswers = postContainedIds.Split(',');
                    foreach (string a in theAnswers)
                    {
                        string[] idAndControl = a.Split(new char[] { ':' }, 2);
                        retVal.Add(new PollItemContainer(new PollItem(idAndControl[0], Page.Server.HtmlEncode(Page.Request.Form[idAndControl[1]]), 0), idAndControl[1]));
                    }
                }

            }
            else if (post != null && post.HasPoll)
            {
                // populate from post
                foreach (PollItem pollAnswer in post.GetPollItems())
                {
                    // Items from the stored post get an empty ClientID because no text box has
                    // rendered them yet.
                    retVal.Add(new PollItemContainer(pollAnswer, string.Empty));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Checks the poll edit permission on the section for the current user; the post argument
        /// is not used here but is passed so overrides can use it.
        /// </summary>
        protected virtual bool EnableSubForm(Section section, Post post)
        {
            return CommunityServer.Components.Permissions.ValidatePermissions(section, Permission.Am_Poll_EditPost, CSControlUtility.Instance().GetCurrentCSContext(Page).User);
        }

        /// <summary>
        /// Reports false with no section or when an Include Poll box exists and is unchecked,
        /// otherwise defers to the permission check.
        /// </summary>
        public override bool IsEnabled()
        {
            Section section = GetPropertyFromHostForm<Section>() ?? CSControlUtility.Instance().GetCurrentSection(this);
            Post post = DataSource as Post;

            if (section == null)
                return false;

            EnsureChildControls();
            if ((IncludePollCheckBox != null) && !IncludePollCheckBox.Checked)
                return false;

            return EnableSubForm(section, post);
        }

        #region Callback methods

        /// <summary>
        /// Raises the callback event handler.
        /// </summary>
        /// <param name="eventArgument">The event argument.</param>
        public void RaiseCallbackEvent(string eventArgument)
        {
            // Only stores the argument; the work happens in GetCallbackResult.
            this._callbackArgument = eventArgument;
        }

        /// <summary>
        /// Gets the callback result.
        /// </summary>
        /// <returns></returns>
        public string GetCallbackResult()
        {
            // With no stored argument there is nothing to apply, and an empty string is returned.
            if (_callbackArgument == null) return string.Empty;

            // set up controls
            EnsureChildControls();
            // A callback runs as a postback, so DataBind rebuilds the list from the posted hidden
            // field and texts before the action is applied.
            DataBind();

            // determine action
            string[] args = _callbackArgument.Split(new char[] { ':' }, 2);
            // The argument is split at its first ':' into action and target UniqueID; "Add:"
            // leaves the target empty.
            List<PollItemContainer> returnValue = GetPollItems();
            switch (args[0])
            {
                case "Add":
                    // The new answer comes from the posted new-answer box, HTML-encoded, with no
                    // AnswerID, so ApplyChangesBeforeCommit will add it.
                    returnValue.Add(new PollItemContainer(new PollItem(Page.Server.HtmlEncode(NewAnswerTextBox.Text)), string.Empty));
                    break;
                case "MoveUp":
                    // Swaps the matched row with the one above it, so moving B up in [A, B, C]
                    // gives [B, A, C]; the first row or an unmatched ID leaves the list unchanged.
                    for (int i = 0; i < returnValue.Count; i++)
                    {
                        if (returnValue[i].ClientID == args[1] && i > 0)
                        {
                            PollItemContainer tempPi = returnValue[i - 1];
                            returnValue[i - 1] = returnValue[i];
                            returnValue[i] = tempPi;
                            break;
                        }
                    }
                    break;
                case "MoveDown":
                    // Swaps the matched row with the one below it; the last row or an unmatched ID
                    // leaves the list unchanged.
                    for (int i = 0; i < returnValue.Count; i++)
                    {
                        if (returnValue[i].ClientID == args[1] && i < returnValue.Count - 1)
                        {
                            PollItemContainer tempPi = returnValue[i + 1];
                            returnValue[i + 1] = returnValue[i];
                            returnValue[i] = tempPi;
                            break;
                        }
                    }
                    break;
                case "Delete":
                    // Deletion keeps every row whose ClientID differs from the target; the stored
                    // answer is only removed later by ApplyChangesBeforeCommit.
                    List<PollItemContainer> posts = new List<PollItemContainer>();
                    foreach (PollItemContainer pi in returnValue)
                    {
                        if (pi.ClientID != args[1])
                            posts.Add(pi);
                    }
                    returnValue = posts;
                    break;
            }

            // The hidden value is cleared before rebinding so an empty list yields an empty value,
            // since ItemDataBound resets it only when a first item exists.
            AnswerInputHidden.Value = "";
            PollAnswerWrappedRepeater.DataSource = returnValue;
            PollAnswerWrappedRepeater.DataBind();

            StringWriter sw = new StringWriter();
            HtmlTextWriter output = new HtmlTextWriter(sw);
            // Only the repeater is rendered, matching the element whose innerHTML the client
            // script replaces.
            PollAnswerWrappedRepeater.RenderControl(output, false);

            // Returns the hidden value and the HTML joined by '?', the separator
            // RefreshPollContent splits on.
            return AnswerInputHidden.Value + "?" + sw.ToString();
        }

        #endregion
    

    }
}
