/*
 * Supplies the rows of the e-mail template list. GetData asks the provisioning engine for the
 * templates matching the search, copies each into a six-column DataTable with a localized display
 * name and description, and returns its default view. A flag set through the constructor decides
 * whether the reseller add and delete templates are listed.
 */
using System;
using System.Data;
using Minonex.Lib.DataBase;
using Minonex.CP.Lib;
using Minonex.WVH;
using MinonexLib = Minonex.Lib;

namespace Minonex.CP.email_templates
{
	public class EmailTemplatesDataSource : MinonexLib.DBDataSource
	{
	    private bool blnSubResellerEnabled;

		public EmailTemplatesDataSource()
		{
			
		}

        public EmailTemplatesDataSource(bool subResellerEnabled)
        {
            blnSubResellerEnabled = subResellerEnabled;
            
        }

		protected override DataView GetData(MinonexLib.DataBase.SearchObject search) 
		{
			IProvEngineConn PE = ConnectionManager.CurrentProvEngine();
			DataTable dataTable = new DataTable("Fliplist Data Table");
			dataTable.Columns.Add(new DataColumn("id", System.Type.GetType("System.Int32")));
			dataTable.Columns.Add(new DataColumn("templateid", System.Type.GetType("System.Int32")));
			dataTable.Columns.Add(new DataColumn("Name", System.Type.GetType("System.String")));
			dataTable.Columns.Add(new DataColumn("DisplayName", System.Type.GetType("System.String")));
			dataTable.Columns.Add(new DataColumn("description", System.Type.GetType("System.String")));
			dataTable.Columns.Add(new DataColumn("type", System.Type.GetType("System.String")));

			EmailTemplateList emailTemplates = PE.GetEmailTemplates(search);
			EmailTemplateData[] etemplateList = emailTemplates.entries;
			// itemCount takes the engine's total count, taken before the reseller templates are
			// left out below.
			this.itemCount = emailTemplates.totalCount;

			for(int id = 0; id < etemplateList.Length; id++) 
			{
                EmailTemplateData emailTemplate = etemplateList[id];
                // Without sub-resellers, as with the parameterless constructor, templates named
                // "add_reseller" and "delete_reseller" are skipped.
                if (this.blnSubResellerEnabled || (!this.blnSubResellerEnabled && emailTemplate.Name != "add_reseller" && emailTemplate.Name != "delete_reseller"))
                {
                    DataRow dataRow = dataTable.NewRow();
                    // id is the position in the returned entries, so skipped templates leave gaps:
                    // if entry 1 is dropped, the rows carry ids 0 and 2.
                    dataRow["id"] = id;
                    dataRow["templateid"] = emailTemplate.EmailTemplateID.ID;
                    dataRow["Name"] = emailTemplate.Name;
                    dataRow["DisplayName"] = _(emailTemplate.DisplayName);
                    dataRow["description"] = _(emailTemplate.Description);
                    dataRow["type"] = emailTemplate.Type;
                    dataTable.Rows.Add(dataRow);

                }
			}
			return dataTable.DefaultView;
		}
	}
}
