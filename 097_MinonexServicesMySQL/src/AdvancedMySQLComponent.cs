using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Minonex.CP;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI.FormTable;

using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using static Minonex.WVH.ServiceFrontendPlugin.ContextObject;

namespace Minonex.Services.MySQL
{
  /// <summary>
  /// This class is the code behind for the adding
  /// and editing forms for MySQL
  /// </summary>
  public class AdvancedMySQLComponent : ServiceComponentForm
  {
    public Operation InvocationContext;

    // This is used to store the list of tools like
    // PhpMyAdmin so an id can get the name of the tool
    private DataTable toolList;

    /// <summary>
    /// If the InvocationContext relates to a plan, return true
    /// </summary>
    private bool isPlan()
    {
      // Only the plan-edit contexts count as plans; every other context is treated as an account.
      switch (InvocationContext)
      {
        case Operation.AccountPlanEdit:
        case Operation.ResellerPlanEdit:
        case Operation.CustomerPlanEdit:
          return true;
      }
      return false;
    }

    public AdvancedMySQLComponent(Modes mode, Operation InvocationContext) 
      : base(mode)
    {
      this.InvocationContext = InvocationContext;
      IProvEngineConn engine = ConnectionManager.CurrentProvEngine();
      SearchObject search = new SearchObject();
      search.AddComparison("ToolType", "MySQL");
      // The tool list is loaded once per component and drives both the checkboxes and the reset in
      // SetData, so they always match.
      toolList = engine.GetDBToolsList("", search);
    }
    #region Component information
    /// <summary>
    /// The name of the component
    /// </summary>
    public override string ServiceComponentName
    {
      get
      {
        return _(CommonDefinitions.LongName + ":" + CommonDefinitions.ComponentVersion.ToString());
      }
    }

    /// <summary>
    /// The service component ID
    /// </summary>
    public override Minonex.WVH.ServiceComponentID ServiceComponentID
    {
      get
      {
        return CommonDefinitions.ServiceComponentID;
      }
    }

    /// <summary>
    /// This function supplies default data for the form
    /// </summary>
    public override IDictionary LoadDefaultData()
    {
      Hashtable defaultValues = new Hashtable();
      defaultValues["TotalDatabaseCount"] = 1;
      return defaultValues;
    }

    #region Form preparation functions
    /// <summary>
    /// This function builds up the display for the add form
    /// </summary>
    protected override void PrepareAddForm()
    {
      // Build the form table and set its mode
      FormTable formTable = PrepareFormTable();
      formTable.Mode = FormTableMode.Add;

      // Place it on the form
      this.Controls.Add(formTable);
    }

    /// <summary>
    /// This function builds up the display for the edit form
    /// </summary>
    protected override void PrepareEditForm()
    {
      // Build the form table and set its mode
      FormTable formTable = PrepareFormTable();
      formTable.Mode = FormTableMode.Modify;

      // Place it on the form
      this.Controls.Add(formTable);
    }

    /// <summary>
    /// This function builds up the display for the overview page
    /// </summary>
    protected override void PrepareOverviewForm()
    {
      // Build the form table and set its mode
      FormTable formTable = PrepareFormTable();
      formTable.Mode = FormTableMode.View;

      // Place it on the form
      this.Controls.Add(formTable);
    }
    #endregion
    #endregion Component information
    #region Data loading and saving to backend
    #region Data loading and saving from backend
    /// <summary>
    /// This function returns the properties stored
    /// in the form
    /// </summary>
    protected override IDictionary GetData()
    {
      // The form table is always the only control added by the Prepare methods, so it is at index
      // 0.
      FormTable formTable = (FormTable)(Controls[0]);
      String dbtools = "";

      IDictionary dictionary = formTable.GetFormProperties();
      IDictionaryEnumerator ide = dictionary.GetEnumerator();
      // Tool keys are collected first and removed after the loop, because removing entries from
      // the dictionary while its enumerator is live would break the enumeration.
      ArrayList dead_keys = new ArrayList();

      // Iterate over the fields.  if any of them is a tool and enabled, add it to the list
      while (ide.MoveNext())
      {
        string str = ide.Key as string;
        if (str.StartsWith("DatabaseTool_"))
        {
          dead_keys.Add(ide.Key);
          if ((bool) ide.Value)
          {
            // The 13 characters stripped here are the "DatabaseTool_" prefix, so "DatabaseTool_7"
            // yields 7. A key with a non-numeric suffix makes int.Parse throw.
            int tool = int.Parse(str.Substring(13));
            dbtools += tool.ToString() + ",";
          }
        }
      }
      foreach (string dead_key in dead_keys)
      {
        dictionary.Remove(dead_key);
      }
      // Chop off the last comma
      if (dbtools != "")
        dbtools = dbtools.Substring(0, dbtools.Length - 1);
      // Enabled tool ids are saved as one comma-separated string, e.g. tools 3 and 7 checked gives
      // "3,7". With no tool checked the value is an empty string, not a missing key.
      dictionary.Add("DatabaseTools", dbtools);
      return dictionary;
    }

    /// <summary>
    /// This function takes a dictionary and populates form's field
    /// </summary>
    protected override void SetData(IDictionary prop)
    {
      FormTable formTable = (FormTable)(Controls[0]);

      // By default, all tools are not enabled (prevent them from staying
      // selected on some browsers)
      foreach (DataRow r in toolList.Rows)
      {
        // This indexes prop before the null check below, so a null prop throws here. Every known
        // tool is reset to false first, so only ids listed in DatabaseTools end up checked.
        prop["DatabaseTool_" + r["id"].ToString()] = false;
      }

      {
        object dbobj = prop != null ? prop["DatabaseTools"] : null;
        if (dbobj != null)
        {
          // An empty stored list splits into one empty entry and sets a "DatabaseTool_" key that
          // matches no checkbox.
          string[] dbs = dbobj.ToString().Split(',');
          foreach (string s in dbs)
          {
            prop["DatabaseTool_"+s] = true;
          }
        }
      }

      formTable.SetFormProperties(prop);
    }
    #endregion
    #endregion Data loading and saving to backend

    #region Form building functions
    /// <summary>
    /// This is a helper function that builds the mostly-common form
    /// between the edit and add pages
    /// </summary>
    private FormTable PrepareFormTable()
    {
      FormTable formTable = new FormTable();

      //total databases allowed
      InfiniteNumericRow dbRow = new InfiniteNumericRow("TotalDatabaseCount",
         _("MSGID_WVH_22F8CDCD"));
      // The count may be left blank only when editing a plan; accounts must always give a value.
      if (!isPlan())
        dbRow.Required = true;
      formTable.Rows.Add(dbRow);

      formTable.Rows.Add(new SubtitleRow(_("database management tools")));
      CheckBoxRow box = null;
      foreach(DataRow r in toolList.Rows)
      {
        // Checkbox keys carry the tool id after the prefix, which GetData and SetData rely on to
        // map between checkboxes and the stored list.
        box = new CheckBoxRow("DatabaseTool_" + r["id"].ToString(), r["toolname"].ToString());
        formTable.Rows.Add(box);
      }
      formTable.HasButtons = false;
      return formTable;
    }
    #endregion Form building functions
  }
}
