/*
 * Serializable pair holding a flag to generate the end IP and an end IP string.
 */
namespace Minonex.CP.ispadmin.ip_manager
{
	using System;	
	using Minonex.Lib.UI;
	using Minonex.CP.Lib;

	[Serializable]
	public class EndIPSelectionData
	{
		public bool GenerateEndIP;
		public string EndIP;
	}
}
