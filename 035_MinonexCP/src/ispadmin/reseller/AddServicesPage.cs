/*
 * Lists the services that are active but not yet held by the current reseller as checkbox rows,
 * and on save sends the ticked ones, with all of their service components, to the provisioning
 * engine. The Services property builds and caches the list: it keys the active services by ID and
 * removes the ones the reseller already has. When nothing is left, RenderCanvas shows a message
 * table with an OK button instead of the form. Checkbox rows and saved values are matched through
 * the same "serviceID{ID}" key, built in both RenderCanvas and FormTable_Command.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin.reseller
{
	/// <summary>
	/// Summary description for reseller_service_list.
	/// </summary>
	[SecRoleAccess(SecondaryLoginRole.CLASSID)]
	public class AddServicesPage : ResellerBasePage
	{
		/// <summary>
		/// Filtered list cached by the Services getter; null means it has not been computed yet for
		/// this page instance.
		/// </summary>
		private ServiceInfo[] sinfo = null;
		/// <summary>
		/// Assigned at the start of RenderCanvas in both branches, so it is only null if
		/// RenderCanvas has not run; FormTable_Command checks this before reading form values.
		/// </summary>
		private Minonex.Lib.UI.FormTable.FormTable svc_list_form;

		protected override void RenderCanvas()
		{
			Html html = new Html();
			
			svc_list_form = new Minonex.Lib.UI.FormTable.FormTable();
			svc_list_form.Mode = Minonex.Lib.UI.FormTable.FormTableMode.ExpandedEdit;
			svc_list_form.Title = _("MSGID_371");
			HelpId = "Select_Services_to_Add";

			svc_list_form.Command += 
				new CommandEventHandler(this.FormTable_Command);

			// No services left to add, so a message table with an OK button is shown in place of
			// the form.
			if(Services.Length == 0)
			{
				Table outerTable = new Table();
				outerTable.CssClass = "FormTable";
				outerTable.BorderStyle = BorderStyle.None;

				TableRow titleRow = new TableRow();
				titleRow.CssClass = "Title";
				outerTable.Rows.Add(titleRow);
				TableCell titleCell = new TableCell();
				titleRow.Cells.Add(titleCell);
				titleCell.CssClass = "Title";
				Label titleLabel = new Label();
				titleLabel.Text = _("MSGID_864");
				titleCell.Controls.Add(titleLabel);

				Label label2 = new Label();
				label2.Text = _("MSGID_1031");

				TableRow label2ContainerRow = new TableRow();
				outerTable.Rows.Add(label2ContainerRow);
				TableCell label2ContainerCell = new TableCell();
				label2ContainerRow.Cells.Add(label2ContainerCell);

				label2ContainerCell.Controls.Add(label2);

				TableRow buttonRow = new TableRow();
				buttonRow.BorderStyle = BorderStyle.None;
				outerTable.Rows.Add(buttonRow);
				buttonRow.Cells.Add(RenderOKButtonCell());
				
				html += outerTable;
				SetHtml(html);
				// The form object exists but is not added to the output in this branch.
				return;
			}

			// Render the services with a checkbox
			foreach(ServiceInfo info in Services)
			{
				string serviceName = String.Format(
					_("MSGID_696"),
					_(info.Service.DisplayName),
					info.Service.Version);
				// Row key for service ID 7 is "serviceID7"; FormTable_Command rebuilds the same
				// key to find this row's checkbox value.
				string svcID = String.Format("serviceID{0}", info.ServiceID.ID);

				Minonex.Lib.UI.FormTable.CheckBoxRow serviceRow =  
					new Minonex.Lib.UI.FormTable.CheckBoxRow(svcID, 
					serviceName, 
					Globals.LoginLevelData["IconPath"].ToString());
				
				svc_list_form.Rows.Add(serviceRow);
			}
			html += svc_list_form;
			SetHtml(html);
		}

		private void FormTable_Command(object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "cancel":
					// The single-argument Redirect ends the response right away.
					Response.Redirect("service_list.aspx");
					break;
				case "save":
					if (Page.IsValid && svc_list_form != null)
					{
						IDictionary dict = svc_list_form.GetFormProperties();
						ArrayList slist = new ArrayList();
						ArrayList clist = new ArrayList();
						foreach(ServiceInfo info in Services)
						{
							string svcID = String.Format("serviceID{0}", info.ServiceID.ID);
							// Rows missing from the dictionary, or whose value is false, are
							// skipped; the value is cast to bool.
							if(dict.Contains(svcID) && ((bool)dict[svcID]) == true )
							{
								// Construct  CreateServiceInfo based on 
								CreateResellerServiceInfo info_in = 
									new CreateResellerServiceInfo();
								info_in.Service = info.Service.ServiceID;
								// Every component of a selected service is included; the page
								// offers no choice per component.
								foreach(ServiceComponentData comp in 
									info.ServiceComponents)
								{
									CreateResellerServiceComponentInfo comp_in = 
										new CreateResellerServiceComponentInfo();
									comp_in.ServiceComponent = 
										comp.ServiceComponentID;
									clist.Add(comp_in);
								}
								info_in.ServiceComponents = (CreateResellerServiceComponentInfo[])
									clist.ToArray(typeof(CreateResellerServiceComponentInfo));
								// clist is reused for each selected service, so it is cleared once
								// its contents have been copied into that service's array.
								clist.Clear();
								slist.Add(info_in);
							}
						}
						if(slist.Count > 0)
						{
							try
							{
								// Call provision engine
								IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine(); 
								provEngine.ResellerAddServices(ResellerInfo.Reseller.OUID,
									(CreateResellerServiceInfo[])slist.ToArray(typeof(CreateResellerServiceInfo)));
								// Passing false lets the request finish normally, so the redirect
								// does not reach the catch block as an exception.
								Response.Redirect("service_list.aspx", false);
							}
							catch (Exception ex)
							{
								SetErrorMessage(_("MSGID_768"), ex);
							}
						}
						else
						{
							// Save with nothing ticked only shows an error and stays on the page.
							SetErrorMessage(_("MSGID_603"));
						}
					}
					break;
			}
		}		

		private ServiceInfo[] Services
		{
			get
			{
				// Computed once per page instance; later reads return the cached array.
				if(sinfo == null)
				{
					sinfo = ServiceHelper.GetActiveServices();
					Hashtable avail = new Hashtable();
					if(sinfo != null)
					{
						foreach(ServiceInfo s in sinfo)
						{
							// Hashtable.Add throws if the active list holds the same ID twice.
							avail.Add(s.ServiceID.ID, s);
						}
						ResellerServiceInfo[] resInfo = ResellerInfo.Services; 
						if(resInfo != null && resInfo.Length > 0)
						{
							foreach(ResellerServiceInfo r in resInfo)
							{
								// Example: active services 1, 2, 3 with the reseller already
								// holding 2 leaves 1 and 3.
								if(avail.ContainsKey(r.ServiceID.ID))
								{
									avail.Remove( r.ServiceID.ID );
								}
							}
						}
						if ( avail.Count > 0 )
						{
							sinfo = new ServiceInfo[avail.Count];
							// Values come out in Hashtable order, not in the order returned by
							// GetActiveServices.
							ICollection l = avail.Values;
							int i = 0;
							foreach ( ServiceInfo si in l )
							{
								sinfo[i] = si;
								i++;
							}
						}
						else
						{
							// An empty array rather than null lets callers test Length without a
							// null check.
							sinfo = new ServiceInfo[0];
						}

					}
					else
					{
						sinfo = new ServiceInfo[0];
					}
				}
				return sinfo;
			}
		}

		private TableCell RenderOKButtonCell()
		{
			TableCell c = new TableCell();
			c.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
		
			// create the OK button
			Button okButton = new Button();
			// Its handler, Button_Command, only redirects back to the service list.
			okButton.Text = "OK";
			c.Controls.Add(okButton);
			okButton.Command += 
				new CommandEventHandler(this.Button_Command);
			okButton.Width = new Unit(50,UnitType.Pixel);
			return c;
		}
		private void Button_Command(object sender, CommandEventArgs e)
		{
			Response.Redirect("service_list.aspx", false);
		}
	}
}
