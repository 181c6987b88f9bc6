using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml;

namespace Valbeto.Tasks
{
    /// <summary>
    /// A timer that runs its tasks one after another every Interval milliseconds:
    /// &lt;thread minutes="15"&gt;&lt;task .../&gt;...&lt;/thread&gt;.
    /// </summary>
    public class TaskThread
    {
        private readonly List<Task> tasks = new List<Task>();
        private readonly TaskApplication application;
        private readonly int interval;
        private readonly DateTime created;
        private readonly object runLock = new object();
        private Timer timer;
        private DateTime started = DateTime.MinValue;
        private DateTime completed = DateTime.MinValue;
        private bool isRunning;

        /// <summary>
        /// Reads the thread element: minutes (default 15, at least 1) and its task elements.
        /// </summary>
        public TaskThread(XmlNode node, TaskApplication application)
        {
            this.application = application;
            created = DateTime.Now;

            int minutes = 15;
            XmlAttribute minutesAttribute = node.Attributes["minutes"];
            if (minutesAttribute != null && !int.TryParse(minutesAttribute.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out minutes))
                throw new InvalidOperationException(string.Format("The minutes attribute '{0}' of a task thread is no number.", minutesAttribute.Value));
            if (minutes < 1)
                minutes = 1;
            interval = minutes * 60000;

            foreach (XmlNode child in node.ChildNodes)
                if (child.NodeType == XmlNodeType.Element && string.Equals(child.Name, "task", StringComparison.OrdinalIgnoreCase))
                    tasks.Add(new Task(child));
        }

        public IList<Task> Tasks { get { return tasks.AsReadOnly(); } }

        /// <summary>Milliseconds between runs.</summary>
        public int Interval { get { return interval; } }
        public DateTime Created { get { return created; } }
        public DateTime Started { get { return started; } }
        public DateTime Completed { get { return completed; } }
        public bool IsRunning { get { return isRunning; } }

        /// <summary>Starts the timer; the first run comes one interval from now.</summary>
        public void Start()
        {
            if (timer == null)
                timer = new Timer(new TimerCallback(OnTimer), null, interval, interval);
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        private void OnTimer(object state)
        {
            Run();
        }

        /// <summary>
        /// Runs every task once, in order. A run that comes while the last one still goes is
        /// skipped.
        /// </summary>
        public void Run()
        {
            if (!Monitor.TryEnter(runLock))
                return;
            try
            {
                isRunning = true;
                started = DateTime.Now;
                foreach (Task task in tasks)
                    task.Execute(application);
                completed = DateTime.Now;
            }
            finally
            {
                isRunning = false;
                Monitor.Exit(runLock);
            }
        }
    }
}
