/*
 * Drives the control panel grid helpers through a small subclass and checks the permission grid's
 * change detection. TemplateGrid sets up one grid level with two columns on the same field and
 * exposes the protected helpers. The tests then read back where the href template landed and its
 * client text, check that mismatched link and label arrays are refused, and check that
 * GetChangedPermissions returns only roles whose posted mask differs from the stored one.
 */
using System;
using System.Collections;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Discussions.Components;
using ComponentArt.Web.UI;
using Xunit;

namespace Tests.ControlPanel
{
    // Control panel (030): the grids' client templates and the permission grids' change detection.
    public class ControlPanelTests
    {
        /// <summary>
        /// Subclass that reaches BaseGridControl's protected Grid property and template helpers
        /// from the tests.
        /// </summary>
        private class TemplateGrid : BaseGridControl
        {
            public TemplateGrid()
            {
                Grid = new Grid();
                // Both columns bind to Name and the first is hidden, so the test can tell whether
                // the template skips invisible columns.
                GridLevel level = new GridLevel();
                level.Columns.Add(new GridColumn { DataField = "Name", Visible = false });
                level.Columns.Add(new GridColumn { DataField = "Name" });
                Grid.Levels.Add(level);
            }

            public Grid TheGrid { get { return Grid; } }

            public void Href(string href, string css, string field) { AddGridHrefTemplate(href, css, field); }

            /// <summary>
            /// Fixes the field to Name with a single space as separator; the two arrays pair up
            /// index by index.
            /// </summary>
            public void Links(string[] href, string[] label) { AddGridHrefTemplate(href, label, "Name", " "); }
        }

        [Fact]
        public void HrefTemplateGoesToTheFirstVisibleColumnOfTheField()
        {
            TemplateGrid grid = new TemplateGrid();
            grid.Href("edit.aspx", "CommonTextButton", "Name");

            // The hidden column keeps no template id; only the visible Name column is given one.
            Assert.Null(grid.TheGrid.Levels[0].Columns[0].DataCellClientTemplateId);
            Assert.Equal("HrefTemplateName", grid.TheGrid.Levels[0].Columns[1].DataCellClientTemplateId);
            // In the expected text the href is quoted, the css class is not, and the cell value is
            // read on the client through a ## ... ## expression for the field.
            Assert.Equal("<a href='edit.aspx' class=CommonTextButton>## DataItem.GetMember(\"Name\").Value ##</a>", grid.TheGrid.ClientTemplates[0].Text);
        }

        [Fact]
        public void LinkTemplateRefusesLabelsThatDoNotMatchTheLinks()
        {
            // Assert.Throws matches the exact type, so this must be a plain Exception and not a
            // subclass such as ArgumentException.
            Exception e = Assert.Throws<Exception>(() => new TemplateGrid().Links(new[] { "a.aspx", "b.aspx" }, new[] { "A" }));
            Assert.Equal("Parameter array lengths do not match!", e.Message);
        }

        [Fact]
        public void OnlyPermissionsWhoseMasksChangedAreSaved()
        {
            Guid kept = Guid.NewGuid(), changed = Guid.NewGuid();
            // Both stored roles allow only View; the posted entry for changed adds Post, while the
            // one for kept is identical.
            ArrayList stored = new ArrayList { new ForumPermission { RoleID = kept, Name = "a", AllowMask = Permission.View },
                                               new ForumPermission { RoleID = changed, Name = "b", AllowMask = Permission.View } };
            Hashtable posted = new Hashtable { { kept, new ForumPermission { RoleID = kept, Name = "a", AllowMask = Permission.View } },
                                               { changed, new ForumPermission { RoleID = changed, Name = "b", AllowMask = Permission.View | Permission.Post } } };

            ArrayList result = PermissionsGridUtility.GetChangedPermissions(stored, posted);

            // Exactly one entry comes back, so a role whose posted mask is identical is left out
            // even though it was posted.
            Assert.Single(result);
            Assert.Equal(changed, ((PermissionBase)result[0]).RoleID);
        }
    }
}
