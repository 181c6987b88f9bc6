/*
 * Checks that DBManager turns searches into WHERE clauses whose values travel only as command
 * parameters.
 */
using System.Data.SqlClient;
using Minonex.Lib.DataBase;
using Xunit;

namespace Tests.Minonex
{
    // Searches become WHERE clauses with their values as parameters (059 UpdateTools, the reseller password lookups).
    public class DBManagerTests
    {
        [Fact]
        public void SearchBecomesAParameterisedWhereClause()
        {
            SearchObject s = new SearchObject();
            s.AddComparison("OUID", 7);
            s.AddComparison(new CompositeComparison(new[] {
                new Comparison("Target", CompareType.LIKE, "%10.0.0.1%"),
                new Comparison("HelpTarget", CompareType.LIKE, "%10.0.0.1%") }, CompositeComparison.ComparisonType.OR));
            SqlCommand command = new SqlCommand();

            string where = DBManager.Where(s, command);

            // Parameters are numbered in order of appearance; top-level comparisons are joined
            // with AND and the OR composite is wrapped in parentheses.
            Assert.Equal(" WHERE [OUID] = @p0 AND ([Target] LIKE @p1 OR [HelpTarget] LIKE @p2)", where);
            Assert.Equal(7, command.Parameters["@p0"].Value);
            Assert.Equal("%10.0.0.1%", command.Parameters["@p2"].Value);
        }

        [Fact]
        public void KeyClausesAndColumnValuesMustAllHold()
        {
            // The raw key clause added with AddWhere is placed first in parentheses, and the
            // column value follows as @p0.
            DBManager.SearchString where = new DBManager.SearchString("UserName", "bob@site.example");
            where.AddWhere("OUID = 3");
            SqlCommand command = new SqlCommand();

            Assert.Equal(" WHERE (OUID = 3) AND [UserName] = @p0", where.Where(command));
            Assert.Equal("bob@site.example", command.Parameters["@p0"].Value);
        }

        [Fact]
        public void EmptySearchSelectsEverything()
        {
            // An empty search gives an empty string rather than a bare " WHERE".
            Assert.Equal("", DBManager.Where(new SearchObject(), new SqlCommand()));
        }
    }
}
