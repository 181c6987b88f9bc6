namespace Minonex.Services.MSSQL.backend
{
    using System;
    using System.Collections;

    using Minonex.Lib.Backend;
    // using Minonex.Security.Resource; (nothing of it is used here)
    using Minonex.WVH;
    // using Minonex.WVH.Encryption; (nothing of it is used here)
    // using Minonex.Security.Resource.FileSystem; (nothing of it is used here)
    // using Minonex.WVH.Transaction; (nothing of it is used here)
    // using Minonex.Services.MSSQL.backend.MSSQLCommon; (nothing of it is used here)
	// using Minonex.Security.Impersonation; (nothing of it is used here)
    /// <summary>
    /// Defines the MSSQL operations available remotely
    /// </summary>
	public interface MSSQLRemoteInterface 
	{
		// Database specific methods
		void Provision ( ref Hashtable ht, string dbname );
		void Destroy ( ref Hashtable ht, string dbname );

		// Server specific methods
        void AddUser             ( UserData admin );
        void RemoveUser ( string AnonymousUser, UserData admin );
		/// <summary>
		/// Server-wide start and stop, kept apart from the per-database Provision and Destroy.
		/// </summary>
		void Start ( ref Hashtable ht );
		void Stop( ref Hashtable ht );
		void SetPassword ( ref Hashtable ht );
		/// <summary>
		/// Unlike the other Hashtable members, this one takes its table by value.
		/// </summary>
		void SetDBPermission(Hashtable ht);
		void SetFSPermission(String filepath);
		
	}
}
