using System;
using System.Xml;

namespace Valbeto.Tasks
{
    /// <summary>
    /// One configured job: &lt;task name="..." type="..." enabled="true|false" .../&gt;. The job
    /// object is made once and kept, so it keeps its state from run to run.
    /// </summary>
    public class Task
    {
        private readonly string name;
        private readonly Type jobType;
        private readonly bool enabled;
        private readonly XmlNode node;
        private ITask job;
        private DateTime lastStarted = DateTime.MinValue;
        private DateTime lastEnd = DateTime.MinValue;
        private bool lastSucceeded;
        private bool isRunning;

        /// <summary>
        /// Reads the task element; a missing or unknown type, or a type that is no ITask, throws.
        /// </summary>
        public Task(XmlNode node)
        {
            this.node = node;
            XmlAttribute nameAttribute = node.Attributes["name"];
            XmlAttribute typeAttribute = node.Attributes["type"];
            XmlAttribute enabledAttribute = node.Attributes["enabled"];

            if (typeAttribute == null)
                throw new InvalidOperationException("A task element has no type attribute.");
            jobType = Type.GetType(typeAttribute.Value, true);
            if (!typeof(ITask).IsAssignableFrom(jobType))
                throw new InvalidOperationException(string.Format("The task type {0} does not implement ITask.", typeAttribute.Value));

            name = nameAttribute != null ? nameAttribute.Value : jobType.Name;
            enabled = enabledAttribute == null || !string.Equals(enabledAttribute.Value, "false", StringComparison.OrdinalIgnoreCase);
        }

        public string Name { get { return name; } }
        public Type JobType { get { return jobType; } }
        public bool Enabled { get { return enabled; } }
        public DateTime LastStarted { get { return lastStarted; } }
        public DateTime LastEnd { get { return lastEnd; } }
        public bool LastSucceeded { get { return lastSucceeded; } }
        public bool IsRunning { get { return isRunning; } }

        /// <summary>
        /// Runs the job once (if enabled). An exception from the job is handed to the
        /// application's TaskException event and does not leave this method.
        /// </summary>
        public void Execute(TaskApplication application)
        {
            if (!enabled)
                return;

            isRunning = true;
            lastStarted = DateTime.Now;
            try
            {
                if (job == null)
                    job = (ITask)Activator.CreateInstance(jobType);
                job.Execute(node);
                lastSucceeded = true;
            }
            catch (Exception ex)
            {
                lastSucceeded = false;
                if (application != null)
                    application.OnTaskException(this, ex);
            }
            finally
            {
                lastEnd = DateTime.Now;
                isRunning = false;
            }
        }
    }
}
