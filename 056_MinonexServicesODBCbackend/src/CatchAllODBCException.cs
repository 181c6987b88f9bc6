using System;
using Minonex.WVH;

namespace Minonex.Services.ODBC.backend
{
	/// <summary>
	/// Any failure of an ODBC data-source call that has no error of its own; carries the failed
	/// call's message (like the mail plug-in's CatchAllMailException).
	/// </summary>
	[Serializable]
	public class CatchAllODBCException : SDPException
	{
		public CatchAllODBCException(string reason) : base(reason, "") {}
	}
}
