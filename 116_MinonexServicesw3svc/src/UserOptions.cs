/*
 * A service component form for the w3svc component whose form table has no rows, so every mode
 * renders an empty table without buttons. Its name and ID come from CommonDefinitions. One of the
 * Prepare*Form methods must run before GetData or SetData, because those methods cast Controls[0]
 * to the FormTable added there.
 */
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.Controls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.WebUI;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.WVH;

namespace Minonex.Services.w3svc
{
	public class UserOptions : ServiceComponentForm
	{	
		public UserOptions(Modes mode) : base(mode) {}

		public override string ServiceComponentName {
			get { 
				return CommonDefinitions.LongName; 
			}
		}

		public override ServiceComponentID ServiceComponentID {
			get { 
				return (new ServiceComponentID(CommonDefinitions.ComponentName, CommonDefinitions.ComponentVersion)); 
			}
		}

		protected override void PrepareAddForm() {
			FormTable form = PrepareFormTable();
			form.Mode = FormTableMode.Add;		
			this.Controls.Add(form);
		}

		protected override void PrepareEditForm() {
			FormTable form = PrepareFormTable();
			form.Mode = FormTableMode.Edit;		
			this.Controls.Add(form);
		}

		protected override void PrepareOverviewForm() {
			FormTable form = PrepareFormTable();
			form.Mode = FormTableMode.Overview;			
			this.Controls.Add(form);
		}


		/// <summary>
		/// No rows are added, so GetFormProperties and SetFormProperties work on an empty table.
		/// </summary>
		private FormTable PrepareFormTable() {
			FormTable form = new FormTable();
			form.HasButtons = false;
			
			return form;
		}

		protected override IDictionary GetData() {
			FormTable form = (FormTable)Controls[0];
			return (form.GetFormProperties());
		}

		protected override void SetData(IDictionary prop) {
			FormTable form = (FormTable)Controls[0];
			form.SetFormProperties(prop);
		}

		/// <summary>
		/// The Hashtable is empty, so no field gets a default value.
		/// </summary>
		public override IDictionary LoadDefaultData() {
			Hashtable result  = new Hashtable();
			return result;
		}
	}
}
