/*
 * Lets the signed-in user change their avatar using controls the page supplies by ID.
 * AttachChildControls finds the URL text box, the enable check box, the selectable-avatar list,
 * the file input and the upload, submit and remove buttons, fills the list and wires the click
 * handlers. DataBind then hides the whole form, or single inputs, according to site settings, and
 * on the first request copies the user's current avatar state into the check box and the remove
 * button. Each click handler changes the cached user from DataSource, runs the sub-forms before
 * and after Users.UpdateUser, and then runs SuccessActions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
  /// <summary>
  /// Allows a user to edit his avatar settings.
  /// </summary>
  public class EditUserAvatarForm : WrappedFormBase
  {
    TextBox AvatarUrlTextBox;
    CheckBox EnableAvatarCheckBox;
    RadioButtonList SelectableAvatarsRadioButtonList;
    IButton UploadAvatarButton;
    IButton SubmitButton;
    IButton RemoveAvatarButton;
    HtmlInputFile UploadAvatarHtmlInputFile;
    Actions _successActions;
    User _user;

    /// <summary>
    /// Gets or sets the actions to take when the user avatar is edited successfully.
    /// </summary>
    [Browsable(false), DefaultValue((string)null), Description("Defines the actions to take when the user avatar is edited successfully"), PersistenceMode(PersistenceMode.InnerProperty)]
    public virtual Actions SuccessActions
    {
      get { return _successActions; }
      // Removing the previous Actions from Controls first means that replacing the value does not
      // leave the old instance in the control tree.
      set
      {
        if (_successActions != null)
          Controls.Remove(_successActions);

        _successActions = value;

        if (_successActions != null)
          Controls.Add(_successActions);
      }
    }

    public string SubFormIds
    {
      get { return InternalSubFormIds; }
      set { InternalSubFormIds = value; }
    }

    /// <summary>
    /// The user is fetched once through GetUserWithWriteableProfile and cached in _user, so
    /// DataBind and every click handler work on the same object. The setter always throws, so this
    /// form can only edit that user.
    /// </summary>
    public override object DataSource
    {
      get
      {
        if (_user == null)
        {
          _user = Users.GetUserWithWriteableProfile();
        }
        return _user;
      }

      set { throw new InvalidOperationException("The DataSource on an EditUserAvatarForm cannot be set"); }
    }

    /// <summary>
    /// Gets or sets the height of the selectable avatar image.
    /// </summary>
    /// <value>The height of the image.</value>
    public virtual int SelectableAvatarHeight
    {
      // Falls back to the site's AvatarHeight whenever nothing was stored in ViewState. The
      // fallback is read again on each call and is never saved.
      get { return (int)(ViewState["SelectableAvatarHeight"] ?? (CSControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.AvatarHeight)); }
      set { ViewState["SelectableAvatarHeight"] = value; }
    }

    /// <summary>
    /// Gets or sets the width of the selectable avatar image.
    /// </summary>
    /// <value>The width of the image.</value>
    public virtual int SelectableAvatarWidth
    {
      // Falls back to the site's AvatarWidth in the same way, and is passed along with the height
      // when the list items are built.
      get { return (int)(ViewState["SelectableAvatarWidth"] ?? (CSControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.AvatarWidth)); }
      set { ViewState["SelectableAvatarWidth"] = value; }
    }

    public string AvatarUrlTextBoxId
    {
      get { return ((string)ViewState["AvatarUrlTextBoxId"]) ?? string.Empty; }
      set { ViewState["AvatarUrlTextBoxId"] = value; }
    }

    public string SelectableAvatarsRadioButtonListId
    {
      get { return ((string)ViewState["SelectableAvatarsRadioButtonListId"]) ?? string.Empty; }
      set { ViewState["SelectableAvatarsRadioButtonListId"] = value; }
    }

    public string EnableAvatarCheckBoxId
    {
      get { return ((string)ViewState["EnableAvatarCheckBoxId"]) ?? string.Empty; }
      set { ViewState["EnableAvatarCheckBoxId"] = value; }
    }
    public string UploadAvatarButtonId
    {
      get { return ((string)ViewState["UploadAvatarButtonId"]) ?? string.Empty; }
      set { ViewState["UploadAvatarButtonId"] = value; }
    }
    public string UploadAvatarHtmlInputFileId
    {
      get { return ((string)ViewState["UploadAvatarHtmlInputFileId"]) ?? string.Empty; }
      set { ViewState["UploadAvatarHtmlInputFileId"] = value; }
    }
    public string SubmitButtonId
    {
      get { return ((string)ViewState["SubmitButtonId"]) ?? string.Empty; }
      set { ViewState["SubmitButtonId"] = value; }
    }
    public string RemoveAvatarButtonId
    {
      get { return ((string)ViewState["RemoveAvatarButtonId"]) ?? string.Empty; }
      set { ViewState["RemoveAvatarButtonId"] = value; }
    }
    protected override void AddPropertyControls()
    {
      if (SuccessActions != null) Controls.Add(SuccessActions);
      base.AddPropertyControls();
    }

    protected override void AttachChildControls()
    {
      AvatarUrlTextBox = CSControlUtility.Instance().FindControl(this, AvatarUrlTextBoxId) as TextBox;
      EnableAvatarCheckBox = CSControlUtility.Instance().FindControl(this, EnableAvatarCheckBoxId) as CheckBox;
      UploadAvatarButton = CSControlUtility.Instance().FindButtonControl(this, UploadAvatarButtonId);
      UploadAvatarHtmlInputFile = CSControlUtility.Instance().FindControl(this, UploadAvatarHtmlInputFileId) as HtmlInputFile;
      SelectableAvatarsRadioButtonList = CSControlUtility.Instance().FindControl(this, SelectableAvatarsRadioButtonListId) as RadioButtonList;
      SubmitButton = CSControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
      RemoveAvatarButton = CSControlUtility.Instance().FindButtonControl(this, RemoveAvatarButtonId);

      // Uploading needs the button, which starts it, and the file input, which supplies the
      // stream. If exactly one of the two resolves, the form throws.
      if ((UploadAvatarButton != null) != (UploadAvatarHtmlInputFile != null))
      {
        throw new InvalidOperationException("UploadAvatarButtonId and UploadAvatarHtmlInputFileId must either both be valid controls or both be undefined");
      }

      // At least one of the three buttons must resolve, because without one the form has no way to
      // commit a change.
      if (UploadAvatarButton == null && SubmitButton == null && RemoveAvatarButton == null)
      {
        throw new InvalidOperationException("Either UploadAvatarButtonId or SubmitButtonId or RemoveAvatarButtonId must be defined");
      }

      if (UploadAvatarButton != null)
      {
        UploadAvatarButton.Click += UploadAvatarButton_Click;
      }

      if (SubmitButton != null)
      {
        SubmitButton.Click += SubmitButton_Click;
      }

      if (RemoveAvatarButton != null)
      {
        RemoveAvatarButton.Click += RemoveAvatarButton_Click;
      }
      if (SelectableAvatarsRadioButtonList != null)
      {
        // The list is rebuilt each time the controls are attached. When no avatars exist it is
        // hidden, and DataBind leaves it hidden, because DataBind only touches a list that has
        // items.
        List<ICentralizedFile> avatars = SelectableAvatars.GetAvatars();
        if (avatars.Count == 0)
        {
          SelectableAvatarsRadioButtonList.Visible = false;
        }
        else
        {
          string oldValue = SelectableAvatarsRadioButtonList.SelectedValue;
          SelectableAvatarsRadioButtonList.Items.Clear();
          foreach (ICentralizedFile file in avatars)
          {
            // The item text is markup from selectableAvatarFormat, and the item value is the
            // escaped download URL that SubmitButton_Click copies into AvatarUrl. For example,
            // with height 60 and width 80 the resized image sits in a span styled
            // line-height:60px;width:80px.
            SelectableAvatarsRadioButtonList.Items.Add(new ListItem(string.Format(selectableAvatarFormat, SelectableAvatarHeight, SelectableAvatarWidth, SiteUrls.Instance().ResizedImage(file, SelectableAvatarWidth, SelectableAvatarHeight)), Globals.GetApplicationEscapedUrl(CentralizedFileStorageProvider.GetGenericDownloadUrl(file))));
          }
        }
      }

    }

    public override void DataBind()
    {
      base.DataBind();

      User u = DataSource as User;
      CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
      bool enableAvatars = (!context.User.IsAnonymous && context.SiteSettings.EnableAvatars);
      // A missing user, an unauthenticated request, an anonymous user or avatars turned off hides
      // the entire form. The early return leaves every input with its markup defaults.
      if ((u == null) || (!context.IsAuthenticated) || (!enableAvatars))
      {
        AutomatedVisible = false;
        return;
      }

      // Each input's visibility follows its own site setting: remote URLs, selectable avatars and
      // uploads.
      if (AvatarUrlTextBox != null)
      {
        AvatarUrlTextBox.Visible = context.SiteSettings.EnableRemoteAvatars;
      }

      if (SelectableAvatarsRadioButtonList != null && SelectableAvatarsRadioButtonList.Items.Count > 0)
      {
        SelectableAvatarsRadioButtonList.Visible = context.SiteSettings.EnableSelectableAvatars;
      }

      if (UploadAvatarButton != null && UploadAvatarHtmlInputFile != null)
      {
        UploadAvatarButton.Visible = UploadAvatarHtmlInputFile.Visible = context.SiteSettings.EnableUploadedAvatars;
      }

      // Runs only on the first request, so the check box state posted back by the user is not
      // overwritten.
      if (!Page.IsPostBack)
      {
        if (EnableAvatarCheckBox != null)
        {
          // While the avatar is unapproved, the check box is cleared and disabled, so the avatar
          // cannot be enabled from this form.
          if (!u.IsAvatarApproved)
          {
            EnableAvatarCheckBox.Enabled = false;
            EnableAvatarCheckBox.Checked = false;
          }
          else
          {
            EnableAvatarCheckBox.Enabled = true;
            EnableAvatarCheckBox.Checked = u.EnableAvatar;
          }
        }
        // Remove is shown only when the user has a non-empty avatar URL and the avatar is enabled.
        if (RemoveAvatarButton != null && !string.IsNullOrEmpty(u.AvatarUrl) && u.EnableAvatar)
        {
          RemoveAvatarButton.Visible = true;
        }
        else if (RemoveAvatarButton != null)
        {
          RemoveAvatarButton.Visible = false;
        }
      }
    }

    private void RemoveAvatarButton_Click(object sender, EventArgs e)
    {
      CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
      User u = DataSource as User;

      if (u == null || !IsValid()) { return; }

      // Only the enable flag is cleared; AvatarUrl is kept, so the same image comes back if the
      // avatar is enabled again.
      u.EnableAvatar = false;
      // Sub-forms see the changed user before it is saved and again after Users.UpdateUser
      // succeeds.
      ExecuteSubFormsBeforeCommit(u);
      Users.UpdateUser(u);
      ExecuteSubFormsAfterCommit(u);

      if (SuccessActions != null) SuccessActions.Execute(this, u);
    }

    void UploadAvatarButton_Click(object sender, EventArgs e)
    {
      CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
      User u = DataSource as User;

      // IsValid returns false whenever avatars are off for this user, so nothing is saved in that
      // case.
      if (u == null || !IsValid()) { return; }

      // A missing file or a zero-length upload ends the handler without saving anything.
      if (UploadAvatarHtmlInputFile.PostedFile == null || UploadAvatarHtmlInputFile.PostedFile.ContentLength < 1)
        return;

      // Avatars.UpdateAvatar receives the user ID and the upload stream, and the URL it returns
      // becomes the user's AvatarUrl.
      u.AvatarUrl = Avatars.UpdateAvatar(u.UserID, UploadAvatarHtmlInputFile.PostedFile.InputStream);

      if (AvatarUrlTextBox != null)
      {
        // The new URL is mirrored into the text box only when remote avatars are allowed.
        if (context.SiteSettings.EnableRemoteAvatars)
          AvatarUrlTextBox.Text = u.AvatarUrl;
      }

			if (EnableAvatarCheckBox != null)
				u.EnableAvatar = EnableAvatarCheckBox.Checked; 
      
      ExecuteSubFormsBeforeCommit(u);
      Users.UpdateUser(u);
      ExecuteSubFormsAfterCommit(u);

      if (SuccessActions != null) SuccessActions.Execute(this, u);
    }

    /// <summary>
    /// Placeholder {0} is the line height and {1} the width, both in pixels; {2} is the image
    /// source.
    /// </summary>
    private string selectableAvatarFormat = "<span style=\"line-height:{0}px;width:{1}px;\"><img src=\"{2}\" alt=\"\" align=\"absmiddle\" /></span>";
    void SubmitButton_Click(object sender, EventArgs e)
    {
      if (SubmitButton.CausesValidation)
      {
        if (!(Page.IsValid) && !IsValid())
        { return; }
      }

      User u = DataSource as User;

      if (u == null)
        return;

      CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);

      // Precedence: a selectable avatar is used first, then a text-box URL that passes
      // IsValidHttpUrl, and then the URL is cleared when neither remote nor uploaded avatars are
      // allowed. When no branch applies, AvatarUrl stays unchanged.
      if (SelectableAvatarsRadioButtonList != null && context.SiteSettings.EnableSelectableAvatars && SelectableAvatarsRadioButtonList.SelectedValue != null)
      {
        u.AvatarUrl = Globals.GetApplicationEscapedUrl(SelectableAvatarsRadioButtonList.SelectedValue);
      }

      else if (AvatarUrlTextBox != null && context.SiteSettings.EnableRemoteAvatars && Globals.IsValidHttpUrl(AvatarUrlTextBox.Text))
      {
        u.AvatarUrl = AvatarUrlTextBox.Text;
      }

      else if (!context.SiteSettings.EnableRemoteAvatars && !context.SiteSettings.EnableUploadedAvatars)
      {
        // only selectable avatars...no avatar url selected: clear the selected item
        u.AvatarUrl = string.Empty;
      }
      // The check box applies whichever branch set the URL, including when the URL was left
      // unchanged.
      if (EnableAvatarCheckBox != null)
        u.EnableAvatar = EnableAvatarCheckBox.Checked;

      ExecuteSubFormsBeforeCommit(u);
      Users.UpdateUser(u);
      ExecuteSubFormsAfterCommit(u);

      if (SuccessActions != null) SuccessActions.Execute(this, u);
    }

    /// <summary>
    /// Determines whether this instance is valid.
    /// </summary>
    /// <returns>
    /// 	<c>true</c> if this instance is valid; otherwise, <c>false</c>.
    /// </returns>
    public override bool IsValid()
    {
      // Returns false for anonymous users or when the site has avatars off, before any base
      // validation runs. The remove and upload handlers rely on this to do nothing in that case.
      CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
      bool enableAvatars = (!context.User.IsAnonymous && context.SiteSettings.EnableAvatars);

      if (!enableAvatars)
        return enableAvatars;

      return base.IsValid();
    }
  }
}
