using System.Xml;

namespace Valbeto.Tasks
{
    /// <summary>
    /// A job the task manager runs on a schedule; node is the job's &lt;task&gt; element, whose
    /// attributes carry the job's own settings.
    /// </summary>
    public interface ITask
    {
        void Execute(XmlNode node);
    }
}
