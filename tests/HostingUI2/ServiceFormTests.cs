using System;
using System.Collections;
using System.Data;
using Minonex.CP.Lib;
using Minonex.Services.MySQL;
using Minonex.WVH.ServiceFrontendPlugin;
using Xunit;

namespace Tests.HostingUI2
{
    // 097: the MySQL settings form the panel shows in a site's (or plan's) service pages: the
    // database management tools are one check box each and are stored as one "DatabaseTools" list.
    [Collection("engine")]
    public class ServiceFormTests
    {
        private static void UseTools()
        {
            TestEngine.Use();
            DataTable tools = new DataTable();
            tools.Columns.Add("id", typeof(int));
            tools.Columns.Add("toolname", typeof(string));
            tools.Columns.Add("target", typeof(string));
            tools.Rows.Add(1, "phpMyAdmin", "http://127.0.0.1/pma");
            tools.Rows.Add(2, "Adminer", "http://127.0.0.1/adminer");
            TestEngine.Tools = tools;
            Globals.LoginLevelData["IconPath"] = "/styles/default/images/";
        }

        [Fact]
        public void MySQLSettingsFormFoldsToolChoicesIntoOneList()
        {
            UseTools();
            ServiceComponentForm form = new MySQLVirtualServiceComponent().EditForm();
            Hashtable stored = new Hashtable();
            stored["TotalDatabaseCount"] = 3;
            stored["DatabaseTools"] = "2";
            form.Data = stored;

            IDictionary data = form.Data;
            Assert.Equal("2", data["DatabaseTools"]);
            Assert.Equal(3, Convert.ToInt32(data["TotalDatabaseCount"]));
            foreach (DictionaryEntry e in data)
                Assert.False(((string)e.Key).StartsWith("DatabaseTool_"));
        }

        [Fact]
        public void NewMySQLSettingsStartFromTheDefaults()
        {
            UseTools();
            IDictionary data = new MySQLVirtualServiceComponent().CreateForm().Data;
            Assert.Equal(1, Convert.ToInt32(data["TotalDatabaseCount"]));
            Assert.Equal("", data["DatabaseTools"]);
        }
    }
}
