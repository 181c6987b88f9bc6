/*
 * Declares a report run whose Execute may replace the caller's DataSet through ref.
 */
using System.Data;

namespace CommunityServer.Components
{
	public interface IReportProcess
	{
		bool Initialize();
		bool Execute(ref DataSet results);
	}
}
