using System;

namespace Minonex.WVH
{
	/// <summary>
	/// One entry of the engine's action log: what a login did (Action: a message id with Arguments), when,
	/// and how it ended; the steps of an action are entries whose ParentActionID is its ActionID (0: none).
	/// </summary>
	[Serializable]
	public class ActionLogData
	{
		public int ActionID;
		public int ParentActionID;
		public string UserName;
		public string Action;
		public string[] Arguments;
		public string Status;
		public DateTime StartTime;
		public DateTime EndTime;
	}

	/// <summary>One page of action log entries; totalCount counts all the search matches.</summary>
	[Serializable]
	public class ActionLogList
	{
		public ActionLogData[] actions = new ActionLogData[0];
		public int totalCount;
	}
}
