/*
 * Shows the IP addresses of one scope and lets a systems-level login delete, reserve or unreserve
 * the selected addresses. ScopeBasePage resolves the scope id during OnInit, either from the query
 * string or from the value remembered in Globals.LoginLevelData. It also wraps canvas building so
 * that a failure becomes a page error, and on the first request it lets the derived page load its
 * data. scope_IPs builds a read-only scope summary, the IP list bound to an IPListDataSource, and
 * an AddScopeUIForm whose buttons call back into its click handlers. Each handler acts on the
 * selected IDs and then redirects to the same scope, or shows a browser alert when nothing is
 * selected.
 */
using System;
using System.Web;
using System.Web.UI; 
using System.Web.UI.WebControls; 
using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using ProvEngineConn = Minonex.WVH.IProvEngineConn;

namespace Minonex.CP.ispadmin.ip_manager 
{
	using System;
	
	public class ScopeBasePage : ISPAdminPage
	{
		protected int scopeid;
		/// <summary>
		/// Set when RenderForm catches an exception, so that OnLoad skips InitializePageData.
		/// </summary>
		bool _error= false;
		WVH.ScopeInfo _scopeInfo;

		protected override void OnInit(EventArgs e)
		{
			ReadQueryString();
			base.OnInit (e);
		}

		protected virtual void ReadQueryString()
		{
			// A scopeid in the query string wins and is remembered for the login. Without one, the
			// remembered value is unboxed, which needs an earlier page to have stored an int under
			// that key. A non-numeric query value makes int.Parse throw.
			if (this.Request.QueryString["scopeid"] != null) 
			{
				scopeid = int.Parse(this.Request.QueryString["scopeid"]) ;
				Globals.LoginLevelData["scopeid"]   = scopeid;
			}
			else
			{
				scopeid   = (int) Globals.LoginLevelData["scopeid"];
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (! Page.IsPostBack)
			{ 
				EnsureChildControls();
				// _error is read after EnsureChildControls, so a failure already recorded by
				// RenderForm stops data loading into controls that were never built.
				if (!_error) 
				{
					InitializePageData();
				}
			} 
			base.OnLoad(e);
		}

		protected virtual void InitializePageData()
		{
			
		}

		protected virtual void RenderCanvas() 
		{
			
		}

		public override void RenderForm()
		{
			// A failure in the toolbar or canvas is not thrown further; it is shown as the page
			// error and flagged in _error.
			try 
			{
				SetDiveInToolbar(new SingularToolbar());
				RenderCanvas();
			}
			catch(Exception ee)
			{
				_error = true;
				SetErrorMessage(ee);
			}
		}

		/// <summary>
		/// Fetched from the provisioning engine on first use and cached for the rest of the
		/// request. The first array entry is taken, and any failure, including an empty array, is
		/// rethrown as an InternalErrorException with a localized message.
		/// </summary>
		protected ScopeInfo ScopeInfo
		{
			get
			{
				try 
				{
					if (_scopeInfo == null) 
					{
						ProvEngineConn provEngineConn = ConnectionManager.CurrentProvEngine();
						_scopeInfo = provEngineConn.GetScopeInfoArray(new ScopeKey(scopeid))[0];
					}
				}
				catch (Exception e)
				{
					throw new InternalErrorException(_("MSGID_1102"), e);
				}
				return _scopeInfo;
			}
		}
	}

	public class scope_IPs : ScopeBasePage
	{
		/// <summary>
		/// Created in RenderCanvas and loaded in InitializePageData, so the canvas must be built
		/// before the data is loaded.
		/// </summary>
		private ScopeSummaryTable stable;
		ScopesIPList scopesIPList;

		protected override void InitializePageData()
		{
			stable.LoadForm();
		}

		protected override void RenderCanvas()
		{
			// Only systems logins may use the page; any other login gets an exception, which
			// RenderForm turns into the page error.
			if (!Minonex.CP.Lib.Globals.IsSystems) //Is Reseller Login
			{		
				throw new WVH.InternalErrorException(_("MSGID_538"));
			}
			
			Html html=new Html();

			stable = new ScopeSummaryTable(scopeid);
			stable.Mode = FormTableMode.ReadOnlyForm;
			html += stable;
			html += HtmlUtil.Br();

			scopesIPList = new ScopesIPList();
			scopesIPList.DataSource = new IPListDataSource(scopeid);
			
			scopesIPList.Title = _("MSGID_463");
		
			HelpId = "scope_ip_address_page";
			
			stable.HasButtons = false;

			html += scopesIPList;
			html += Minonex.Lib.UI.HtmlUtil.Br();
			// Each caption passed here must equal the localized string that AddScopeUIForm.OnClick
			// compares against, or the click reaches no handler.
			html += new AddScopeUIForm(_("MSGID_22"), new EventHandler(btnDelete_Click) ,
			                           _("MSGID_536"), new EventHandler(btnReserve_Click) ,
			                           _("MSGID_389"), new EventHandler(btnDeReserve_Click));
			SetHtml(html);
		}
		
