using System.Data;

namespace CommunityServer.Components
{
	/// <summary>
	/// Base report process that performs no work.
	/// </summary>
	public class ReportProcessBase : IReportProcess
	{
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportProcessBase"/> class.
		/// </summary>
		public ReportProcessBase()
		{
		}
		#endregion
	

		#region IReportProcess
		/// <summary>
		/// Called first to perform any report initialization.
		/// </summary>
		public bool Initialize()
		{
			// Always returns false, signalling that no initialization was done.
			return false;
		}

		/// <summary>
		/// Called last to package the report results.
		/// </summary>
		/// <param name="results">The report results.</param>
		public bool Execute(ref DataSet results)
		{
			// Leaves results untouched and returns false, so nothing is packaged.
			return false;
		}
		#endregion
	}
}
