namespace Minonex.CP.ispadmin.servers
{
	/// <summary>
	/// View Monitor Data Types.
	/// </summary>
	public enum MonitorDataType {LAST_STATUS, LOGS}
}
