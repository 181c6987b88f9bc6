/*
 * Drives the FormTable, Fliplist and DataSource controls directly, without a web request. Form
 * builds a table with one row of each kind. Tests set values with SetFormProperties and read them
 * back with GetFormProperties, and every test calls GetFormProperties before it looks up child
 * controls with FindControl. Two DataSource subclasses feed fixed rows to the paging and list
 * tests, and the last tests cover row actions and the mail alias validator.
 */
using System.Collections;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using Minonex.Services.mail;
using DataSource = Minonex.Lib.DataSource;
using Xunit;

namespace Tests.HostingUI1
{
    // The panel's form and list framework the plug-in pages build on (Minonex.Lib.UI.FormTable,
    // .Fliplist, Minonex.Lib.DataSource), run without a web request.
    public class FormFrameworkTests
    {
        /// <summary>
        /// Builds the same six rows in whichever mode is given. The "General" subtitle is a heading
        /// only, so it never appears among the returned values.
        /// </summary>
        static FormTable Form(FormTableMode mode)
        {
            FormTable form = new FormTable();
            form.Mode = mode;
            form.Rows.Add(new SubtitleRow("General"));
            form.Rows.Add(new TextBoxRow("Name", "Name", FormTableFlags.Required));
            NumericRow timeout = new NumericRow("Timeout", "Timeout");
            timeout.Unit = Units.Seconds;
            form.Rows.Add(timeout);
            form.Rows.Add(new CheckBoxRow("SiteLogs", "Logs"));
            DropDownListRow logType = new DropDownListRow("LogType", "Log format");
            logType.AddItem("W3C", "W3C Extended");
            logType.AddItem("IIS", "IIS");
            form.Rows.Add(logType);
            form.Rows.Add(new InfiniteNumericRow("MaxConnections", "Connections", true));
            return form;
        }

        [Fact]
        public void FormFieldsTakeAndGiveTypedValues()
        {
            FormTable form = Form(FormTableMode.Edit);
            Hashtable values = new Hashtable();
            values["Name"] = "site1";
            values["Timeout"] = 900;
            values["SiteLogs"] = true;
            values["LogType"] = "IIS";
            // -1 is the unlimited value of the infinite numeric row, which the read-only test
            // shows as "Unlimited".
            values["MaxConnections"] = -1;
            form.SetFormProperties(values);

            IDictionary back = form.GetFormProperties();
            Assert.Equal("site1", back["Name"]);
            Assert.Equal(900, back["Timeout"]);
            Assert.Equal(true, back["SiteLogs"]);
            Assert.Equal("IIS", back["LogType"]);
            Assert.Equal(-1, back["MaxConnections"]);
            // The subtitle row adds no key to the returned values.
            Assert.False(back.Contains("General"));

            // What the user types is what the form gives back.
            ((TextBox)form.FindControl("Timeout")).Text = " 30 ";
            ((CheckBox)form.FindControl("MaxConnections_unlimited")).Checked = false;
            ((TextBox)form.FindControl("MaxConnections")).Text = "50";
            // The padded " 30 " comes back as the integer 30. Unticking the unlimited box makes
            // the typed 50 the value instead of -1.
            back = form.GetFormProperties();
            Assert.Equal(30, back["Timeout"]);
            Assert.Equal(50, back["MaxConnections"]);
        }

        [Fact]
        public void ReadOnlyFormShowsValuesAsText()
        {
            // In read-only mode the fields are labels. Text is HTML-encoded, a drop-down shows the
            // item's display text rather than its key, and -1 shows as Unlimited.
            FormTable form = Form(FormTableMode.Readonly);
            Hashtable values = new Hashtable();
            values["Name"] = "<b>site1</b>";
            values["LogType"] = "W3C";
            values["MaxConnections"] = -1;
            values["SiteLogs"] = false;
            form.SetFormProperties(values);
            form.GetFormProperties();

            Assert.Equal("&lt;b&gt;site1&lt;/b&gt;", ((Label)form.FindControl("Name")).Text);
            Assert.Equal("W3C Extended", ((Label)form.FindControl("LogType")).Text);
            Assert.Equal("Unlimited", ((Label)form.FindControl("MaxConnections")).Text);
            // A read-only form still returns the value it was given, even for a field it only
            // shows.
            Assert.Equal(false, form.GetFormProperties()["SiteLogs"]);
            // A read-only form offers an edit button but no save button.
            Assert.NotNull(form.FindControl("edit"));
            Assert.Null(form.FindControl("save"));
        }

