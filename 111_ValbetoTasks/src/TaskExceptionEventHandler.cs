using System;

namespace Valbeto.Tasks
{
    /// <summary>Raised when a task's job throws.</summary>
    public delegate void TaskExceptionEventHandler(Task task, Exception exception);
}
