namespace Minonex.Lib.Backend
{
	/// <summary>The plug-ins' action log under the back-end library's name (the same log as Minonex.ActionLog).</summary>
	public class ActionLog : Minonex.ActionLog
	{
	}
}
