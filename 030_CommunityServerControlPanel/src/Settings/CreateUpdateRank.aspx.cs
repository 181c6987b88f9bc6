/*
 * Creates or edits a rank in a modal dialog: a positive RankID in the query string selects edit
 * mode, Bind fills the form on the first request, and the buttons save, delete, or remove the rank
 * image. SaveButton_Click has UpdateRank copy the form into a Rank and mark validators invalid
 * before Page.IsValid is read. It then creates or updates the rank, stores any uploaded image and
 * closes the modal.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.ControlPanel.UI;

namespace CommunityServer.ControlPanel.Settings
{
	public class CreateUpdateRank : BaseSettingsPage
	{
        protected TextBox RankName;
        protected TextBox RankMinPost;
        protected TextBox RankMaxPost;
        protected RequiredFieldValidator RankNameValidator;
        protected RequiredFieldValidator RankMinPostValidator;
        protected RequiredFieldValidator RankMaxPostValidator;
        protected CommunityServer.ControlPanel.Controls.ResourceLinkButton SaveButton;
        protected CommunityServer.ControlPanel.Controls.ResourceLinkButton DeleteButton;
        protected System.Web.UI.HtmlControls.HtmlInputFile RankImageUpload;
        protected CommunityServer.ControlPanel.Controls.ResourceLinkButton DeleteImageButton;
        protected System.Web.UI.WebControls.Image RankImage;
        /// <summary>
        /// Read from the query string on each load; any value of 0 or less means create mode.
        /// </summary>
        private int rankID = -1;
        private bool _isEdit = false;

		protected virtual bool IsEdit
		{
			get{ return _isEdit; }
			set{ _isEdit = value; } 
		}

		override protected void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.Page_Load);

			SaveButton.Click += new EventHandler(this.SaveButton_Click);
			DeleteButton.Click += new EventHandler(this.DeleteButton_Click);
			DeleteImageButton.Click += new EventHandler(this.DeleteImageButton_Click);
			// Single quotes in the confirmation text are escaped so the text stays inside the
			// JavaScript string literal.
			DeleteButton.Attributes["onclick"] = string.Format("return confirm('{0}');",
                ControlPanel.Components.ResourceManager.GetString("CP_CreateUpdateRank_DeleteConfirmation").Replace("'", "\\'"));
			base.OnInit (e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			CSContext csContext = CSContext.Current;

            // Determine if we are in create or edit mode
            rankID = csContext.GetIntFromQueryString("RankID", -1);
            // Edit mode is recomputed from the query string on every request, postbacks included,
            // because _isEdit is an ordinary field and is not persisted.
            if (rankID > 0)
            {
				_isEdit = true;
			}


			if (!Page.IsPostBack)
			{
                Bind();
                // In edit mode, a query string with delete=1 makes a startup script click the
                // delete button in the browser.
                if (_isEdit && csContext.GetIntFromQueryString("delete", -1) == 1)
                {
                    Page.ClientScript.RegisterStartupScript(typeof(CreateUpdateRank), "delete_click",
                        string.Format("<script type=\"text/javascript\">\n// <![CDATA[\n{0}.click();\n// ]]>\n</script>", DeleteButton.ClientID), false);
                }
			}
		}


		#region Databinding
		protected void Bind()
		{
            // Image controls start hidden and are shown only for an existing rank with an icon
            // URL; DeleteImageButton_Click relies on this reset when it rebinds.
            RankImage.Visible = false;
            DeleteImageButton.Visible = false;

			if(IsEdit)
			{
                Rank rank = Ranks.GetRank(rankID);
                // An unknown rank ID leaves the form empty and the delete button at its existing
                // visibility.
                if (rank != null)
                {
                    RankName.Text = rank.RankName;
                    RankMinPost.Text = rank.PostingCountMinimum.ToString();
                    RankMaxPost.Text = rank.PostingCountMaximum.ToString();
                    DeleteButton.Visible = true;

                    // Set our page title
                    Head.AddTitle(string.Format(ControlPanel.Components.ResourceManager.GetString("CP_CreateUpdateRank_Title_Edit"), rank.RankName), Context);

                    // Get the ranks image
                    if (!Globals.IsNullorEmpty(rank.RankIconUrl))
                    {
                        RankImage.Visible = true;
                        DeleteImageButton.Visible = true;

                        RankImage.ImageUrl = rank.RankIconUrl;
                        RankImage.AlternateText = rank.RankName;
                    }
                }
			}
			else
			{
                Head.AddTitle(ControlPanel.Components.ResourceManager.GetString("CP_CreateUpdateRank_Title_Add"), Context);
				DeleteButton.Visible = false;
			}					
		}

        protected void DeleteRank()
        {
            Rank rank = Ranks.GetRank(rankID);
            Ranks.DeleteRank(rank);
        }

        /// <summary>
        /// Copies the form into currentRank and reports problems by marking validators invalid
        /// rather than through its return value, which is false only when a text box is missing.
        /// Page.Validate runs first so it does not overwrite the manual IsValid settings. Counts
        /// that cannot be parsed leave the rank's previous values in place.
        /// </summary>
        protected bool UpdateRank(Rank currentRank)
        {
            RankNameValidator.Enabled = true;
            RankMinPostValidator.Enabled = true;
            RankMaxPostValidator.Enabled = true;
            
            if (RankName == null || RankMinPost == null || RankMaxPost == null)
            {
                return false;
            }

            // Validate the required fields
            Page.Validate();

            if (RankName.Text.Trim() == string.Empty)
            {
                RankNameValidator.IsValid = false;
            }

            if (RankMinPost.Text.Trim() == string.Empty)
            {
                RankMinPostValidator.IsValid = false;
            }

            if (RankMaxPost.Text.Trim() == string.Empty)
            {
                RankMaxPostValidator.IsValid = false;
            }

            currentRank.RankName = RankName.Text.Trim();

            // A name already used by another rank is rejected; a rank keeping its own name passes
            // because only other ranks have a different RankId.
            ArrayList ranks = Ranks.GetRanks();
            foreach (Rank rank in ranks)
            {
                if (rank.RankName == currentRank.RankName && rank.RankId != currentRank.RankId)
                {
                    RankNameValidator.IsValid = false;
                    break;
                }
            }

            try
            {
                currentRank.PostingCountMinimum = Int32.Parse(RankMinPost.Text);
            }
            catch
            {
                RankMinPostValidator.IsValid = false;
            }

            try
            {
                currentRank.PostingCountMaximum = Int32.Parse(RankMaxPost.Text);
            }
            catch
            {
                RankMaxPostValidator.IsValid = false;
            }

            // The range must be strictly increasing: a minimum of 10 with a maximum of 10 fails,
            // while 10 with 11 passes.
            if ((currentRank.PostingCountMinimum >= currentRank.PostingCountMaximum))
            {
                RankMaxPostValidator.IsValid = false;
            }
            
            return true;
        }

        private void UpdateImage(Rank rank, HttpPostedFile postedFile)
        {
            // With no file chosen the length is zero, and the existing image is kept.
            if (postedFile.ContentLength <= 0)
            {
                return;
            }

            using (Stream fileStream = postedFile.InputStream)
            {
                // Path.GetFileName drops any client-side directory included in the uploaded name.
                Ranks.SaveRankImage(rank, Path.GetFileName(postedFile.FileName), fileStream);
            }
        }
		#endregion

        #region Button Events

        private void SaveButton_Click(object sender, EventArgs e)
        {
            Rank rank;
            if (_isEdit)
            {
                rank = Ranks.GetRank(rankID);
            }
            else
            {
                rank = new Rank();
            }

            // UpdateRank must run before Page.IsValid is read so its manual validator results
            // count; the && operator guarantees that order.
            if (UpdateRank(rank) && Page.IsValid)
            {
                // A rank with a positive RankId is updated; otherwise it is created.
                if (rank.RankId > 0)
                {
                    Ranks.UpdateRank(rank);
                }
                else
                {
                    Ranks.CreateRank(rank);
                }

                UpdateImage(rank, RankImageUpload.PostedFile);

                // Closes the dialog through the parent window's modal with a startup script and
                // through Modal.ClosePage, as DeleteButton_Click also does.
                Page.ClientScript.RegisterStartupScript(typeof(CreateUpdateRank), "refresh", "<script type=\"text/javascript\">\n// <![CDATA[\nwindow.parent.Valbeto_Modal.Close();\n// ]]>\n</script>", false);
                Modal.ClosePage(this);
            }
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            DeleteRank();

            Page.ClientScript.RegisterStartupScript(typeof(CreateUpdateRank), "refresh", "<script type=\"text/javascript\">\n// <![CDATA[\nwindow.parent.Valbeto_Modal.Close();\n// ]]>\n</script>", false);
            Modal.ClosePage(this);
        }

		public void DeleteImageButton_Click(object sender, EventArgs e)
		{
			// Any failure while loading the rank or deleting its image surfaces as a CSException
			// of type UnknownError, which replaces the original exception.
			try
			{
                Rank rank = Ranks.GetRank(rankID);

				if (Page.IsValid)
                {
                    Ranks.DeleteRankImage(rank);
                    // Rebinding re-reads the rank so the image controls reflect its state after
                    // the deletion.
                    Bind();
				}
			}
			catch
			{
				throw new CSException(CSExceptionType.UnknownError);
			}
		}
        #endregion
    }
}
