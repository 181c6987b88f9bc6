using System;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.Services.ODBC.backend
{
	public partial class ODBCVirtualServiceComponent
	{
		/// <summary>
		/// Removes a data source of the site (083's DSN list calls it with the name and type of a listed one):
		/// from the server, from the site's DSNList, and from the count of its type.
		/// </summary>
		[SvcMethod(UpdateMode.Create)]
		public void DeleteDataSource(string dsnname, string dsntype)
		{
			try
			{
				m_RemoteObject.RemoveDataSource(dsnname, dsntype);
			}
			catch (Exception e)
			{
				throw new CatchAllODBCException(e.Message);
			}
			_RemoveFromDSNList(dsnname, dsntype);
			if (_IsAccessDSN(dsntype)) config.CurrentAccessDSNCount--;
			else if (_IsMyODBCDSN(dsntype)) config.CurrentMyODBCDSNCount--;
			else config.CurrentSQLDSNCount--;
		}
	}
}
