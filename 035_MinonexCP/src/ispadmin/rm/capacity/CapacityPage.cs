/*
 * Base page for capacity screens. OnInit reads CapacityID and PoolID from the login-level data,
 * creates the toolbar and loads the capacity from the provisioning engine, and RenderForm installs
 * the toolbar before asking the subclass to fill the html. A failed load leaves the capacity null
 * and stores a warning in the session, and CapacityDetails retries the load on each access while
 * it is still null.
 */
using System;
using System.Web.UI;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.CP.common.widgets;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;


namespace Minonex.CP.ispadmin.rm.capacity
{
	public abstract class CapacityPage : ISPAdminPage
	{
		private CapacityDetails m_Capacity;
		private CapacitySingularToolbar toolbar;
        private string _toolbar_display;

		public CapacityPage()
		{
            _toolbar_display = _("MSGID_47");
		}

        public CapacityDetails CapacityDetails   
        {
            get 
            {
                if (m_Capacity == null)
                {
                    InitCapacity();
                }

                // A provisioned capacity owned by the reseller role of the current working OU
                // switches the toolbar to allocation mode; the toolbar is created in OnInit, so
                // this needs OnInit to have run.
                if (m_Capacity != null
                    && m_Capacity.CapacityData.resourceId != null
                    && m_Capacity.CapacityData.poolData.roleData.roleTypeData.name == "reseller"
                    && m_Capacity.CapacityData.poolData.roleData.name == ResellerAdminGlobals.WorkingOU().Reseller.Name)
                {
                    toolbar.IsAllocation = true;
                }
                return m_Capacity;
            }
        }

        protected int CapacityID;
        protected int PoolID;

        public string ToolbarDisplay
        {
            get { return _toolbar_display; }
            set { _toolbar_display = value; }
        }

		public abstract void RenderCanvas(ref Html html);
		
		protected virtual void Page_Load(object sender, EventArgs e)
		{
			if (! Page.IsPostBack)
			{
				EnsureChildControls();
			}
		}
	
		void InitCapacity()
		{
			try
			{
				m_Capacity = ConnectionManager.CurrentProvEngine().GetCapacity(new Minonex.ResourceManager.CapacityData(CapacityID), true);
			}
			catch(Exception e)
			{
				string msg = _("MSGID_453")+ e.Message;
				ErrorHandler err = new ErrorHandler(Severity.Warning, msg, e);
				this.Session["errorMessage"] = err.getMessage();
			}
		}

		public override void RenderForm()
		{
			Html html = new Html();
            SetDiveInToolbar(toolbar);
			RenderCanvas(ref html);

			SetHtml(html);
		}

		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);

			base.OnInit (e);
			
			toolbar = new CapacitySingularToolbar();

			// Both values are unboxed as int, so the keys must have been stored before this page
			// opens.
			CapacityID = (int) Globals.LoginLevelData["CapacityID"];			
			PoolID = (int) Globals.LoginLevelData["PoolID"];			

			InitCapacity();
		}
	}
}