		private void btnDelete_Click(object sender, EventArgs e)
		{
			// An empty selection shows an alert instead of calling the engine. With a selection,
			// an engine error is kept in the session rather than thrown, and the redirect runs in
			// both cases, so the reloaded page lists the current addresses and shows any stored
			// error.
			string[] ipIDs = scopesIPList.SelectedResourceIDs;
			if (ipIDs.Length > 0 ) 
			{	
				ProvEngineConn provEngineConn = ConnectionManager.CurrentProvEngine();
				try
				{
					provEngineConn.DeleteIPs(ipIDs);
				}
				catch (Exception ef)
				{
					SetSessionErrorMessage(_("MSGID_1038"),ef);
				}

				Response.Redirect("scope_IPs.aspx?scopeid="+scopeid.ToString());
			} 
			else 
			{
				string sScript = "<script language=JavaScript>";
				string sMessage   = _("MSGID_3630FB27");
				sScript += "alert('" + sMessage + "');";
				sScript += "</script>";
				if ( (Page != null) && (!Page.ClientScript.IsStartupScriptRegistered("getSelection")) )
				{
					Page.ClientScript.RegisterStartupScript(GetType(), "getSelection", sScript);
				}
				return;
			}//end if
			return;
		}
		
		private void btnReserve_Click(object sender, EventArgs e)
		{
			string[] ipIDs = scopesIPList.SelectedResourceIDs;
			// Same flow as btnDelete_Click, but reserves the selected addresses.
			if (ipIDs.Length > 0 ) 
			{	
				ProvEngineConn provEngineConn = ConnectionManager.CurrentProvEngine();				
				try
				{
					provEngineConn.ReserveIPAddresses(ipIDs, null);
				}
				catch (Exception ef)
				{
					SetSessionErrorMessage(_("MSGID_191"),ef);
				}
				Response.Redirect("scope_IPs.aspx?scopeid="+scopeid.ToString());
			} 
			else 
			{				
				string sScript = "<script language=JavaScript>";
				string sMessage   = _("MSGID_3630FB27");
				sScript += "alert('" + sMessage + "');";
				sScript += "</script>";
				if ( (Page != null) && (!Page.ClientScript.IsStartupScriptRegistered("getSelection")) )
				{
					Page.ClientScript.RegisterStartupScript(GetType(), "getSelection", sScript);
				}
				return;
			}//end if
			return;
		}

		private void btnDeReserve_Click(object sender, EventArgs e)
		{
			string[] ipIDs = scopesIPList.SelectedResourceIDs;
			// Same flow as btnDelete_Click, but unreserves the selected addresses.
			if (ipIDs.Length > 0 ) 
			{	
				ProvEngineConn provEngineConn = ConnectionManager.CurrentProvEngine();
				try
				{
					provEngineConn.UnReserveIPAddresses(ipIDs, null);
				}
				catch (Exception ef)
				{
					SetSessionErrorMessage(_("MSGID_1038"),ef);
				}
				Response.Redirect("scope_IPs.aspx?scopeid="+scopeid.ToString());
			} 
			else 
			{				
				string sScript = "<script language=JavaScript>";
				string sMessage   = _("MSGID_3630FB27");
				sScript += "alert('" + sMessage + "');";
				sScript += "</script>";
				if ( (Page != null) && (!Page.ClientScript.IsStartupScriptRegistered("getSelection")) )
				{
					Page.ClientScript.RegisterStartupScript(GetType(), "getSelection", sScript);
				}
				return;
			}//end if
			return;
		}
	}	

	internal class AddScopeUIForm: System.Web.UI.WebControls.WebControl
	{
		public EventHandler OnDelBtnClickHandler;
		public EventHandler OnReserveBtnClickHandler;
		public EventHandler OnDeReserveBtnClickHandler;
		public string delBtnText = "";
		public string reserveBtnText = "";
		public string dereserveBtnText = "";

