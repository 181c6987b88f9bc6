namespace Minonex.Services.MSSQL.backend
{
    using System;
    using System.Collections;

    using Minonex.Lib.Backend;
    using Minonex.Security.Resource;
    using Minonex.WVH;
    using Minonex.WVH.Encryption;
    using Minonex.Security.Resource.FileSystem;
    using Minonex.WVH.Transaction;
    using Minonex.Services.MSSQL.backend.MSSQLCommon;
	using Minonex.Security.Impersonation;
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
