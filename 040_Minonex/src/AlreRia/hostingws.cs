using System.ComponentModel;
using Minonex.WebServices;

namespace AlreRia
{
	public class hostingws : System.Web.Services.WebService
	{
		private System.ComponentModel.IContainer components = null;

		public hostingws()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			
			// InitializeComponent never assigns components, so it stays null and this check keeps
			// Dispose from throwing. base.Dispose must run either way.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
					    	    
		}
		
		#endregion
	}
}
