/*
 * Checks postback handling by calling LoadPostData directly with a one-field form and no page.
 * Each control parses its own text format from the posted value, updates its state, and returns
 * whether that state changed. Also checks the escaping of text for script strings, and that
 * CallbackManager rejects a control that cannot answer callbacks.
 */
using System;
using System.Collections.Specialized;
using System.Web.UI;
using Valbeto.Glow;
using Xunit;

namespace Tests.Valbeto
{
    public class GlowTests
    {
        /// <summary>
        /// Posts the value under key k and returns the control's changed flag.
        /// </summary>
        private static bool Post(IPostBackDataHandler control, string value)
        {
            NameValueCollection form = new NameValueCollection();
            form["k"] = value;
            return control.LoadPostData("k", form);
        }

        [Fact]
        public void TextIsEscapedForAQuotedScriptString()
        {
            // Quotes, the backslash and the < of a closing tag each get a backslash, so the text
            // cannot end a quoted script string.
            Assert.Equal(@"it\'s \""a\"" \\ \</b>", WebControlUtils.EncodeForJavaScript("it's \"a\" \\ </b>"));
        }

        [Fact]
        public void DropDownListTakesThePostedValueAsSelection()
        {
            DropDownList list = new DropDownList();
            list.Items.Add(new DropDownListItem("<b>Blue</b>", "Blue", "blue"));
            list.Items.Add(new DropDownListItem("<i>Red</i>", "Red", "red"));
            list.SelectedValue = "blue";

            Assert.True(Post(list, "red"));
            Assert.Equal("red", list.SelectedValue);
            Assert.Equal("Red", list.SelectedItem.Text);
            // Posting the value that is already selected reports no change.
            Assert.False(Post(list, "red"));
        }

        [Fact]
        public void OrderedListFollowsThePostedOrderAndDropsMissingItems()
        {
            OrderedList list = new OrderedList();
            list.Items.Add(new OrderedListItem("<b>A</b>", "A", "a"));
            list.Items.Add(new OrderedListItem("<b>B</b>", "B", "b"));
            list.Items.Add(new OrderedListItem("<b>C</b>", "C", "c"));

            // The lines posted are c, x, a: x matches no item and is ignored, and b is dropped
            // because it was not posted.
            Assert.True(Post(list, "c\nx\na"));

            Assert.Equal(new[] { "c", "a" }, list.Items.ConvertAll(i => i.Value).ToArray());
            Assert.False(Post(list, "c\na"));
        }

        [Fact]
        public void TreeIsRebuiltFromThePostedStructure()
        {
            Tree tree = new Tree();
            TreeNode group = new TreeNode("Group", "g:1") { Html = "<b>Group</b>", CanHaveChildren = true };
            group.Nodes.Add(new TreeNode("Forum", "s:2"));
            tree.Nodes.Add(group);
            tree.Nodes.Add(new TreeNode("Other", "g:3"));

            // The forum was dragged from the first group to the second and selected.
            Assert.True(Post(tree, "selected:s%3a2\n0:g%3a1:Group:1\n0:g%3a3:Other:1\n1:s%3a2:Forum:0"));

            // Values are URL-encoded in the post, and a selected line names the node to select.
            // The forum's line comes after Other's, with a leading 1, so it becomes Other's child
            // and the first group ends up empty.
            Assert.Equal(0, tree.Nodes.IndexOfValue("g:1"));
            Assert.Equal(0, tree.Nodes[0].Nodes.Count);
            Assert.Equal(0, tree.Nodes[1].Nodes.IndexOfValue("s:2"));
            // Html, which the post does not carry, is still on the rebuilt node.
            Assert.Equal("<b>Group</b>", tree.Nodes[0].Html);
            Assert.Equal("Forum", tree.SelectedNode.Text);
        }

        [Fact]
        public void LookUpTextBoxKeepsDistinctValuesUpToTheLimit()
        {
            LookUpTextBox box = new LookUpTextBox();
            box.LookUps.Add(new LookUpTextBoxLookUp("Ann Smith", "ann"));
            box.MaximumValues = 2;

            // Values are split on commas and trimmed. ANN repeats ann regardless of case and is
            // dropped, and MaximumValues 2 then leaves out carl.
            Post(box, "ann, bob ,ANN,carl");

            Assert.Equal("ann,bob", box.DelimitedValues);
            // The lookup keeps its display text.
            Assert.Equal("Ann Smith", box.LookUps[0].Text);
        }

        [Fact]
        public void DateTimeSelectorReadsEntriesAndBlankOnlyWhenAllowed()
        {
            DateTimeSelector selector = new DateTimeSelector();
            Post(selector, "2009-01-05 10:15");
            Assert.Equal(new DateTime(2009, 1, 5, 10, 15, 0), selector.DateTime);

            selector.AllowBlankValues = false;
            // With blanks disallowed, both the empty post and the unparsable one leave the earlier
            // value.
            Post(selector, "");
            Post(selector, "not a date");
            Assert.Equal(new DateTime(2009, 1, 5, 10, 15, 0), selector.DateTime);

            selector.AllowBlankValues = true;
            Post(selector, "");
            // With blanks allowed, an empty post clears the value to DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, selector.DateTime);
        }

        [Fact]
        public void TabbedPanesTakeTheSelectedAndDisabledTabsFromThePost()
        {
            TabbedPanes panes = new TabbedPanes();
            panes.ID = "panes";
            TabbedPane options = new TabbedPane();
            options.Tab = new TabbedPaneTab("Options") { ID = "optionsTab" };
            TabbedPane upload = new TabbedPane();
            upload.Tab = new TabbedPaneTab("Upload") { ID = "uploadTab" };
            panes.Controls.Add(options);
            panes.Controls.Add(upload);

            // Fields are separated by ? and name tabs by ClientID: currenttab picks the selected
            // tab and disabled lists the tabs to disable.
            Post(panes, "currenttab:" + upload.Tab.ClientID + "?disabled:" + options.Tab.ClientID);

            Assert.Same(upload.Tab, panes.SelectedTab);
            Assert.False(options.Tab.Enabled);
            Assert.True(upload.Tab.Enabled);
        }

        [Fact]
        public void CallbackManagerNeedsAControlThatAnswersCallbacks()
        {
            // A plain Control cannot answer callbacks, so the constructor throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new CallbackManager(new Control()));
        }
    }
}
