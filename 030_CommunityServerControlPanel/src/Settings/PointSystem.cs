/*
 * Edits the site-wide point system settings and can trigger a full recalculation of all points. On
 * the first GET, Bind copies the stored values into the form. Save runs SaveSettings, which parses
 * each factor box and marks its validator invalid on bad input; the settings are persisted only if
 * the whole page is still valid. A licensing check for the "Points" component only shows a message
 * and blocks nothing.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.ControlPanel.UI;


namespace CommunityServer.ControlPanel.Settings
{
	public class PointSystem : CommunityServer.ControlPanel.UI.BaseToolsPage
	{
		#region Protected Controls
		//Point System
        protected CommunityServer.ControlPanel.Controls.YesNoRadioButtonList EnablePointSystem;
        protected CommunityServer.ControlPanel.Controls.DisplayLevelDropDownList PointsPostDisplayLevel;
        protected CommunityServer.ControlPanel.Controls.DisplayLevelDropDownList PointsUserDisplayLevel;
        protected System.Web.UI.WebControls.TextBox PointsPostFactor;
        protected System.Web.UI.WebControls.TextBox PointsReplyFactor;
        protected System.Web.UI.WebControls.TextBox PointsReplierFactor;
        protected System.Web.UI.WebControls.TextBox PointsVerifiedAnswerFactor;
        protected System.Web.UI.WebControls.TextBox PointsRatingFactor;
        protected System.Web.UI.WebControls.TextBox PointsDownloadFactor;
        protected System.Web.UI.WebControls.TextBox PointsDownloaderFactor;
        protected System.Web.UI.WebControls.TextBox PointsFavoritePostFactor;
        protected System.Web.UI.WebControls.TextBox PointsFavoriteUserFactor;
        protected System.Web.UI.WebControls.TextBox PointsRaterFactor;
        protected System.Web.UI.WebControls.TextBox WikiCommentsFactor;
        protected System.Web.UI.WebControls.TextBox WikiEditsFactor;
        protected System.Web.UI.WebControls.TextBox WikiNewPageFactor;
        protected System.Web.UI.WebControls.RequiredFieldValidator PointsPostFactorValidator;
        protected System.Web.UI.WebControls.RequiredFieldValidator PointsReplyFactorValidator;
        protected System.Web.UI.WebControls.RequiredFieldValidator PointsReplierFactorValidator;
        protected System.Web.UI.WebControls.RequiredFieldValidator PointsVerifiedAnswerFactorValidator;
        protected System.Web.UI.WebControls.RequiredFieldValidator PointsRatingFactorValidator;
        protected System.Web.UI.WebControls.RequiredFieldValidator PointsDownloadFactorValidator;
        protected System.Web.UI.WebControls.RequiredFieldValidator PointsDownloaderFactorValidator;
        protected System.Web.UI.WebControls.RequiredFieldValidator PointsFavoritePostFactorValidator;
        protected System.Web.UI.WebControls.RequiredFieldValidator PointsFavoriteUserFactorValidator;
        protected System.Web.UI.WebControls.RequiredFieldValidator PointsRaterFactorValidator;
        protected System.Web.UI.WebControls.Button CalculateButton;
        protected CommunityServer.ControlPanel.Controls.StatusMessage LicenseMessage;
        protected CommunityServer.ControlPanel.Controls.StatusMessage Status;
        protected CommunityServer.ControlPanel.Controls.ControlPanelSelectedNavigation SelectedNavigation1;
        protected CommunityServer.ControlPanel.Controls.ResourceControl RegionTitle;
        protected CommunityServer.ControlPanel.Controls.ResourceLinkButton SaveButton;

		#endregion
		#region OnInit, Page_Load

		protected override void OnInit(EventArgs e)
		{
			CalculateButton.Click += new System.EventHandler(CalculateButton_Click);
			SaveButton.Click += new System.EventHandler(SaveButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
            base.OnInit(e);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
            // When the component is not licensed, only a license message is shown; the form still
            // loads and can still save.
            if (!Valbeto.Registration.Licensing.CommunityServer.IsComponentEnabled("Points"))
            {
                LicenseMessage.Success = false;
                LicenseMessage.IsLicenseMessage = true;
                LicenseMessage.ResourceName = "Admin_SiteSettings_Points_RequireLicense";
                LicenseMessage.Visible=true;
            }

			// Binding only on the first GET keeps posted values from being overwritten before the
			// click handlers read them.
			if(!Page.IsPostBack)
			{
				Bind();
			}
		}
		#endregion

		#region Binding
		protected void Bind()
		{
			SiteSettings settings = CSContext.Current.SiteSettings;

			Status.Visible = false;

			SaveButton.Text = ResourceManager.GetString("Save");
			CalculateButton.Text = ResourceManager.GetString("Calculate");
			
			/* POINT SYSTEM */
			EnablePointSystem.SelectedValue = settings.EnablePointSystem;
			PointsPostDisplayLevel.SelectedValue = settings.PointsPostDisplayLevel;
			PointsUserDisplayLevel.SelectedValue = settings.PointsUserDisplayLevel;
			PointsPostFactor.Text = settings.PointsPostFactor.ToString();
			PointsReplyFactor.Text = settings.PointsReplyFactor.ToString();
			PointsReplierFactor.Text = settings.PointsReplierFactor.ToString();
			PointsVerifiedAnswerFactor.Text = settings.PointsVerifiedAnswerFactor.ToString();
			PointsRatingFactor.Text = settings.PointsRatingFactor.ToString();
			PointsDownloadFactor.Text = settings.PointsDownloadFactor.ToString();
			PointsDownloaderFactor.Text = settings.PointsDownloaderFactor.ToString();
			PointsFavoritePostFactor.Text = settings.PointsFavoritePostFactor.ToString();
			PointsFavoriteUserFactor.Text = settings.PointsFavoriteUserFactor.ToString();
			PointsRaterFactor.Text = settings.PointsRaterFactor.ToString();
			WikiCommentsFactor.Text = settings.WikiCommentsFactor.ToString();
			WikiEditsFactor.Text = settings.WikiEditsFactor.ToString();
			WikiNewPageFactor.Text = settings.WikiNewPageFactor.ToString();
		}
		#endregion

		/// <summary>
		/// Runs a full recalculation through PointsHelper and reports the boolean result in the
		/// status message. It does not read or save the form.
		/// </summary>
		private void CalculateButton_Click(object sender, System.EventArgs e)
		{
			bool success = CommunityServer.Points.PointsHelper.CalculateAllPoints();

			if (success)
			{
				Status.Success = true;
				Status.ResourceName = "Admin_SiteSettings_Points_Calculate_Success";
			}
			else
			{
				Status.Success = false;
				Status.ResourceName = "Admin_SiteSettings_Points_Calculate_Failure";
			}
			Status.Visible= true;

		}

		#region SaveButton_Click

		/// <summary>
		/// SaveSettings must run before Page.IsValid is read, because that is where the parse
		/// checks mark validators invalid. Page.IsValid then reflects those marks along with the
		/// required-field checks.
		/// </summary>
		private void SaveButton_Click(object sender, System.EventArgs e)
		{
			SiteSettings settings = CSContext.Current.SiteSettings;
			SaveSettings(settings);

			if(Page.IsValid)
			{
				Status.Success = true;
				Status.ResourceName = "Admin_SiteSettings_StatusSuccess";
				// On success, page-level DataBind re-binds the controls after the save.
				DataBind();
			}
			else
			{
				Status.Success = false;
				Status.ResourceName = "Admin_SiteSettings_StatusFailed";
			}
			Status.Visible = true;

		}

		#endregion
		private void InitializeComponent()
		{

		}
		#region SaveSettings

		/// <summary>
		/// Save selections to the site settings
		/// </summary>
		protected virtual void SaveSettings(CommunityServer.Components.SiteSettings settings)
		{
			// The three selection values are copied with no validation.
			settings.EnablePointSystem = EnablePointSystem.SelectedValue;
			settings.PointsPostDisplayLevel = PointsPostDisplayLevel.SelectedValue;
			settings.PointsUserDisplayLevel = PointsUserDisplayLevel.SelectedValue;
			
			// Each factor follows the same pattern. Text that is not a number, such as "" or
			// "abc", or that is too large for an int, such as "99999999999", makes int.Parse
			// throw; the catch marks the matching validator invalid and the setting keeps its
			// earlier value. A negative number, such as "-5", is already stored on the settings
			// object before its validator is marked invalid.
			try 
			{
				settings.PointsPostFactor = int.Parse(PointsPostFactor.Text);
				if(settings.PointsPostFactor < 0) 
				{
					PointsPostFactorValidator.IsValid = false;
				}
			}
			catch 
			{
				PointsPostFactorValidator.IsValid = false;
			}

			try 
			{
				settings.PointsReplyFactor = int.Parse(PointsReplyFactor.Text);
				if(settings.PointsReplyFactor < 0) 
				{
					PointsReplyFactorValidator.IsValid = false;
				}
			}
			catch 
			{
				PointsReplyFactorValidator.IsValid = false;
			}

			try 
			{
				settings.PointsReplierFactor = int.Parse(PointsReplierFactor.Text);
				if(settings.PointsReplierFactor < 0) 
				{
					PointsReplierFactorValidator.IsValid = false;
				}
			}
			catch 
			{
				PointsReplierFactorValidator.IsValid = false;
			}

			try 
			{
				settings.PointsVerifiedAnswerFactor = int.Parse(PointsVerifiedAnswerFactor.Text);
				if(settings.PointsVerifiedAnswerFactor < 0) 
				{
					PointsVerifiedAnswerFactorValidator.IsValid = false;
				}
			}
			catch 
			{
				PointsVerifiedAnswerFactorValidator.IsValid = false;
			}

			try 
			{
				settings.PointsRatingFactor = int.Parse(PointsRatingFactor.Text);
				if(settings.PointsRatingFactor < 0) 
				{
					PointsRatingFactorValidator.IsValid = false;
				}
			}
			catch 
			{
				PointsRatingFactorValidator.IsValid = false;
			}

			try 
			{
				settings.PointsDownloadFactor = int.Parse(PointsDownloadFactor.Text);
				if(settings.PointsDownloadFactor < 0) 
				{
					PointsDownloadFactorValidator.IsValid = false;
				}
			}
			catch 
			{
				PointsDownloadFactorValidator.IsValid = false;
			}

			try 
			{
				settings.PointsDownloaderFactor = int.Parse(PointsDownloaderFactor.Text);
				if(settings.PointsDownloaderFactor < 0) 
				{
					PointsDownloaderFactorValidator.IsValid = false;
				}
			}
			catch 
			{
				PointsDownloaderFactorValidator.IsValid = false;
			}

			try 
			{
				settings.PointsFavoritePostFactor = int.Parse(PointsFavoritePostFactor.Text);
				if(settings.PointsFavoritePostFactor < 0) 
				{
					PointsFavoritePostFactorValidator.IsValid = false;
				}
			}
			catch 
			{
				PointsFavoritePostFactorValidator.IsValid = false;
			}

			try 
			{
				settings.PointsFavoriteUserFactor = int.Parse(PointsFavoriteUserFactor.Text);
				if(settings.PointsFavoriteUserFactor < 0) 
				{
					PointsFavoriteUserFactorValidator.IsValid = false;
				}
			}
			catch 
			{
				PointsFavoriteUserFactorValidator.IsValid = false;
			}

			try 
			{
				settings.PointsRaterFactor = int.Parse(PointsRaterFactor.Text);
				if(settings.PointsRaterFactor < 0) 
				{
					PointsRaterFactorValidator.IsValid = false;
				}
			}
			catch 
			{
				PointsRaterFactorValidator.IsValid = false;
			}

		    // The three wiki factors have no validators. Text that does not parse leaves the
		    // earlier value unchanged and does not block the save.
		    int temp=0;
            if (int.TryParse(WikiCommentsFactor.Text, out temp))
                settings.WikiCommentsFactor = temp;

            if (int.TryParse(WikiEditsFactor.Text, out temp))
                settings.WikiEditsFactor = temp;

            if (int.TryParse(WikiNewPageFactor.Text, out temp))
                settings.WikiNewPageFactor = temp;
            
            // Persists only when every validator passed. If it fails, the changes stay only on the
            // in-memory settings object and are not saved.
            if (Page.IsValid)
                CommunityServer.Components.SiteSettingsManager.Save(settings);
			
			
		}
		#endregion
	}
}
