using System.Xml;

using CommunityServer.Configuration;

namespace CommunityServer.Components
{
    /// <summary>
	/// Implements <see cref="Valbeto.Tasks.ITask"/>
	/// </summary>
	public class VisitorsJob : Valbeto.Tasks.ITask
    {
       
		/// <summary>
		/// Instantiates a new <see cref="VisitorsJob"/> instance.
		/// </summary>
		public VisitorsJob()
		{
			
		}
			
		/// <summary>
		/// Executes the job.
		/// </summary>
		/// <param name="node"></param>
		public void Execute(XmlNode node)
		{
			// Takes the same lock as the request module, so no hit is added between copying and
			// clearing the list and lost.
			lock(Visitors.Instance)
			{
				Visitors.Instance.SaveQueue();	
			}
		} 
	}

	
}
