using System;

namespace Valbeto.Common.Diagnostics
{
    /// <summary>
    /// What every log provider behind LogStore does.
    /// </summary>
    public interface ILogProvider
    {
        string ProviderName { get; }
        void Initialize();
        void Start();
        void Start(string message);
        void Write(string message);
        void WriteDebug(string message);
        void WriteDebugFormat(string format, params object[] args);
        void WriteError(string message, Exception e);
        void WriteErrorFormat(string format, params object[] args);
        void WriteFatal(string message);
        void WriteFatalFormat(string format, params object[] args);
        void WriteInfo(string message);
        void WriteInfoFormat(string format, params object[] args);
        void WriteWarning(string message);
        void WriteWarnFormat(string format, params object[] args);
        void End();
        void End(string message);
        void Terminate();
    }
}
