/*
 * Builds the WebHosting settings form for sites and for site plans. Each Prepare method creates
 * one FormTable through PrepareFormTable, sets its mode and adds it as the first child control.
 * GetData and SetData then reach it as Controls[0], so one of the Prepare methods must run first.
 * Which rows appear depends on the form mode, on whether the invocation context is a plan
 * operation, and on Globals.IsAppliance.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using Minonex.Lib.Logging;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib.Controls;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI;

namespace Minonex.Services.WebHosting.Frontend
{
	public class WebHostingForm : ServiceComponentForm
	{
		public ContextObject.Operation InvocationContext;
		public WebHostingConfig Config;

		/// <summary>
		/// Plan operations hide the per-site IP settings and make the numeric fields optional.
		/// </summary>
		private bool isPlan()
		{
			switch( InvocationContext )
			{
				case ContextObject.Operation.CREATE_PLAN :
				case ContextObject.Operation.EDIT_PLAN :
				case ContextObject.Operation.VIEW_PLAN :
					return true;
				default:
					return false;	
			}
		}

		#region Constructors
		/// <summary>
		/// Leaves Config null. The rows that read Config exist only for non-plan Edit or Overview
		/// forms, so this overload suits Add forms and plan forms.
		/// </summary>
		public WebHostingForm(Modes mode, ContextObject.Operation InvocationContext) : base(mode)
		{
			this.InvocationContext = InvocationContext;
		}

		public WebHostingForm(Modes mode, ContextObject.Operation InvocationContext, WebHostingConfig Config) : base(mode)
		{
			this.InvocationContext = InvocationContext;
			this.Config = Config;
		}
		#endregion

		#region Overridden methods
		public override String ServiceComponentName
		{
			get { return CommonDefinitions.LongName; }
		}

		public override ServiceComponentID ServiceComponentID
		{
			get { return CommonDefinitions.PluginID; }
		}
		#endregion


		#region Overriden form preparation methods
		protected override void PrepareAddForm() 
		{
			FormTable ft = PrepareFormTable();
			ft.Mode = FormTableMode.Add;
			Controls.Add(ft);
		}

		protected override void PrepareEditForm()
		{
			FormTable ft = PrepareFormTable();
			ft.Mode = FormTableMode.Edit;
			Controls.Add(ft);
		}

		protected override void PrepareOverviewForm() 
		{
			FormTable ft = PrepareFormTable();
			ft.Mode = FormTableMode.Overview;
			Controls.Add(ft);
		}

		private FormTable PrepareFormTable()
		{
			// Worked example: on an appliance, a non-plan Edit form gets these rows in order:
			// ChangeIPNotification, IPSelection, ip, BandwidthQuota, BillingCycleStartDay, the two
			// bandwidth action boxes, BandwidthCapped when Config.BandwidthCapped is set,
			// DiskQuota and MaxUsers.
			FormTable ft = new FormTable();
			// To avoid CP adding OK and Cancel button
			ft.HasButtons = false;

			// We donot want to show IpBased Related things in sitepln.
			if( !isPlan() )
			{
				if(Mode == Modes.Add || Mode == Modes.Overview)
				{
					AutoRadioButtonsRow rbr = new AutoRadioButtonsRow("IsIpbased", _("MSGID_WVH_28C90EB0"));
					rbr.AddItem(_("MSGID_WVH_18C0B803"));
					rbr.AddItem(_("MSGID_WVH_2857E6D5"));		
					ft.Rows.Add(rbr);
				}
			}

			// We donot want to show IpBased Related things in sitepln.
			if( !isPlan() )
			{		
				if(Mode == Modes.Overview) 
				{
					// Overview shows the address as a text row. Other modes on an appliance get an
					// IPRow named "ip" further down, so at most one "ip" row is ever added.
					ft.Rows.Add(new TextBoxRow("ip", _("MSGID_WVH_7AC9FFE")));	
				}
			}

			// We donot want to show IpBased Related things in sitepln.
			if( !isPlan() )
			{
				if(Mode == Modes.Edit && Globals.IsAppliance)
				{
					// Show the different Message based on where he is switching.
					string str;
					// Reads Config, so an Edit form on an appliance needs the constructor that
					// takes Config. The message shown depends on the current IsIpbased value.
					if(! Config.IsIpbased)
					{
						str = _("MSGID_WVH_23F8EAE9");
					}
					else
					{
						str = _("MSGID_WVH_2B9184E7");
					}

					CheckBoxRow cb = new CheckBoxRow("ChangeIPNotification", str, Globals.LoginLevelData["IconPath"].ToString());
					cb.EmbeddedHelpMsg = _("MSGID_WVH_87033E4");
					ft.Rows.Add(cb);
				}
			}

			// Now take care of the SiteIso or NasBased radiobutton
			if( !Globals.IsAppliance && Mode != Modes.Edit) 
			{
				// Outside an appliance, Add and Overview forms offer the NAS choice plus the NAS
				// text field; Edit forms never do.
				AutoRadioButtonsRow rbr = new AutoRadioButtonsRow("IsNASbased", _("MSGID_WVH_B698F15"));
				rbr.AddItem(_("MSGID_WVH_153F63B6"));
				rbr.AddItem(_("MSGID_WVH_D0964FA"));
				ft.Rows.Add(rbr);
				ft.Rows.Add(new TextBoxRow("NAS", _("MSGID_WVH_1FF710D8")));
			}

			// Now take care of IpAddress Selection
			if ( Globals.IsAppliance && !isPlan() )
			{ 
				bool addIPSelection = true;
				// In Overview, a site that is not IP-based hides the IP selection radios.
				if(Mode == Modes.Overview && ! Config.IsIpbased)
				{
					addIPSelection = false;		
				}

				if( addIPSelection )
				{					
					AutoRadioButtonsRow rbr = new AutoRadioButtonsRow("IPSelection", _("MSGID_WVH_38D4309F"));
					rbr.AddItem(_("MSGID_WVH_104214A1"));
					rbr.AddItem(_("MSGID_WVH_418AB51"));
					ft.Rows.Add(rbr);
				}

				if(Mode != Modes.Overview) 
				{
					IPRow ipTB=new IPRow("ip",_("MSGID_WVH_457FFC8"));
					ft.Rows.Add(ipTB);
				}
			}

			// The quota rows are used as TextBoxRow to set Required and Unit. Bandwidth is in MB,
			// disk is in GB, and the user count has no unit.
			InfiniteNumericRow quota = new InfiniteNumericRow("BandwidthQuota", _("MSGID_WVH_C7F8F07"), true);

			if( !isPlan() )
			{
				(quota as TextBoxRow).Required = true;
			}

			(quota as TextBoxRow).Unit = Units.MB;
			ft.Rows.Add(quota);

			// The accepted range is 1 to 31; plans leave the field optional, while sites require
			// it.
			RangeNumericRow day = new RangeNumericRow("BillingCycleStartDay", _("MSGID_WVH_188C9092"), 1, 31);
			day.EmbeddedHelpMsg = _("MSGID_WVH_1D18B7CB");
			
			if( !isPlan() )
			{
				(day as TextBoxRow).Required = true;
			}
			else
			{
				(day as TextBoxRow).Required = false;				
			}

			ft.Rows.Add(day);

			CheckBoxRow sendmail = new CheckBoxRow("BandwidthActionSendMail", _("MSGID_WVH_217C5BCF"), Globals.LoginLevelData["IconPath"].ToString());
			ft.Rows.Add(sendmail);
			
			CheckBoxRow stopweb = new CheckBoxRow("BandwidthActionStopOrganization", _("MSGID_WVH_34DE7200"), Globals.LoginLevelData["IconPath"].ToString());
			ft.Rows.Add(stopweb);

			// In appliance, need to show this on edit forms only
			if( Globals.IsAppliance && !isPlan() && Mode == Modes.Edit && Config.BandwidthCapped )
			{					
				// This row appears only on appliance Edit forms for sites, and only when Config
				// already reports the bandwidth cap.
				CheckBoxRow cap = new CheckBoxRow("BandwidthCapped", _("MSGID_WVH_1A0C450"), Globals.LoginLevelData["IconPath"].ToString());
				ft.Rows.Add(cap);
			}

			InfiniteNumericRow diskquota = new InfiniteNumericRow("DiskQuota", _("MSGID_WVH_28762B6F"), true);			
			if( !isPlan() )
			{
				(diskquota as TextBoxRow).Required = true;
			}
			(diskquota as TextBoxRow).Unit = Units.GB;
			ft.Rows.Add(diskquota);

			InfiniteNumericRow user = new InfiniteNumericRow("MaxUsers", _("MSGID_WVH_179BD15E"), true);
			if( !isPlan() )
			{
				(user as TextBoxRow).Required = true;
			}
			ft.Rows.Add(user);
			
			return ft;
		}
		#endregion

		#region Form data access method
		protected override IDictionary GetData()
		{
			FormTable ft = (FormTable) Controls[0];
			return ft.GetFormProperties();
		}

		protected override void SetData(IDictionary prop)
		{
			FormTable ft = (FormTable)Controls[0];

			// The three radio fields pass through Convert.ToInt32 before they reach the form
			// table, so a bool true becomes 1 and false becomes 0; absent keys are left alone.
			if (prop.Contains("IsIpbased")) 
			{
				prop["IsIpbased"] = Convert.ToInt32(prop["IsIpbased"]);
			}

			if (prop.Contains("IPSelection")) 
			{
				prop["IPSelection"] = Convert.ToInt32(prop["IPSelection"]);
			}

			if (prop.Contains("IsNASbased")) 
			{
				prop["IsNASbased"] = Convert.ToInt32(prop["IsNASbased"]);
			}

			ft.SetFormProperties(prop);
		}
		#endregion

		/**
		 * Returns a hashtable of default values for the form the current mode
		 */
		public override IDictionary LoadDefaultData()
		{
			// These defaults match the QuotaObjects of the frontend service: 1024 MB bandwidth, 25
			// GB disk and 5 users. The billing day is today's day of the month, such as 17 on the
			// 17th, which always falls in the row's 1 to 31 range.
			IDictionary h = new Hashtable();
			h["BandwidthQuota"] = 1024;
			h["DiskQuota"] = 25;
			h["BillingCycleStartDay"] = DateTime.Now.Day;
			h["BandwidthActionSendMail"] = true;
			h["BandwidthActionStopOrganization"] = false;
			h["MaxUsers"] = 5;
			return h;
		}
	}
}