        [Fact]
        public void FormButtonsFollowModeAndRaiseCommand()
        {
            FormTable add = Form(FormTableMode.Create);
            string command = null;
            // The handler records which command a button raised.
            add.Command += delegate(object s, CommandEventArgs e) { command = e.CommandName; };
            add.GetFormProperties();
            Assert.NotNull(add.FindControl("add"));
            ((IPostBackEventHandler)add.FindControl("cancel")).RaisePostBackEvent(null);
            Assert.Equal("cancel", command);

            FormTable own = Form(FormTableMode.Edit);
            // Adding an own button in edit mode takes the place of the default save button.
            own.AddButton("submit", "Submit", true);
            own.GetFormProperties();
            Assert.NotNull(own.FindControl("submit"));
            Assert.Null(own.FindControl("save"));
        }

        /// <summary>
        /// Five rows with n = 0 to 4.
        /// </summary>
        class Rows : DataSource
        {
            protected override DataView GetData()
            {
                DataTable t = new DataTable("Fliplist Data Table");
                t.Columns.Add("n", typeof(int));
                for (int i = 0; i < 5; i++)
                    t.Rows.Add(i);
                return t.DefaultView;
            }
        }

        [Fact]
        public void DataSourcePagesItsRows()
        {
            Rows rows = new Rows();
            Assert.Equal(5, rows.ItemCount);
            rows.PageSize = 2;
            // Pages count from zero. With PageSize 2 the pages hold n = 0–1, 2–3 and 4, so page 2
            // has the single row n = 4.
            DataView last = rows.GetPage(2);
            Assert.Equal(1, last.Count);
            Assert.Equal(4, last[0]["n"]);
            // PageSize 0 turns paging off, and page 0 then holds all five rows.
            rows.PageSize = 0;
            Assert.Equal(5, rows.GetPage(0).Count);
        }

        class Names : DataSource
        {
            protected override DataView GetData()
            {
                DataTable t = new DataTable("Fliplist Data Table");
                t.Columns.Add("name", typeof(string));
                t.Columns.Add("port", typeof(string));
                t.Rows.Add("www.b.com", "80");
                t.Rows.Add("a.com", "8080");
                t.Rows.Add("shop.b.com", "443");
                return t.DefaultView;
            }
        }

        [Fact]
        public void ListFiltersOnSearchableColumnsAndSorts()
        {
            Fliplist list = new Fliplist();
            list.ShowAlwaysAllItems = true;
            // The asserts below show the view sorted by name and the search looking only at name:
            // "80" matches no row although two ports contain it.
            list.AddColumn("name", "Name", true, true, true);
            list.AddColumn("port", "Port", false, false, false);
            list.DataSource = new Names();
            DataView view = list.CurrentView();
            Assert.Equal("a.com", view[0]["name"]);

            list.SearchText = "b.com";
            view = list.CurrentView();
            Assert.Equal(2, view.Count);
            Assert.Equal("shop.b.com", view[0]["name"]);
            list.SearchText = "80";
            Assert.Equal(0, list.CurrentView().Count);
        }

        [Fact]
        public void RowActionsNameTheirCommandAndAddress()
        {
            // A JavaScript delete uses the "remove" command and asks for confirmation, while
            // Remove with false asks none.
            Assert.Equal("remove", new Action(ActionType.DeleteJavaScript).CommandName);
            Assert.True(new Action(ActionType.DeleteJavaScript).Confirm);
            Assert.False(new Action(ActionType.Remove, false).Confirm);
            Assert.Equal("edit", new Action(ActionType.Update).CommandName);
            Assert.Equal("overview", new Action(ActionType.Overview).CommandName);

            // The argument is URL-encoded before it fills {0}: commas become %2c, the colon %3a
            // and the backslash %5c. The Domains link below puts "a b" in unchanged.
            ActionLink edit = new ActionLink(ActionType.Update, "edit_customerror.aspx?customerrorinfo={0}");
            Assert.Equal("edit_customerror.aspx?customerrorinfo=404%2c*%2cFILE%2cc%3a%5ce.htm", edit.GetUrl("404,*,FILE,c:\\e.htm"));
            Assert.Equal("sites/a b", new ActionLink(ActionType.Domains, "sites/{0}").GetUrl("a b"));
        }

        [Fact]
        public void MailUserAliasRules()
        {
            // A leading dot, a space and an empty name all fail, while dots and underscores inside
            // the name are allowed.
            string err = null;
            Assert.True(MailGeneraicValidator.UserAliasNameValidate("john.doe_1", ref err));
            Assert.False(MailGeneraicValidator.UserAliasNameValidate(".john", ref err));
            Assert.False(MailGeneraicValidator.UserAliasNameValidate("jo hn", ref err));
            Assert.Equal("Input contains invalid characters", err);
            Assert.False(MailGeneraicValidator.UserAliasNameValidate("", ref err));
        }
    }
}
