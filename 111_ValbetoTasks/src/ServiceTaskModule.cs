using System;
using System.Xml;

namespace Valbeto.Tasks
{
	/// <summary>
	/// This module logs all exceptions that occur while running a task.
	/// </summary>
	class ServiceTaskModule : ITaskModule
	{
		#region Public Methods

		/// <summary>
		/// Initialize the module.
		/// </summary>
		/// <param name="taskApplication">Task application hosting this module.</param>
		/// <param name="node">Node loaded by configuration file to configure this module.</param>
		public void Init(TaskApplication taskApplication, XmlNode node)
		{
			// The configuration node is not read. Each call adds another handler, so initializing
			// twice logs every exception twice.
			taskApplication.TaskException += new TaskExceptionEventHandler(taskApplication_TaskException);
		}
		#endregion


		#region Private Methods
		/// <summary>
		/// Handles TaskException event from TaskApplication.
		/// </summary>
		/// <param name="task">Task for which exception occured.</param>
		/// <param name="exception">Exception that occured.</param>
		private void taskApplication_TaskException(Task task, Exception exception)
		{
			// Task and its JobType must be non-null here, or the handler itself throws.
			string message = string.Format("Exception while running job {0} of type {1}",
				task.Name, task.JobType.ToString());

			Logger.WriteError(message, exception);
		}
		#endregion
	}
}
