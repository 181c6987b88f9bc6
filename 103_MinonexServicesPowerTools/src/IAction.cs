/*
 * Action contract: Execute and Rollback against a PowerTool, carrying a State dictionary.
 */
using System.Collections;

namespace Minonex.Services.PowerTools
{
	public interface IAction
	{
		IDictionary State
		{
			get;
			set;
		}

		void Execute(PowerTool pt);
		void Rollback(PowerTool pt);
	}
}
