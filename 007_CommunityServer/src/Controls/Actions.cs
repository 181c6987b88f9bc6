using System.Web.UI;

using CommunityServer.Controls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// An action that runs a set of child actions.
	/// </summary>
	public class Actions : ActionBase
	{
		protected override void AddParsedSubObject(object obj)
		{
			// Parsed content that is not an action, such as literal text, is dropped.
			if (obj is ActionBase)
			{
				base.AddParsedSubObject(obj);
			}
		}

		/// <summary>
		/// Executes each child action
		/// </summary>
		public override void Execute( Control sender, object parameter)
		{
            // Child actions run in declared order, each with the same sender and parameter.
            foreach(Control c in Controls)
            {
                ActionBase action = c as ActionBase;
                if(action != null)
                    action.Execute(sender,parameter);
            }
		}

	}
}
