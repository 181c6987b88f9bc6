/*
 * Lets a signed-in user upload a file into a user folder. AttachChildControls finds the file
 * input, the save button and an optional message text by the IDs kept in ViewState, and wires up
 * the save click. DataBind hides the form for anonymous users, when user file storage is off, or
 * when the current folder belongs to another user. On click the same checks run again, together
 * with a check for a non-empty posted file. The file is then stored through
 * UserFiles.AddUpdateUserFile and SuccessActions run with the new UserFile; a CSException shows
 * its HTML-encoded message instead.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class AddUserFileForm : WrappedFormBase
	{
		#region Private Properties

        private Actions _successActions;
        private HtmlInputFile FileHtmlInputFile;
		private IButton SaveButton;
        private IText MessageText;
		#endregion

		#region Actions Proprties
        [DefaultValue(null)]
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Defines the actions to take when the folder is added successfully")]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            // Replacing the actions removes the old instance from Controls before adding the new
            // one, so only the current Actions object is a child control; assigning null just
            // removes it.
            set 
            {
                if (_successActions != null)
                    Controls.Remove(_successActions);
                _successActions = value; 
                if (_successActions != null)
                    Controls.Add(_successActions);
            }
        }
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the ID of the file upload control that will hold the uploaded file
		/// </summary>
		public String FileHtmlInputFileId
		{
			// An unset ID reads as an empty string, never null.
			get { return ViewState["FileHtmlInputFileId"] as String ?? string.Empty; }
			set { ViewState["FileHtmlInputFileId"] = value; }
		}

		/// <summary>
		/// Gets or sets the id of the save button
		/// </summary>
		public String SaveButtonId
		{
			get { return ViewState["SaveButtonId"] as String ?? string.Empty; }
			set { ViewState["SaveButtonId"] = value; }
		}

        /// <summary>
        /// Gets or sets the id of an optional message text that can be included on the form
        /// </summary>
        public String MessageTextId
        {
            get { return ViewState["MessageTextId"] as String ?? string.Empty; }
            set { ViewState["MessageTextId"] = value; }
        }

		#endregion

		#region AbstractUserUploadForm Events

		protected override void AttachChildControls()
		{
			// The file input and the save button are required and cause a throw below if they are
			// missing. MessageText may stay null, and its one use checks for that.
			FileHtmlInputFile = CSControlUtility.Instance().FindControl(this, FileHtmlInputFileId) as HtmlInputFile;
			SaveButton = CSControlUtility.Instance().FindButtonControl(this, SaveButtonId);
            MessageText = CSControlUtility.Instance().FindTextControl(this, MessageTextId);

			if (FileHtmlInputFile == null || SaveButton == null)
				throw new InvalidOperationException("FileHtmlInputFileId and SaveButtonId must be valid controls to render an AddUserFileForm");

            SaveButton.Click += SaveButton_Click;
		}

        #region Adding attribute controls

        /// <summary>
        /// Puts SuccessActions into Controls ahead of the controls the base adds.
        /// </summary>
        protected override void AddPropertyControls()
        {
            if (SuccessActions != null)
                Controls.Add(SuccessActions);
            base.AddPropertyControls();
        }

        #endregion

        public override void DataBind()
        {
            base.DataBind();

            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);

            UserFolder folder = CSControlUtility.Instance().GetCurrentUserFolder(this);

            // A null folder does not hide the form; only a folder whose UserID differs from the
            // current user's does.
            if (context.User.IsAnonymous || !context.SiteSettings.EnableUserFileStorage || (folder != null && folder.UserID != context.User.UserID))
            {
                AutomatedVisible = false;
            }
        }
		#endregion

		#region Button Handler
		private void SaveButton_Click(Object sender, EventArgs e)
		{
            // Stops when a validating button's page validation failed or the form's own IsValid
            // check fails.
            if ((SaveButton.CausesValidation && !Page.IsValid) || !IsValid())
                return;

            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
            UserFolder folder = CSControlUtility.Instance().GetCurrentUserFolder(this);

            // The checks run again at post time rather than relying on DataBind having hidden the
            // form. A missing file, or one with ContentLength 0, also ends here quietly with no
            // message.
            if (context.User.IsAnonymous || !context.SiteSettings.EnableUserFileStorage || (folder != null && folder.UserID != context.User.UserID) ||
				FileHtmlInputFile.PostedFile == null || FileHtmlInputFile.PostedFile.ContentLength <= 0)
            {
                return;
            }

            try
            {
                // Stores the file under folder.UserID; the check above has already rejected
                // folders owned by anyone else.
                UserFile file = UserFiles.AddUpdateUserFile(folder.UserID, 
                    FileHtmlInputFile.PostedFile.FileName, 
                    FileHtmlInputFile.PostedFile.InputStream, 
                    folder);

                if (SuccessActions != null)
                    SuccessActions.Execute(this, file);
            }
            catch (CSException ex)
            {
                // Only CSException is caught, and any other exception propagates. The message is
                // HTML-encoded before it goes into the text control.
                if (MessageText != null) MessageText.Text = Globals.HtmlEncode(ex.Message);
            }
		}

		#endregion
	}
}
