/*
 * Reads fields by column name from a one-row in-memory table whose Name is DBNull. A supplied
 * default replaces the null, and the read without a default throws InvalidCastException.
 */
using System;
using System.Data;
using Valbeto.Common;
using Xunit;

namespace Tests.Valbeto
{
    public class DataRecordHelperTests
    {
        [Fact]
        public void FieldsAreReadByNameWithDefaultsForNull()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("PostID", typeof(int));
            table.Rows.Add(DBNull.Value, 7);
            using (IDataReader reader = table.CreateDataReader())
            {
                reader.Read();

                Assert.Equal("none", reader.GetString("Name", "none"));
                Assert.Equal(7, reader.GetInt32("PostID"));
                Assert.Throws<InvalidCastException>(() => reader.GetString("Name"));
            }
        }
    }
}
