/*
 * Per-user options form for the FrontPage component, built by a service component host in add,
 * edit or overview mode. Each Prepare*Form override adds a fresh form table as the first child
 * control, which GetData and SetData reach as Controls[0]. The table holds one ContentUploader
 * checkbox only in appliance mode and is otherwise empty. The defaults are an empty dictionary.
 */
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using System.Collections;
using Minonex.CP.Lib.Pages;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.FrontPage
{
	public class UserOptions : ServiceComponentForm 
	{
		public UserOptions(ServiceComponentForm.Modes mode) : base(mode){}
		
		public override string ServiceComponentName
		{
			get
			{
				return CommonDefinitions.LongName;
			}
		}

		public override Minonex.WVH.ServiceComponentID ServiceComponentID
		{
			get
			{
				// Builds the same name and version pair as CommonDefinitions.ServiceComponentID.
				return new ServiceComponentID(CommonDefinitions.ComponentName, CommonDefinitions.ComponentVersion);
			}
		}

		protected override void PrepareAddForm()
		{
			FormTable myForm = PrepareFormTable();
			myForm.Mode = FormTableMode.Add;
			Controls.Add(myForm);
		}
		protected override void PrepareEditForm()
		{
			FormTable myForm = PrepareFormTable();
			myForm.Mode = FormTableMode.Edit;
			Controls.Add(myForm);
		}

		protected override void PrepareOverviewForm()
		{
			FormTable myForm = PrepareFormTable();
			myForm.Mode = FormTableMode.View;
			Controls.Add(myForm);
		}
		
		private FormTable PrepareFormTable()
		{
			FormTable myForm = new FormTable();
			myForm.HasButtons = false;
			// Outside appliance mode no rows are added, and in either mode LoadDefaultData gives
			// no default for ContentUploader.
			if(Minonex.WVH.Constants.APPLIANCE_MODE)
			{
				myForm.Rows.Add(new CheckBoxRow("ContentUploader", _("MSGID_WVH_2509CB8D"), Globals.LoginLevelData["IconPath"].ToString()));
			}
			return myForm;
		}

		protected override IDictionary GetData()
		{
			FormTable myForm = (FormTable)Controls[0];
			return myForm.GetFormProperties();
		}
		
		protected override void SetData(IDictionary prop)
		{
			FormTable myForm = (FormTable)Controls[0];
			myForm.SetFormProperties(prop);
		}
		
		public override IDictionary LoadDefaultData()
		{
			return new Hashtable();
		}
	}
}