		public AddScopeUIForm (string delButtontext,EventHandler onDelBtnClickhandler, 
				               string reserveButtontext, EventHandler onReserveBtnClickhandler, 
					           string dereserveButtontext, EventHandler onDeReserveBtnClickhandler) 
		{
			delBtnText = delButtontext;
			reserveBtnText = reserveButtontext;
			dereserveBtnText = dereserveButtontext;
			
			OnDelBtnClickHandler = onDelBtnClickhandler;
			OnReserveBtnClickHandler = onReserveBtnClickhandler;
			OnDeReserveBtnClickHandler = onDeReserveBtnClickhandler;
		}

		/// <summary>
		/// Builds one right-aligned cell in a FormTable-styled table. A button is added only for a
		/// non-empty caption, and each button is followed by a 5-pixel spacer label.
		/// </summary>
		protected override void OnInit (System.EventArgs e)
		{
			Table tbl = new Table();
			tbl.CssClass  = "FormTable";
			tbl.CellPadding = 0;
			tbl.CellSpacing = 0;

			TableRow row = new TableRow();
			TableCell cell = new TableCell();
			cell.HorizontalAlign = HorizontalAlign.Right;

			if(delBtnText != "")
			{				
				Button btnAdd = new Button();
				btnAdd.Text = delBtnText;
				btnAdd.CssClass = "button";
				btnAdd.Click += new EventHandler(OnClick); 
				btnAdd.Width= 80;
				cell.Controls.Add(btnAdd);

				Label spacer=new Label();
						
				spacer.Width=5;
				cell.Controls.Add(spacer);

				string strMsg= _("MSGID_39EA3091");
				// The confirm returns false when the user declines, which cancels the postback in
				// the browser.
				btnAdd.Attributes.Add("onclick","if(confirm('"+ strMsg + "')){}else{return false}");
			}

			if (reserveBtnText != "")
			{
				Button btnReserve = new Button();
				btnReserve.Text = reserveBtnText;
				btnReserve.CssClass = "button";
				btnReserve.Click += new EventHandler(OnClick); 
				btnReserve.Width= 80;
				cell.Controls.Add(btnReserve);

				Label spacer=new Label();						
				spacer.Width=5;
				cell.Controls.Add(spacer);

				string strMsg= _("MSGID_64D0CFA");
				btnReserve.Attributes.Add("onclick","if(confirm('"+ strMsg + "')){}else{return false}");
			}

			if(dereserveBtnText != "")
			{				
				Button btnDeReserve = new Button();
				btnDeReserve.Text = dereserveBtnText;
				btnDeReserve.CssClass = "button";
				btnDeReserve.Click += new EventHandler(OnClick); 
				btnDeReserve.Width= 80;
				cell.Controls.Add(btnDeReserve);

				Label spacer=new Label();						
				spacer.Width=5;
				cell.Controls.Add(spacer);

				string strMsg= _("MSGID_2AEF7812");
				btnDeReserve.Attributes.Add("onclick","if(confirm('"+ strMsg + "')){}else{return false}");
			}

			row.Cells.Add(cell);
			tbl.Rows.Add(row);

			this.Controls.Add(tbl);
		}

		/// <summary>
		/// All three buttons share this handler, which picks the callback by comparing the clicked
		/// button's Text with the localized captions; a caption that matches none of them does
		/// nothing.
		/// </summary>
		private void OnClick(object sender, EventArgs e)
		{
			if (((Button) sender).Text == _("MSGID_22"))
				OnDelBtnClickHandler (sender, e);

			else if (((Button) sender).Text ==_("MSGID_389"))
				OnDeReserveBtnClickHandler (sender, e);
			
			else if (((Button) sender).Text ==_("MSGID_536"))
				OnReserveBtnClickHandler(sender, e);

			return ;
		}

		public string _(string str)
		{
			return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
		}
	}

	internal partial class IPListDataSource : Minonex.Lib.DBDataSource
	{
		private WVH.IPAddressDataCollection ipCollection;
		private int scopeID;
				
		int found = 1;

		public IPListDataSource(int sid)
			:base()
		{
			scopeID = sid;
		}

		/// <summary>
		/// Maps a one-letter status code to its localized text; any other code, including null,
		/// gives an empty string.
		/// </summary>
		public string getDisplayStatus(string status)
		{
			switch (status) 
			{
				case "R" : return _("MSGID_756");
                case "A" : return _("MSGID_404");
				case "U" : return _("MSGID_227");
			}
			return "";
		}
	}
}
