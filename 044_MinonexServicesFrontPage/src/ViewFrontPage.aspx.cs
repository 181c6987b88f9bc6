/*
 * User page that tells the signed-in user the FrontPage login name created for them. RenderForm
 * fetches the name from VSCUBackend and, if that fails, shows only the localized error. Otherwise
 * it adds a FrontPageForm, which Page_Load fills on the first GET with HTML built by
 * getDisplayContent.
 */
using Minonex.CP.Lib;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.FrontPage
{
	public class ViewFrontPage : FrontPageUserAdminPage
	{
		private FrontPageForm fpForm;
		private string user = "";
		
		private string getDisplayContent(string user)
		{
			// Returns fixed English HTML with the user name in bold; for "site1user" the second
			// line reads A login name "site1user" has been created for you.
			string header = "";
			header += "To publish content using FrontPage you need to login through FrontPage.<br>";
			header += "<br>A login name <b>\"" + user + "\" </b>has been created for you. <br><br>";
			return header;
		}

		// default constructor
		public ViewFrontPage() {}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// load the data only on the first get
			if (!Page.IsPostBack) 
			{
				this.EnsureChildControls();
				fpForm.LoadData(getDisplayContent(user));
			}
		}

		public override void RenderForm()
		{
			string serviceErrorMessage = "";
			try
			{
				this.user = (string) VSCUBackend.GetFrontPageUser();
			}
			catch (System.Exception e1)
			{
				serviceErrorMessage = Helper.GetLocalizedMessage(e1); 
			}

			Minonex.Lib.UI.Html html = null; 
			// An empty message means the lookup succeeded; the form is created only in that
			// branch.
			if ("" != serviceErrorMessage)
			{
				html = new Minonex.Lib.UI.Html(serviceErrorMessage);
			}
			else
			{
				html = new Minonex.Lib.UI.Html();
				fpForm = new FrontPageForm();
				fpForm.Title = "FrontPage";
				Globals.PageNameValue = "FrontPage";
				this.HelpId = "wvh_about_frontpage";
				fpForm.HasButtons = false;
				html += fpForm;
			}
			SetHtml(html); 
		}

		#region Web Form Designer generated code
		override protected void OnInit(System.EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.ID = "ViewFrontPage";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
