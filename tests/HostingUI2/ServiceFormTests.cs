using System;
using System.Collections;
using System.Data;
using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.Services.MySQL;
using Minonex.Services.PowerTools;
using Minonex.Services.PowerTools.Frontend.Interfaces;
using Minonex.WVH;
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

namespace Tests.HostingUI2
{
    // 104: the PowerTools settings of a site: the tools the ISP offers are check boxes, kept as one list of ids.
    [Collection("engine")]
    public class PowerToolsFormTests
    {
        private static PowerToolData Tool(int id, string name, bool status)
        {
            PowerToolData t = new PowerToolData();
            t.TypeID = new PowerToolTypeKey(id);
            t.DisplayName = name;
            t.Version = "1.0";
            t.Status = status;
            return t;
        }

        [Fact]
        public void SiteChoosesAmongTheOfferedTools()
        {
            TestEngine.Use();
            Globals.LoginLevelData["IconPath"] = "/styles/default/images/";
            TestEngine.Answers["GetPowerToolDataList"] = new PowerToolData[] { Tool(1, "Blog", true), Tool(2, "Wiki", true), Tool(3, "Forum", false) };
            VirtualServiceComponentData vsc = new VirtualServiceComponentData();
            vsc.config["PowerToolList"] = new int[] { 1 };
            PTVirtualServiceComponent plugin = new PTVirtualServiceComponent();
            plugin.ServiceComponentID = new ServiceComponentKey();
            plugin.VirtualServiceComponentData = vsc;

            ServiceComponentForm form = plugin.EditForm();
            Hashtable chosen = new Hashtable();
            chosen["PowerToolList"] = new int[] { 2, 3 };
            form.Data = chosen;

            // Tool 3 is switched off by the ISP and not in the site's list: it has no box, so it can't be chosen.
            Assert.Equal(new int[] { 2 }, (int[])form.Data["PowerToolList"]);
            Assert.Equal("GetPowerToolDataList", ((object[])TestEngine.Calls[0])[1]);
        }
    }
}
