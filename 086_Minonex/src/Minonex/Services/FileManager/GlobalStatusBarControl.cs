/*
 * Shows error, warning and success notices, each as an image and a label that a containing page
 * fills and switches on or off. Pair 1 is the error, pair 2 the warning and pair 3 the success
 * notice. Each Enable or Disable method changes the visibility of both parts of one pair together.
 * The properties read and write the image URLs and label texts straight on the child controls, and
 * this class keeps no state of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Minonex.Services.FileManager
{
    public class GlobalStatusBarControl : System.Web.UI.UserControl
    {
		protected System.Web.UI.WebControls.Image StatusImage1;
		protected System.Web.UI.WebControls.Label StatusLabel1;
		protected System.Web.UI.WebControls.Image StatusImage2;
		protected System.Web.UI.WebControls.Label StatusLabel2;
		protected System.Web.UI.WebControls.Image StatusImage3;
		protected System.Web.UI.WebControls.Label Notification;
		protected System.Web.UI.WebControls.Label StatusLabel3;

		
		public void EnableError ()
		{
			StatusImage1.Visible = true;
			StatusLabel1.Visible = true;
		}

		public void EnableWarning ()
		{
			StatusImage2.Visible = true;
			StatusLabel2.Visible = true;
		}

		public void EnableSucces ()
		{
			StatusImage3.Visible = true;
			StatusLabel3.Visible = true;
		}
		
		/// <summary>
		/// Disabling only hides the pair and does not clear it, so a later Enable shows the last
		/// text and image again unless they are set anew.
		/// </summary>
		public void DisableError ()
		{
			StatusImage1.Visible = false;
			StatusLabel1.Visible = false;
		}

		public void DisableWarning ()
		{
			StatusImage2.Visible = false;
			StatusLabel2.Visible = false;
		}

		public void DisableSucces ()
		{
			StatusImage3.Visible = false;
			StatusLabel3.Visible = false;
		}

		/// <summary>
		/// Callers set the image URL and message through these properties and then call the
		/// matching Enable method; setting them alone does not make a hidden pair visible.
		/// </summary>
		public string ImageUrlError
		{
			get { return StatusImage1.ImageUrl; }
			set { StatusImage1.ImageUrl = value; }
		}

		public string StatusMessageError
		{
			get { return StatusLabel1.Text; }
			set { StatusLabel1.Text = value; }
		}

		public string ImageUrlWarning
		{
			get { return StatusImage2.ImageUrl; }
			set { StatusImage2.ImageUrl = value; }
		}

		public string StatusMessageWarning
		{
			get { return StatusLabel2.Text; }
			set { StatusLabel2.Text = value; }
		}

		public string ImageUrlSucces
		{
			get { return StatusImage3.ImageUrl; }
			set { StatusImage3.ImageUrl = value; }
		}

		public string StatusMessageSucces
		{
			get { return StatusLabel3.Text; }
			set { StatusLabel3.Text = value; }
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The caption is set on every load and is not looked up through the string table.
			Notification.Text = "Notification"; 
			InitL18NStrings();
		}

		///<summary>returns the path to the image the SSL server can serve.</summary>
		private string GetImagePath()
		{
			// Yields the application's virtual path followed by /Images/, e.g. /app/Images/ for an
			// application mounted at /app.
			return HttpContext.Current.Request.ApplicationPath + "/Images/";
		}



		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify 
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region Localized components
		
		public void InitL18NStrings()
		{
			
		}

		#endregion
    }
}
