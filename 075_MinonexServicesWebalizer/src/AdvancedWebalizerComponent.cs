/*
 * Service component form for Webalizer that holds no data of its own. Every mode builds the same
 * empty form table with no buttons, and loading or saving data uses empty hashtables. The base
 * class receives the mode in the constructor and decides which Prepare method runs. The Prepare
 * methods differ only in the FormTableMode they set before adding the table to Controls.
 */
using System;
using System.Collections;
using Minonex;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.WVH.ServiceFrontendPlugin;
using static Minonex.WVH.ServiceFrontendPlugin.ContextObject;
using Minonex.CP;

namespace Minonex.Services.Webalizer
{
	public class AdvancedWebalizerComponent : ServiceComponentForm
	{
        public AdvancedWebalizerComponent( Modes mode, Operation InvocationContext ) : base( mode )
        {
            this.InvocationContext = InvocationContext;
		}
		
		public override String ServiceComponentName 
        {
			// The display name joins the localized long name and the version with a colon, then
			// passes the whole string through localization again.
			get { return _(CommonDefinitions.LongName + ":" + CommonDefinitions.ComponentVersion); }
		}
		
		public override ServiceComponentID ServiceComponentID 
        { 
			get { return CommonDefinitions.ServiceComponentID; }
		}
		
		public override IDictionary LoadDefaultData()
		{
			return new Hashtable();
		}
		
		protected override void PrepareAddForm()
		{
			FormTable formTable = PrepareFormTable();		
			formTable.Mode = FormTableMode.Add;
			Controls.Add( formTable );
		}
		
		protected override void PrepareEditForm()
		{
			FormTable formTable = PrepareFormTable();
			formTable.Mode = FormTableMode.Edit;
			Controls.Add( formTable );
		}
		
		protected override void PrepareOverviewForm()
		{
			FormTable formTable = PrepareFormTable();		
			formTable.Mode = FormTableMode.Overview;
			Controls.Add( formTable );
		}
		
		protected override IDictionary GetData()
		{
			return new Hashtable();
		}
		
		protected override void SetData( IDictionary prop )
		{
		}
		
		private FormTable PrepareFormTable()
		{
			FormTable formTable = new FormTable();
			formTable.HasButtons = false;
			return formTable;
		}
		
		public Operation InvocationContext;
	}
}
