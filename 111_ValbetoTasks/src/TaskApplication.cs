using System;
using System.Collections.Generic;
using System.Xml;

namespace Valbeto.Tasks
{
    /// <summary>
    /// Hosts the task modules and raises the events they listen to.
    /// </summary>
    public class TaskApplication
    {
        private readonly List<ITaskModule> modules = new List<ITaskModule>();

        public event TaskExceptionEventHandler TaskException;

        /// <summary>
        /// Loads and initializes each &lt;add type="..."/&gt; module under modulesNode; a module
        /// type that cannot be loaded or is no ITaskModule throws.
        /// </summary>
        public void LoadModules(XmlNode modulesNode)
        {
            if (modulesNode == null)
                return;
            foreach (XmlNode node in modulesNode.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element || node.Attributes["type"] == null)
                    continue;
                string typeName = node.Attributes["type"].Value;
                Type type = Type.GetType(typeName, true);
                ITaskModule module = Activator.CreateInstance(type, true) as ITaskModule;
                if (module == null)
                    throw new InvalidOperationException(string.Format("The task module type {0} does not implement ITaskModule.", typeName));
                module.Init(this, node);
                modules.Add(module);
            }
        }

        public IList<ITaskModule> Modules
        {
            get { return modules.AsReadOnly(); }
        }

        internal void OnTaskException(Task task, Exception exception)
        {
            TaskExceptionEventHandler handler = TaskException;
            if (handler != null)
                handler(task, exception);
        }
    }
}
