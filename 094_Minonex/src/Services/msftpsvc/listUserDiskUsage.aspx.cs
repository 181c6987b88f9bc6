/*
 * Shows the disk usage of each FTP user. RenderForm fetches the current usage from the backend on
 * every render and passes it to a UserDiskUsageList through UserDiskUsageListData. Page_Load only
 * makes sure those controls are built on the first request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.ServiceComponentInstantiation.ServiceFrontend;
using Minonex.ServiceComponentInstantiation;
using Minonex.Lib.WVH;
using Minonex.Lib;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.msftpsvc
{
	public class listUserDiskUsage: MsFtpsvcOrgAdminPage
	{
		private UserDiskUsageList m_UserDiskUsageList = null;
		private void Page_Load(object sender, System.EventArgs e)
		{
			//
			///intialize the controls
			//

			if (!Page.IsPostBack)
			{
				EnsureChildControls();
			}
		}
		
		/// <summary>
		/// Render form.
		/// </summary>
		public override void RenderForm()
		{
			MSFTPVSCConfig config = VSCBackend.Config;
			Html html = new Html();
			m_UserDiskUsageList = new UserDiskUsageList();
			// If the backend returns null, UserDiskUsageListData treats it as an empty dictionary
			// and the list shows no rows.
			m_UserDiskUsageList.DataSource = new UserDiskUsageListData( VSCBackend.GetUserDiskUsage() );
			m_UserDiskUsageList.Title = _("MSGID_WVH_21288A23");
			html += m_UserDiskUsageList;
			SetHtml(html);
		}

		//
		///OnInit handler.
		//		
		override protected void OnInit (EventArgs e)
		{
			InitializeComponent ();
			base.OnInit (e);			
		}       

		private void InitializeComponent ()
		{           			
			this.Load += new System.EventHandler (this.Page_Load);
		}		
	}
}
