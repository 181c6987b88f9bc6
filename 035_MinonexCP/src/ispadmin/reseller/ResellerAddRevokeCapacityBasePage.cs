/*
 * Base page for changing a reseller's capacity of one service, optionally limited to one pool.
 * `ReadQueryString` takes the service and pool IDs. `RenderCanvas` builds the pool drop-down when
 * pools exist, the quota table from `ServiceInfo` and `Capacity`, and the submit button.
 * `InitializePageData` then fills the drop-down. The refresh button reloads the same page for the
 * chosen pool. `ChangeCapacity` reads the edited quotas and hands them to the subclass's
 * `UpdateCapacity`. Subclasses supply the texts, the revoke flag and that method.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;

using Minonex.ResourceManager;

using Minonex.CP.Lib;

using Minonex.WVH;

using Minonex.Lib;
using Minonex.Lib.DataBase;

using Minonex.Lib.Reporting;

namespace Minonex.CP.ispadmin.reseller {
	public abstract class ResellerAddRevokeCapacityBasePage : ResellerBasePage
	{
		/// <summary>
		/// Subclasses set these in their constructors; `RenderCanvas` passes the header text and
		/// revoke flag to the quota table.
		/// </summary>
		protected string _buttonText;
		protected string _columnHeaderText;
		protected bool _isRevoke;
		ServiceInfo _serviceInfo;
		ResellerServiceInfo _capacity ;
		EditCapacityQuotaTable _QuotaTable;
		Panel canvas;
		string _serviceID;
		string _poolID;
		private PoolData[] _Pools;
		private System.Web.UI.WebControls.DropDownList _poolSelection;

		protected abstract void UpdateCapacity (PoolData pool, QuotaGroupData quotagroup, OUKey ouid, QuotaData[] quotas);
		#region code
		protected override void InitializePageData()
		{
			if (Globals.HasPools) 
			{
				// The "all" entry is the value that `SelectedPoolID` turns into null, which means
				// no pool filter.
				_poolSelection.Items.Add (new ListItem (_("MSGID_896"), "all"));
				string poolId = PoolID;
				foreach (PoolData poolinfo in Pools) 
				{
					ListItem poolData = new ListItem (poolinfo.name, poolinfo.id.ToString ());
					_poolSelection.Items.Add (poolData);
					if ((poolId != null) && (poolId == poolData.Value))
					{
						poolData.Selected = true;
						// Clearing `poolId` after the first match ensures that at most one item is
						// marked selected.
						poolId = null;
					}
				}
			}
		}
		protected override void RenderCanvas ()
		{
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html ();

			if (Globals.HasPools) 
			{
				// The drop-down exists only when pools exist; `InitializePageData` and
				// `SelectedPoolID` read this same field.
				_poolSelection = new DropDownList ();
				html += HtmlUtil.nbsp (3);
				html += new EncLabel (_("MSGID_617") + ":");
				html += HtmlUtil.nbsp ();
				html += _poolSelection;
				html += HtmlUtil.nbsp (3);
				Button refreshButton = new Button ();
				refreshButton.Text = _("MSGID_529");
				refreshButton.Command += new CommandEventHandler (RefreshButton_Command);
				html += refreshButton;
				html += Minonex.Lib.UI.HtmlUtil.Br (2);
			}
			canvas = new Panel ();
			canvas.ID = "canvas";
			canvas.Width = Unit.Percentage (100.00);
			canvas.HorizontalAlign = HorizontalAlign.Right;


			// Quota values come from the reseller's capacity in the pool from the query string, or
			// with no pool when none was given.
			_QuotaTable = new EditCapacityQuotaTable (ServiceInfo, _columnHeaderText, Capacity, _isRevoke);

			HelpId = "selling_and_revoking_capacity";
			canvas.Controls.Add (_QuotaTable);
			canvas.Controls.Add (Minonex.Lib.UI.HtmlUtil.Br());


			// Without a pool, the button only shows an alert and never reaches `ChangeCapacity`.
			if (this.PoolID == null)   // no slider to operate upon - show alert and reset 
			{
				AlertButton SelectQuota = new AlertButton ();
				SelectQuota.Text = _buttonText;
				string message = _("MSGID_301");

				SelectQuota.Message = message;
				canvas.Controls.Add (SelectQuota);
				canvas.Controls.Add (HtmlUtil.nbsp());
			} // end if
			else   // act on button click
			{
				Button SelectQuota = new Button ();
				SelectQuota.Text = _buttonText;
				SelectQuota.Click += new EventHandler (ChangeCapacity);
				canvas.Controls.Add (SelectQuota);
				canvas.Controls.Add (HtmlUtil.nbsp());
			} // end else
			ButtonLink CancelLink = new ButtonLink ();
			CancelLink.ID = "cancel";
			CancelLink.Text = _("MSGID_395");
			CancelLink.NavigateUrl ="reseller_resources.aspx";
			CancelLink.CausesValidation = false;
			canvas.Controls.Add (CancelLink);
			html += canvas;
			SetHtml (html);
		}

		protected void RefreshButton_Command(object sender, CommandEventArgs e)
		{
			// Keeps only the file name, so "/ispadmin/reseller/reseller_add_capacity.aspx" becomes
			// "reseller_add_capacity.aspx" and the redirect stays relative to the current folder.
			string reqFile = Request.FilePath;
			if (reqFile.IndexOf ("/") != -1)
			{
				reqFile = reqFile.Substring (reqFile.LastIndexOf ("/") + 1);
			}
			if (SelectedPoolID != null)
			{
				string redirectTo = String.Format(reqFile + "?resellerName={0}&serviceID={1}&poolID={2}", 
												  HtmlUtil.UrlEncode (ResellerName),
												  ServiceID,
												  SelectedPoolID);
                // Passing false lets the current request finish instead of ending the response at
                // once.
                Response.Redirect (redirectTo, false);
			} 
			else 
			{
				string redirectTo = String.Format(reqFile + "?resellerName={0}&serviceID={1}", 
												  HtmlUtil.UrlEncode (ResellerName),
												  ServiceID);
				Response.Redirect (redirectTo, false);
			}
		}

		protected void ChangeCapacity (object sender, EventArgs e)
		{
			if (Page.IsValid) 
			{
				// Makes sure `_QuotaTable` has been built before its quotas are read.
				EnsureChildControls();
				try 
				{
					QuotaData[] quotas = this._QuotaTable.Quotas;
					if (quotas.Length == 0) 
					{
						// There is no slider at all, consider it as success
						return ;
					}
					PoolData pool = new PoolData ();
					// `PoolID` is set here because the submit button is wired up only when a pool
					// was given; a non-numeric value throws and is reported by the catch below.
					pool.id = Int32.Parse (PoolID);
					QuotaGroupData quotagroup = new QuotaGroupData ();
					// The quota group is taken from the first quota, and all quotas are sent with
					// it.
					quotagroup.id = quotas[0].quotaGroupId;
					UpdateCapacity (pool, quotagroup, ResellerInfo.Reseller.OUID, quotas);
					Response.Redirect ("reseller_resources.aspx", false);
				} 
				catch (Exception errorOccured)
				{
					string msg = _("MSGID_228");
					// On failure the page stays put and shows the message; the redirect above is
					// skipped.
					SetErrorMessage (msg, errorOccured);
				}
			}
		}

		#endregion
		protected ServiceInfo ServiceInfo
		{
			get {
				// Loaded once per request; it stays null when no service matches `ServiceID`.
				if (_serviceInfo == null) {
					WVH.IProvEngineConn pe = CP.ConnectionManager.CurrentProvEngine ();
					ServiceInfo[] serviceinfoList = pe.GetServiceInfoList ();
					foreach (ServiceInfo serviceinfo in serviceinfoList)
					{
						// IDs are compared as strings because `ServiceID` is kept as the raw
						// query-string value.
						if (serviceinfo.ServiceID.ID.ToString () == ServiceID)
						{
							_serviceInfo = serviceinfo;
							break;
						}
					}
				}
				return _serviceInfo;
			}
		}
		protected ResellerServiceInfo Capacity
		{
			get {
				if (_capacity == null) {
					RoleData resellerRole = new RoleData (ResellerInfo.Reseller.RoleID);
					PoolData pool = null;
					string poolId = PoolID;
					if (poolId != null)
					{
						try 
						{
							// A pool ID that does not parse as an integer becomes an
							// `InternalErrorException` carrying the ID in its message.
							pool = new PoolData (Int32.Parse (poolId));
						} 
						catch (Exception errorOccured)
						{
							string msg = String.Format (_("MSGID_802"), poolId);
							throw new InternalErrorException (msg, errorOccured);
						}
					}
					WVH.IProvEngine pe = CP.ConnectionManager.CurrentProvEngine();
					ResellerServiceInfo[] capacityList = pe.GetResellerCapacity (ResellerInfo.Reseller.OUID, pool);
					foreach (ResellerServiceInfo capacity in capacityList)
					{
						if (capacity.ServiceID.ID.ToString () == ServiceID)
						{
							_capacity = capacity;
							break;
						}
					}
				}
				return _capacity;
			}
		}
		protected override void ReadQueryString ()
		{
			base.ReadQueryString ();
			// Only present parameters overwrite the fields, so an absent one leaves them null.
			if (Request ["serviceID"] != null) 
			{
				ServiceID = Request ["serviceID"];
			}
			if (Request ["poolID"] != null) 
			{
				PoolID = Request ["poolID"];
			}
		}
		protected string ServiceID
		{
			get {
				return _serviceID;
			}
			set {
				_serviceID = value;
			}
		}
		protected string PoolID
		{
			get {
				return _poolID;
			}
			set {
				_poolID = value;
			}
		}
		protected PoolData[] Pools
		{
			get {
				try 
				{
					if (_Pools == null)
					{
						Minonex.Lib.DataBase.SearchObject searchObj = new Minonex.Lib.DataBase.SearchObject ();
						// At most 100 pools, sorted by name, are fetched, so the drop-down lists
						// no more than that.
						searchObj.Limit = 100;
						searchObj.OrderBy.Add (new Minonex.Lib.DataBase.SearchOrder ("PoolName", true));
						WVH.IProvEngineConn pe = CP.ConnectionManager.CurrentProvEngine();

						PoolDataList obj = pe.ListPools (searchObj);
						_Pools = obj.items;

					}
					return _Pools;
				} 
				catch (Exception exception)
				{
					// Any failure while listing pools is rethrown as an `InternalErrorException`
					// with a fixed message.
					throw new InternalErrorException (_("MSGID_1133"), exception);
				}
			}
		}
		protected string SelectedPoolID
		{
			get {
				// Builds the controls first so `_poolSelection` holds the posted selection.
				this.EnsureChildControls();
				ListItem item = _poolSelection.SelectedItem;
				if ((item != null) && (item.Value != "all"))
					return item.Value;
				else
					return null;
			}
		}
	}
}
