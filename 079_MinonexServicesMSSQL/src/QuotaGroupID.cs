/*
 * GUID string that MSSQLVSCConfig passes to its QuotaGroupAttribute.
 */
namespace Minonex.Services.MSSQL
{
    public class QuotaGroupID
    {
        public const string WebHosting = "A053B184-325C-4F0B-9F45-0A3E095667CE";
    }
}
