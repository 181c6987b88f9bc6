/*
 * Builds the ODBC count form that the service framework shows in add, edit and overview modes.
 * Each Prepare method builds one FormTable with three numeric rows, keyed TotalSQLDSNCount,
 * TotalAccessDSNCount and TotalMyODBCDSNCount. It sets the table's mode and adds the table as the
 * child control. GetData and SetData then read and write that table through Controls[0], and
 * LoadDefaultData offers 5 for each count.
 */
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.CP.siteadmin;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.ODBC
{
	public class AdvancedODBCServiceComponent : ServiceComponentForm
	{
		/// <summary>
		/// The operation this form was created for; isPlan reads it to decide whether the count
		/// rows are mandatory.
		/// </summary>
		public ContextObject.Operation InvocationContext;

		public AdvancedODBCServiceComponent (Modes mode, ContextObject.Operation InvocationContext) : base(mode)
		{
			this.InvocationContext = InvocationContext;
		}

		#region Additional Functions
		private bool isPlan()
		{
		    // Only the three site plan operations count as plan context; ADD, EDIT, OVERVIEW and
		    // any other value give false.
		    if (InvocationContext == ContextObject.Operation.SITE_CREATE ||
		        InvocationContext == ContextObject.Operation.SITE_EDIT ||
		        InvocationContext == ContextObject.Operation.SITE_OVERVIEW)
		        return true;
		    return false;
		}
		#endregion	

		#region IVirtualServiceComponentForm Members...
		public override string ServiceComponentName
		{
			get
			{
				return _("MSGID_WVH_7C54E15");
			}
		}
		public override ServiceComponentID ServiceComponentID 
		{
			get
			{							
				return new ServiceComponentID("odbc", "2.0.0");				
			}
		}
		
		protected override void PrepareAddForm() 
		{
			FormTable formtable = PrepareFormTable();
			formtable.Mode = FormTableMode.AddMode;
			Controls.Add(formtable);
		}

		protected override void PrepareEditForm()
		{
			FormTable formtable = PrepareFormTable();
			formtable.Mode = FormTableMode.EditMode;
			Controls.Add(formtable);
		}

		protected override void PrepareOverviewForm() 
		{
			FormTable formtable = PrepareFormTable();
			formtable.Mode = FormTableMode.OverviewMode;
			Controls.Add(formtable);
		}
        
		private FormTable PrepareFormTable()
		{
			FormTable formtable		 = new FormTable();

			InfiniteNumericRow odbcSqlDsnRow    = new InfiniteNumericRow("TotalSQLDSNCount", _("MSGID_WVH_313CFC42")); 
			// Outside a plan context each count must be filled in; in a site plan the rows stay
			// optional.
			if (!isPlan())
				odbcSqlDsnRow.Required = true;
			formtable.Rows.Add(odbcSqlDsnRow);

			InfiniteNumericRow odbcAccessDsnRow = new InfiniteNumericRow("TotalAccessDSNCount", _("MSGID_WVH_1A7FC0EE"));
			if (!isPlan())
				odbcAccessDsnRow.Required = true;
			formtable.Rows.Add(odbcAccessDsnRow);

			InfiniteNumericRow odbcMyOdbcRow	= new InfiniteNumericRow("TotalMyODBCDSNCount", _("MSGID_WVH_29C2A6DE"));
			if (!isPlan())
				odbcMyOdbcRow.Required = true;
			formtable.Rows.Add(odbcMyOdbcRow);

			formtable.HasButtons	 = false;	//	Buttons will be displayed by the container

			return formtable;		
		}

		protected override IDictionary GetData()
		{
			//take advantage of the fact that we have only one page here...
			FormTable formtable = (FormTable) Controls[0];

			return formtable.GetFormProperties();
		}

		protected override void SetData( IDictionary prop )
		{
			// Like GetData, this must run after one of the Prepare methods has added the FormTable
			// as the first child control.
			FormTable formtable = (FormTable) Controls[0];
			formtable.SetFormProperties( prop );
		}

		public override IDictionary LoadDefaultData()
		{
			Hashtable props = new Hashtable();
			// These keys are the same names given to the rows in PrepareFormTable.
			props["TotalSQLDSNCount"]		=5;
			props["TotalAccessDSNCount"]	=5;
			props["TotalMyODBCDSNCount"]	=5;
			
			return props;
		}
		#endregion
	}	
}
