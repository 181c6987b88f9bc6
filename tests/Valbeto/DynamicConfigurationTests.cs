/*
 * Exercises the theme configuration model end to end. Theme XML with groups, properties, a
 * sub-group and selectable values is parsed into groups sorted by orderNumber. An in-memory store
 * reads and writes typed values through the base class. Values are exported to XML and imported
 * into a second store, and a generated form binds to a store and writes edits back on Commit. The
 * subclass below supplies only raw storage, HTML encoding of strings and a commit counter; the
 * typed conversions come from the base class.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;
using Xunit;

namespace Tests.Valbeto
{
    /// <summary>Configuration data kept in memory, text stored HTML-encoded (as the platform's theme data does).</summary>
    public class MemoryConfigurationData : ConfigurationDataBase
    {
        /// <summary>
        /// Raw stored text by property name; tests read it directly to see the encoded form.
        /// </summary>
        public readonly NameValueCollection Values = new NameValueCollection();
        /// <summary>
        /// Counts InternalCommit calls, so a test can tell a commit that saves from one that does
        /// not.
        /// </summary>
        public int Commits;
        private readonly PropertyGroup[] groups;

        public MemoryConfigurationData(PropertyGroup[] groups) { this.groups = groups; }
        public override PropertyGroup[] PropertyGroups { get { return groups; } }
        /// <summary>
        /// The clone shares the parsed groups but starts with no values.
        /// </summary>
        public override ConfigurationDataBase Clone() { return new MemoryConfigurationData(groups); }
        protected override string GetValueInternal(string propertyName, string defaultValue) { return Values[propertyName] ?? defaultValue; }
        /// <summary>
        /// Removing on null lets a later read fall back to the caller's default.
        /// </summary>
        protected override void SetValueInternal(string propertyName, string value) { if (value == null) Values.Remove(propertyName); else Values[propertyName] = value; }
        protected override void InternalCommit() { Commits++; }
        /// <summary>
        /// Strings are stored HTML-encoded and decoded on read: an ampersand is kept as &amp;amp;
        /// and comes back as &amp;.
        /// </summary>
        public override string EncodeStringValue(string value) { return HttpUtility.HtmlEncode(value); }
        public override string DecodeStringValue(string value) { return HttpUtility.HtmlDecode(value); }
    }

    public class DynamicConfigurationTests
    {
        /// <summary>
        /// The XML lists layout before colors, but their orderNumbers put colors first. The values
        /// of side are likewise listed left, right with orderNumbers that reverse them.
        /// </summary>
        const string ThemeXml =
            "<DynamicConfiguration>" +
            "<propertyGroup id=\"layout\" text=\"Layout\" orderNumber=\"2\">" +
            "  <property id=\"pageSize\" text=\"Page size\" dataType=\"Int\" defaultValue=\"10\" />" +
            "  <property id=\"logo\" text=\"Logo\" dataType=\"Url\" descriptionImageUrl=\"~/help.png\" />" +
            "  <propertySubGroup id=\"links\" text=\"Links\"><property id=\"rss\" text=\"RSS\" dataType=\"Bool\" defaultValue=\"true\" /></propertySubGroup>" +
            "</propertyGroup>" +
            "<propertyGroup id=\"colors\" text=\"Colors\" orderNumber=\"1\">" +
            "  <property id=\"title\" text=\"Title\" dataType=\"String\" defaultValue=\"Home\" />" +
            "  <property id=\"side\" text=\"Side\"><propertyValue value=\"left\" text=\"Left\" orderNumber=\"2\" /><propertyValue value=\"right\" text=\"Right\" orderNumber=\"1\" /></property>" +
            "</propertyGroup>" +
            "</DynamicConfiguration>";

        private static PropertyGroup[] ParseTheme()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ThemeXml);
            // Only the root's child elements go to the parser, which returns the groups sorted.
            return PropertyGroup.ParseAll(doc.DocumentElement.ChildNodes);
        }

        [Fact]
        public void ThemeXmlGivesOrderedGroupsWithTypedProperties()
        {
            PropertyGroup[] groups = ParseTheme();

            // The order follows orderNumber, not document order.
            Assert.Equal(new[] { "colors", "layout" }, Array.ConvertAll(groups, g => g.ID));
            // For layout this count includes the sub-group's rss as well as pageSize and logo,
            // giving 3.
            Assert.Equal(3, groups[1].GetAllProperties().Length);
            Property pageSize = groups[1].Properties[0];
            Assert.Equal(PropertyType.Int, pageSize.DataType);
            Assert.Equal("10", pageSize.DefaultValue);
            // An attribute the parser does not use stays readable by name.
            Assert.Equal("~/help.png", groups[1].Properties[1].Attributes["descriptionImageUrl"]);
            // Selectable values are sorted by orderNumber, so right (1) comes before left (2).
            Assert.Equal(new[] { "right", "left" }, groups[0].Properties[1].SelectableValues.ConvertAll(v => v.Value).ToArray());
        }

        [Fact]
        public void UnknownDataTypeIsRejected()
        {
            XmlDocument doc = new XmlDocument();
            // Colour is not a known data type, so parsing throws ArgumentException.
            doc.LoadXml("<c><propertyGroup id=\"g\"><property id=\"p\" dataType=\"Colour\" /></propertyGroup></c>");
            Assert.Throws<ArgumentException>(() => PropertyGroup.ParseAll(doc.DocumentElement.ChildNodes));
        }

        [Fact]
        public void ValuesAreReadBackByTheirKindWithDefaults()
        {
            MemoryConfigurationData data = new MemoryConfigurationData(ParseTheme());

            data.SetObjectValue(data.GetProperty("title"), "Tom & Jerry");
            data.SetObjectValue(data.GetProperty("pageSize"), 25);
            data.SetObjectValue(data.GetProperty("rss"), false);

            // The store holds the encoded text, while the typed read decodes it.
            Assert.Equal("Tom &amp; Jerry", data.Values["title"]);
            Assert.Equal("Tom & Jerry", data.GetStringValue("title", null));
            Assert.Equal(25, data.GetObjectValue("pageSize", null));
            Assert.Equal(false, data.GetObjectValue("rss", null));
            // logo has no value and no default, so the object read gives null.
            Assert.Null(data.GetObjectValue("logo", null));
            Assert.Equal(7, data.GetIntValue("missing", 7));
            // Stored text that does not parse as a number makes GetIntValue return the given
            // default, 3.
            data.Values["pageSize"] = "many";
            Assert.Equal(3, data.GetIntValue("pageSize", 3));
        }

        [Fact]
        public void ExportedValuesImportIntoOtherData()
        {
            MemoryConfigurationData source = new MemoryConfigurationData(ParseTheme());
            source.SetStringValue("title", "A <b> title");
            source.SetUrlValue(source.GetProperty("logo"), new Uri("~/logo.png", UriKind.Relative));
            StringWriter text = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(text))
            {
                // The exporter writes inside an element that the caller opens and closes.
                writer.WriteStartElement("dynamicConfiguration");
                new PropertyValueExporter(source).ExportToXml(writer);
                writer.WriteEndElement();
            }

            MemoryConfigurationData target = new MemoryConfigurationData(ParseTheme());
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text.ToString());
            // Import returns the number of values it applied: 2, for the title and logo set on the
            // source.
            int count = new PropertyValueImporter(target).Import(doc.DocumentElement);

            Assert.Equal(2, count);
            // Markup in the title survives the encode, export, import and decode path unchanged.
            Assert.Equal("A <b> title", target.GetStringValue("title", null));
            Assert.Equal("~/logo.png", target.GetUrlValue("logo", null).OriginalString);
        }

        [Fact]
        public void FormShowsValuesAndCommitsWhatWasEntered()
        {
            MemoryConfigurationData data = new MemoryConfigurationData(ParseTheme());
            data.SetStringValue("title", "Start");
            ConfigurationForm form = new ConfigurationForm();
            form.ConfigurationData = data;
            // The form is bound before its controls are looked up. The text box then shows the
            // stored title, and the check box shows the default true for rss.
            form.DataBind();

            // Each input sits under controls named Value and Input inside a per-property
            // container.
            TextBox title = (TextBox)form.FindControl("g0p0").FindControl("Value").FindControl("Input");
            DropDownList side = (DropDownList)form.FindControl("g0p1").FindControl("Value").FindControl("Input");
            CheckBox rss = (CheckBox)form.FindControl("g1s0p0").FindControl("Value").FindControl("Input");
            Assert.Equal("Start", title.Text);
            Assert.True(rss.Checked);

            title.Text = "New <title>";
            side.SelectedValue = "left";
            rss.Checked = false;
            // Commit(false) leaves the counter at 0, so InternalCommit is not called; the plain
            // Commit() that follows calls it once.
            form.Commit(false);
            Assert.Equal(0, data.Commits);
            form.Commit();

            Assert.Equal(1, data.Commits);
            Assert.Equal("New <title>", data.GetStringValue("title", null));
            Assert.Equal("left", data.GetStringValue("side", null));
            Assert.False(data.GetBoolValue("rss", true));
        }
    }
}
