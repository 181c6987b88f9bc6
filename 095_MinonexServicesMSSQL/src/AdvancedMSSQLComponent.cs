/*
 * Builds the service or plan form for a database hosting component. The form has a database count,
 * a size, a management switch and, when the license allows it, one checkbox per database tool of
 * the filtered type. The constructor loads the tool table once, and both the form builder and
 * SetData read it, so checkbox keys and defaults use the same ids. SetData turns the stored comma
 * list into per-tool checkbox values, and GetData folds the checked boxes back into one comma
 * list. Both data methods take the form from Controls[0], so one of the Prepare methods must have
 * added it first.
 */
using System;

using System.Collections;
using System.Data;
using System.Web;
using System.Web.SessionState;

using Minonex.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.CP.Lib;

using Minonex.Lib.DataBase;

namespace Minonex.Services.MSSQL
{
   /// <summary>
   ///  AdvancedMSSQLComponent  
   /// </summary>
   /// 
   public class AdvancedMSSQLComponent : ServiceComponentForm
   {
       /// <summary>
       /// Tells plan operations apart from other operations; isPlan reads it to decide whether
       /// count and size are required.
       /// </summary>
       public ContextObject.Operation InvocationContext;
	
	   public AdvancedMSSQLComponent( ServiceComponentForm.Modes mode, ContextObject.Operation InvocationContext)
               : base( mode )
       {
           this.InvocationContext = InvocationContext;
           // The tool table comes from the provisioning engine and is kept for the life of the
           // instance. Its rows must have "id" and "toolname" columns, which the code below reads.
           IProvEngineConn ProvEng = Minonex.CP.ConnectionManager.CurrentProvEngine();
           SearchObject so = new SearchObject();
           so.AddComparison("ToolType", "Microsoft SQL Server 2005");
           toolList = ProvEng.GetDBToolsList("", so);
       }

      private System.Data.DataTable toolList;
      
      /// <summary>
      /// Returns true only when adding, deleting or editing a plan; any other operation returns
      /// false.
      /// </summary>
      private bool isPlan ()
       {
           switch (InvocationContext)
           {
               case ContextObject.Operation.ADD_PLAN:
               case ContextObject.Operation.DELETE_PLAN:
               case ContextObject.Operation.EDIT_PLAN:
                   return true;
               default:
                   return false;
           }
       }

      /// <summary>
      ///  The name of this component.
      /// </summary>
      /// 
      public override string ServiceComponentName
         {
         // Joins the localized long name and the version with a colon, e.g. "<long name>:1.5.0",
         // then passes the result through the string lookup again.
         get { return _(CommonDefinitions.LongName + ":" +
       CommonDefinitions.ComponentVersion ) ; }
         }

      /// <summary>
      ///  The Service Component ID for the service the
      ///  component of this instance belongs.
      /// </summary>
      /// 
      public override ServiceComponentID ServiceComponentID {
         get { return CommonDefinitions.ServiceComponentID; }
         }

      /// Populate this list with name value pairs you want in form
      /// when an "Add New Component" operation is performed
      /// 
      ///<notes>
      /// This is the defaults that the wizard will show you
      ///</notes>
      /// 
        public override IDictionary LoadDefaultData()
      {
         // Defaults for a new component are one database, a size of 20, and management switched
         // off.
         Hashtable ret = new Hashtable();
         ret["TotalDatabaseCount"] = 1 ;
         ret["TotalDatabaseSize"] = 20;
         ret["EnableDBMgmt"] = false;
		 return ret;
      }

      /// Populate Add page - createform.aspx
      /// Will use FormTable
      /// 
      protected override void PrepareAddForm()
      {
          FormTable form = PrepareFormTable();
          form.Mode = FormTableMode.Add;
          this.Controls.Add(form);
      }

      /// Populate Edit page - editform.aspx
      /// Will use FormTable
      /// 
      protected override void PrepareEditForm()
      {
          FormTable form = PrepareFormTable();
          form.Mode = FormTableMode.Edit;
          this.Controls.Add(form);
      }

      /// Populate Overview page - overview.aspx
      /// Will use FormTable
      /// 
      protected override void PrepareOverviewForm()
      {
          FormTable form = PrepareFormTable();
          form.Mode = FormTableMode.View;
          this.Controls.Add(form);
      }

