namespace Minonex.CP.common.widgets
{
    using System;
    using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.Caching;
	using Minonex.CP.Lib.Controls;
	
	public class PieChartPage : Page
	{	
        private void Page_Load(object sender, System.EventArgs e)
		{
		}

		protected override void CreateChildControls() {
			int width = Convert.ToInt32(Page.Request.QueryString["width"]);
			int height = Convert.ToInt32(Page.Request.QueryString["height"]);
			int thickness = Convert.ToInt32(Page.Request.QueryString["thickness"]);
			string key = Page.Request.QueryString["data"];
			object obj = Session[key];
			if(obj == null)
				return;
			Cache.Remove(key);
			Pie[] pies = (Pie[]) obj;
			Controls.Add(new PieChartImage(width,height,thickness,pies));
		}
		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{   
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
