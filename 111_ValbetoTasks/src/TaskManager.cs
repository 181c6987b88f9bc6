using System;
using System.Collections.Generic;
using System.Xml;

namespace Valbeto.Tasks
{
    /// <summary>
    /// Runs the scheduled jobs of the application, read from its tasks configuration:
    /// <code>
    /// &lt;Tasks&gt;
    ///   &lt;modules&gt;&lt;add name="..." type="..." /&gt;&lt;/modules&gt;
    ///   &lt;threads&gt;
    ///     &lt;thread minutes="5"&gt;&lt;task name="..." type="..." enabled="true" ... /&gt;&lt;/thread&gt;
    ///   &lt;/threads&gt;
    /// &lt;/Tasks&gt;
    /// </code>
    /// </summary>
    public class TaskManager
    {
        private static readonly object locker = new object();
        private static TaskManager instance;

        private readonly TaskApplication application = new TaskApplication();
        private readonly List<TaskThread> taskThreads = new List<TaskThread>();
        private bool started;

        private TaskManager(XmlNode config)
        {
            if (config == null)
                return;
            foreach (XmlNode child in config.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                if (string.Equals(child.Name, "modules", StringComparison.OrdinalIgnoreCase))
                    application.LoadModules(child);
                else if (string.Equals(child.Name, "threads", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (XmlNode threadNode in child.ChildNodes)
                        if (threadNode.NodeType == XmlNodeType.Element && string.Equals(threadNode.Name, "thread", StringComparison.OrdinalIgnoreCase))
                            taskThreads.Add(new TaskThread(threadNode, application));
                }
            }
        }

        /// <summary>
        /// Reads the configuration (null: no jobs). A manager already made is stopped and replaced.
        /// </summary>
        public static void Initialize(XmlNode config)
        {
            lock (locker)
            {
                if (instance != null)
                    instance.Stop();
                instance = new TaskManager(config);
            }
        }

        /// <summary>The manager made by Initialize; an empty one if Initialize was not called.</summary>
        public static TaskManager Instance()
        {
            lock (locker)
            {
                if (instance == null)
                    instance = new TaskManager(null);
                return instance;
            }
        }

        public TaskApplication Application { get { return application; } }

        public IList<TaskThread> TaskThreads { get { return taskThreads.AsReadOnly(); } }

        public void Start()
        {
            lock (locker)
            {
                if (started)
                    return;
                foreach (TaskThread thread in taskThreads)
                    thread.Start();
                started = true;
            }
        }

        public void Stop()
        {
            lock (locker)
            {
                foreach (TaskThread thread in taskThreads)
                    thread.Stop();
                started = false;
            }
        }

        /// <summary>Whether a task of that name is configured and enabled.</summary>
        public bool IsTaskEnabled(string taskName)
        {
            foreach (TaskThread thread in taskThreads)
                foreach (Task task in thread.Tasks)
                    if (task.Name == taskName)
                        return task.Enabled;
            return false;
        }
    }
}