      protected override IDictionary GetData()
      {
         // Controls[0] is the FormTable added by PrepareAddForm, PrepareEditForm or
         // PrepareOverviewForm; the cast fails if none of them ran.
         FormTable f = ( FormTable ) Controls[0];
         string DatabaseTools = "";

         IDictionary formProp = f.GetFormProperties();

         IDictionaryEnumerator formEnum = formProp.GetEnumerator();

         // Keys are only collected inside the loop and removed after it, because changing a
         // dictionary while enumerating it invalidates the enumerator.
         ArrayList toRemove = new ArrayList();

         while (formEnum.MoveNext())
         {
             string key = formEnum.Key as String;

             if (key.StartsWith("DatabaseTool_"))
             {
                 toRemove.Add(formEnum.Key);

                 bool value = (bool)formEnum.Value;

                 if (value)
                 {
                     // The prefix "DatabaseTool_" is 13 characters long, so Substring(13) leaves
                     // just the tool id; "DatabaseTool_7" gives 7.
                     int ToolID = Int32.Parse(key.Substring(13));
                     // Each checked id gets a trailing comma, so tools 3 and 7 checked in that
                     // enumeration order build "3,7,".
                     DatabaseTools = DatabaseTools + ToolID.ToString() + ",";
                 }
             }
         }

         foreach (string key in toRemove)
         {
             formProp.Remove(key);
         }

         // Trims the last comma, turning "3,7," into "3,7"; when nothing is checked the value
         // stays an empty string.
         if (DatabaseTools != "")
         {
             DatabaseTools = DatabaseTools.Substring(0, DatabaseTools.Length - 1);
         }

         formProp.Add("DatabaseTools", DatabaseTools);

         return formProp ;
      }

       protected override void SetData(IDictionary prop)
      {

         FormTable form = ( FormTable ) Controls [0];

         // Every known tool starts unchecked, so a tool missing from the stored list shows as a
         // cleared box.
         foreach (DataRow row in toolList.Rows)
         {
             prop["DatabaseTool_" + row["id"].ToString()] = false;
         }

         if (prop != null)
         {
             object DatabaseTools = prop["DatabaseTools"];

             if (DatabaseTools != null)
             {
                 // A stored "3,7" sets DatabaseTool_3 and DatabaseTool_7 to true, overriding the
                 // false written above.
                 string[] tools = DatabaseTools.ToString().Split(',');

                 foreach (string tool in tools)
                 {
                    prop["DatabaseTool_" + tool] = true;
                 }
             }
         }

         form.SetFormProperties(prop);
         
      }

        private FormTable PrepareFormTable()
        {
            FormTable form = new FormTable();
            InfiniteNumericRow row1 = new InfiniteNumericRow("TotalDatabaseCount", _("MSGID_WVH_24E41399"));

            InfiniteNumericRow row2 = new InfiniteNumericRow("TotalDatabaseSize",  _("MSGID_WVH_130EBBBA"));

            CheckBoxRow row3 = new CheckBoxRow("EnableDBMgmt", _("MSGID_WVH_1684E301"), Globals.LoginLevelData["IconPath"].ToString());

            // Without the license add-on, the management box cannot be changed in add or edit
            // mode.
            if (LicenseAllowsDBMgmt())
            {
                row3.EditStyle = FormTableRowStyle.Active;
            }
            else
            {
                row3.EditStyle = FormTableRowStyle.Readonly;
                row3.AddStyle = FormTableRowStyle.Readonly;
            }

            // Plan operations leave count and size optional, while every other operation requires
            // both.
            if (!isPlan())
            {
                row1.Required = true;
                row2.Required = true;
            }

            form.Rows.Add(row1);
            form.Rows.Add(row2);
            form.Rows.Add(row3);

            // Tool checkboxes appear only when the license allows management, one per row of the
            // tool table. Each is keyed by its row id, matching the keys GetData and SetData use.
            if (LicenseAllowsDBMgmt())
            {
                form.Rows.Add(new SubtitleRow(_("MSGID_WVH_2491A78E")));
                
                CheckBoxRow row;

                foreach (DataRow dbToolRow in toolList.Rows)
                {
                    row = new CheckBoxRow("DatabaseTool_" + dbToolRow["id"].ToString(), dbToolRow["toolname"].ToString(), Globals.LoginLevelData["IconPath"].ToString());

                    form.Rows.Add(row);
                }
            }

            form.HasButtons = false;

            return form;
        }

        /// <summary>
        /// Returns false during a grace period, when the license has no "MSSQL" add-on, or when
        /// fetching or reading the license throws. Otherwise the add-on's boolean value decides.
        /// The form builder calls this twice, and each call queries the engine again.
        /// </summary>
        private bool LicenseAllowsDBMgmt()
        {
            try
            {
                //getting the license object
                License myLicense = null;
                IProvEngineConn ProvEng = Minonex.CP.ConnectionManager.CurrentProvEngine();
                myLicense = ProvEng.GetLicenseInformation();
                //take care of grace
                if (myLicense.IsGracePeriod)
                {
                    return false;
                }
                else if (myLicense.Addons.ContainsKey("MSSQL"))
                {
                    return (Boolean)myLicense.Addons["MSSQL"];
                }
                else return false;
            }
            catch
            {
                return false;
            }

        }

    }

}
