/*
 * Settings form for the DNS service component, with a dedicated-server checkbox, a reverse-zone
 * checkbox and a zone limit. The add, edit and overview modes all build the same table through
 * PrepareFormTable and differ only in the table mode. GetData and SetData then read and fill that
 * table as the page's first control. LoadDefaultData supplies starting values under the same keys
 * the rows use.
 */
using System.Web;
using System.Collections;
using Minonex;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;


namespace Minonex.Services.DNS
{
	public class AdvancedDNSServiceComponent:ServiceComponentForm
	{
		public ContextObject.Operation InvocationContext;

		public AdvancedDNSServiceComponent(Modes mode,ContextObject.Operation InvocationContext):base(mode)
		{
			this.InvocationContext=InvocationContext;
		}
		
		#region Service Component Implementation

		public override string ServiceComponentName 
		{
			get
			{
				// The long name and the component version are joined with a colon and passed
				// through the _ localizer.
				return _(CommonDefinitions.LongName + ":" + CommonDefinitions.ComponentVersion.ToString());
			}
		}

		public override ServiceComponentID ServiceComponentID {
			get {
				return CommonDefinitions.ServiceComponentID;
			}
		}
		#endregion
	

	
		#region Mode-specific Code
		protected override void PrepareAddForm()
		{
			FormTable formTable = PrepareFormTable();
			formTable.Mode = FormTableMode.Add;
			this.Controls.Add(formTable);
		}

		protected override void PrepareEditForm()
		{
			FormTable formTable = PrepareFormTable();
			formTable.Mode = FormTableMode.Edit;
			this.Controls.Add(formTable);
		}
		protected override void PrepareOverviewForm()
		{
			FormTable formTable = PrepareFormTable();						
			formTable.Mode = FormTableMode.Overview;
			this.Controls.Add(formTable);
		}

		/// <summary>
		/// Row names double as the dictionary keys used by GetFormProperties and SetFormProperties,
		/// so renaming a row means renaming the matching key in LoadDefaultData. NumDNSZones is
		/// compulsory and limited to 1 through 1000.
		/// </summary>
		private FormTable PrepareFormTable()
		{
			FormTable table = new FormTable();

			table.Rows.Add ( new CheckBoxRow("AllowSubdomainsOnly", 
				_("MSGID_DNS_239E1D19"), 
		  
				Globals.LoginLevelData[ "IconPath" ].ToString()));					
			/*
			 MSGID_DNS_239E1D19: Dedicated DNS server for each virtual server
			*/



			table.Rows.Add ( new CheckBoxRow("AllowReverseZone", 
				_("MSGID_DNS_E644FE6"),      
				Globals.LoginLevelData[ "IconPath" ].ToString()));
			/*
			 MSGID_DNS_E644FE6: Create reverse zone files for each virtual server
			*/

			table.Rows.Add ( new RangeNumericRow("NumDNSZones",
				_("MSGID_DNS_3D956DB"),1,1000,FormTableFlags.Compulsory ));						
			/*
			 MSGID_DNS_3D956DB: Maximum number of zones
			*/
			
			table.HasButtons = false;
   
			return table;

		}

		protected override IDictionary GetData()
		{
			// Assumes one of the Prepare*Form methods ran first, so the FormTable is Controls[0];
			// otherwise the index or the cast fails.
			FormTable table = (FormTable)this.Controls[0];
			return table.GetFormProperties();
		}

		protected override void SetData(IDictionary prop)
		{
			FormTable table = (FormTable)this.Controls[0];
			table.SetFormProperties ( prop );
		}

		public override IDictionary LoadDefaultData()
		{
			Hashtable Data=new Hashtable();
			// The default of 5 lies inside the 1 to 1000 range that the NumDNSZones row enforces.
			Data["NumDNSZones"]  = 5;
			Data["AllowSubdomainsOnly"] = true;
			Data["AllowReverseZone"] = false;
			return Data;
		}


		#endregion
	}
}
