using System.Xml;

namespace Valbeto.Tasks
{
    /// <summary>
    /// A module listed under &lt;modules&gt; of the tasks configuration; it hooks the events of the
    /// task application.
    /// </summary>
    public interface ITaskModule
    {
        void Init(TaskApplication taskApplication, XmlNode node);
    }
}
