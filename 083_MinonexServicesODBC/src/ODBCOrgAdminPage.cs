/*
 * Base page for the ODBC admin screens. It lazily creates one backend wrapper and one DSN form per
 * page. Subclasses override the virtual properties to choose the form type, title, mode, buttons,
 * help topic and command handling. RenderForm copies those settings onto the form, hooks its
 * Command event to FormActionHandler and renders it. Page_Load fills the form only on the first
 * request, so a postback does not reload stored values.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.CP.siteadmin;
using Minonex.Lib.WVH;
using ErrorHandler = Minonex.Lib.UI.ErrorHandler;
namespace Minonex.Services.ODBC {
	public class ODBCOrgAdminPage : VirtualServiceComponentOrgAdminPage {
		private ODBCVSCBackend _VSCBackend;
		/// <summary>
		/// Shared backing field for ODBCDSNForm. Subclass overrides test and fill this same field,
		/// so only one form is created per page.
		/// </summary>
		protected DSNForm m_dsnform;

		protected virtual ODBCVSCBackend VSCBackend
		{
			get
			{
				if(_VSCBackend == null)
				{
					_VSCBackend = new ODBCVSCBackend();
				}
				return _VSCBackend;
			}
		}

		#region Page_Events...

		protected virtual void Page_Load(object sender, System.EventArgs e) 
		{
			if (!Page.IsPostBack)
			{	
				EnsureChildControls();	
				ODBCDSNForm.LoadForm(); 
			}
		}

		#endregion Page_Events...

		#region Additional members...

		protected virtual DSNForm ODBCDSNForm
		{
			get
			{
				if (m_dsnform == null)
					m_dsnform = new DSNForm();
				return m_dsnform;
			}
		}

		protected virtual string ContextHelpId
		{
			get
			{
				return "iis_access_ds";
			}
		}
		protected virtual string FormTitle
		{
			get 
			{
				return _("MSGID_WVH_8403D56");
			}
		}
		protected virtual FormTableMode FormMode
		{
			get
			{
				return FormTableMode.OverviewMode;
			}
		}
		protected virtual bool FormHasButtons
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Empty here, so form commands do nothing unless a subclass overrides this.
		/// </summary>
		protected virtual void FormActionHandler(object sender, CommandEventArgs e)
		{
		}

		public override void RenderForm()
		{
			Html html = new Html();
				
			ODBCDSNForm.Title = this.FormTitle;
			ODBCDSNForm.Mode = this.FormMode;
			ODBCDSNForm.HasButtons = this.FormHasButtons;
			ODBCDSNForm.Command += new CommandEventHandler(this.FormActionHandler);
			
			this.HelpId = this.ContextHelpId;
			
			html += this.ODBCDSNForm;

			SetHtml(html);
		}
		
		

		#endregion Additional members...

	}
}
