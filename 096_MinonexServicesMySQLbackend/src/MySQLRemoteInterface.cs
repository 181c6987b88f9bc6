/*
 * Lists the operations a MySQL backend offers, so a caller can use MySQLBackendServer in process
 * or through a remoting proxy alike. In that class, the overloads without a database name act on
 * the site's default database.
 */
using Minonex.WVH;

namespace Minonex.Services.MySQL.backend
{
	public interface MySQLRemoteInterface
	{
		void Provision(UserData admin, string homedir);
		void Provision(UserData admin, string homedir, string DBname);

		void Destroy(UserData admin, string homedir);
		void Destroy(UserData admin, string homedir, string DBname, bool DeleteUser);

		void Start(UserData admin, string homedir);
		void Start(UserData admin, string homedir, string DBname);

		void Stop(UserData admin, string homedir);
		void Stop(UserData admin, string homedir, string DBname);

		void AddUser(UserData admin);
		void RemoveUser(UserData admin);
		void SetPassword(string username, string password);

		void Import(UserData admin, string homedir, string DBname);
		Minonex.Lib.WVH.EDictionary GetMySQLUser(UserData admin);
		string GetInstallationPath();
	}
}
