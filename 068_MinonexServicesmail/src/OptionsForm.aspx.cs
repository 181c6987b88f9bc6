/*
 * Builds the service-level options form for the mail component: eight checkboxes that switch
 * individual mail features on or off. Each Prepare*Form method builds the same table in a
 * different mode (add, edit or read-only) and adds it as a child control. GetData and SetData then
 * read and write the checkbox values through that table as a dictionary keyed by row name.
 * LoadDefaultData supplies starting values under the same keys.
 */
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Minonex.CP.Lib;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.Validation;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using static Minonex.WVH.ServiceFrontendPlugin.ContextObject;

namespace Minonex.Services.mail
{
	public class OptionsForm : ServiceComponentForm 
	{
		/// This is the context in which the page is running
		public Operation InvocationContext;

		public OptionsForm(ServiceComponentForm.Modes mode)
			: base(mode) {}

		/// <summary>
		/// True only for the three plan operations: create, modify and destroy.
		/// </summary>
		private bool isPlan()
		{
			return (InvocationContext == Operation.PlanCreate ||
				InvocationContext == Operation.PlanModify ||
				InvocationContext == Operation.PlanDestroy);
		}
		public override string ServiceComponentName 
                { 
			get {return CommonDefinitions.LongName;}
                }

        public override ServiceComponentID ServiceComponentID 
                {            
			get {
				return new ServiceComponentID (CommonDefinitions.ComponentName, CommonDefinitions.ComponentVersion);
			}
                }

		protected override void PrepareAddForm()
		{
			FormTable formTable = PrepareFormTable();
			formTable.Mode = FormTable.FormTableMode.Add;
			Controls.Add(formTable);
		}

		protected override void PrepareEditForm()
		{
			FormTable formTable = PrepareFormTable();
			formTable.Mode = FormTable.FormTableMode.Edit;
			Controls.Add(formTable);
		}

		protected override void PrepareOverviewForm()
		{
			FormTable formTable = PrepareFormTable();
			formTable.Mode = FormTable.FormTableMode.Readonly;
			Controls.Add(formTable);
		}

		private FormTable PrepareFormTable ()
		{
			FormTable FTbl = new FormTable ();
			FTbl.HasButtons = false;

			FTbl.Rows.Add (new SubtitleRow(_("MSGID_MAIL_27EA78A6")));
			// The row names match the keys in LoadDefaultData, so keep them in step when adding or
			// renaming a row.
			FTbl.Rows.Add (new CheckBoxRow ("EnableMailingLists", _("MSGID_MAIL_2E986129"),
				Globals.LoginLevelData ["IconPath"].ToString()));

			FTbl.Rows.Add (new CheckBoxRow ("EnableDomainAliases", _("MSGID_MAIL_1AA9A9C4"),
				Globals.LoginLevelData ["IconPath"].ToString()));

			FTbl.Rows.Add (new CheckBoxRow ("EnableDistributionLists", _("MSGID_MAIL_25C3980F"),
				Globals.LoginLevelData ["IconPath"].ToString()));

			FTbl.Rows.Add (new CheckBoxRow ("EnableSpamFilters", _("MSGID_MAIL_188EE49E"),
				Globals.LoginLevelData ["IconPath"].ToString()));

			FTbl.Rows.Add (new CheckBoxRow ("EnableUserAliases", _("MSGID_MAIL_3609665D"),
				Globals.LoginLevelData ["IconPath"].ToString()));

			FTbl.Rows.Add (new CheckBoxRow ("EnableWebAccess", _("MSGID_MAIL_3630FB27"),
				Globals.LoginLevelData ["IconPath"].ToString()));

			FTbl.Rows.Add (new CheckBoxRow ("EnableForwards", _("MSGID_MAIL_D8111C"),
				Globals.LoginLevelData ["IconPath"].ToString()));

			FTbl.Rows.Add (new CheckBoxRow ("EnableAutoresponders", _("MSGID_MAIL_8AE22BA"),
				Globals.LoginLevelData ["IconPath"].ToString()));

			return FTbl;
		}

		protected override IDictionary GetData()
		{
			// Assumes a Prepare*Form method already ran and the form table is the first child
			// control. Otherwise the index or the cast throws.
			FormTable FTbl = (FormTable) Controls [0];
			return FTbl.GetFormProperties ();
		}

		protected override void SetData(IDictionary prop)
		{
			FormTable FTbl = (FormTable) Controls [0];
			FTbl.SetFormProperties (prop);
		}

		public override IDictionary LoadDefaultData()
		{
			// Mailing lists and domain aliases start off; the other six features start on.
			IDictionary prop = new Hashtable ();
			prop ["EnableMailingLists"] = false;
			prop ["EnableDomainAliases"] = false;
			prop ["EnableDistributionLists"] = true;
			prop ["EnableSpamFilters"] = true;
			prop ["EnableUserAliases"] = true;
			prop ["EnableWebAccess"] = true;
			prop ["EnableForwards"] = true;
			prop ["EnableAutoresponders"] = true;
			return prop;
			
		}
	}
}
