namespace Minonex.Services.MySQL
{
    using Minonex.WVH;
    using Minonex.WVH.ServicePlugin;

    #region MySQLVSCConfig class
    [QuotaGroup(QuotaGroupID.WebHosting), InstanceQuota(GUIDs.Instance)]
    public interface MySQLVSCConfig : IPluginConfig
    {
        /// <summary>
        /// Optional, so an empty password is accepted at any level.
        /// </summary>
        [OUModifiable]  //Even though this is OU Modifiable (can be modified at any level. Thus can be anything), for Admin it has to be made "visible", since this is the only way they can log in.
        [Description("Database password"), Optional]
        string dbPassword { get; set; }

        /// <summary>
        /// MinLimit ties the lower bound to CurrentDatabaseCount, so the quota can never be set
        /// below the number of databases that already exist; the default allows one database.
        /// </summary>
        [ParentModifiable, Default(1), MinLimit("CurrentDatabaseCount"), Export, Quota(GUIDs.NumDatabases)]
        int TotalDatabaseCount { get; set; }

        /// <summary>
        /// Filled in by the system, not by users; TotalDatabaseCount's lower limit reads it.
        /// </summary>
        [SystemGenerated, Export]
        int CurrentDatabaseCount { get; set; }

        [SystemGenerated, Export]
        string DatabaseList { get; set; }

        [ParentModifiable, Default(""), Export]
        string DatabaseTools { get; set; }
    }


    public class QuotaGroupID
    {
        /// <summary>
        /// Must stay constant; quota settings are matched to this group by the string.
        /// </summary>
        public const string WebHosting = "A053B184-325C-4f0b-9F45-0A3E095667CE";
    }

    public struct GUIDs
    {
        public const string Instance = "2B424BEF-6189-4F0C-AF1D-134F6B89AA3C";
        public const string NumDatabases = "F5A42777-48CE-46ed-8274-1E7400B54BD1";
    }
    #endregion
}
