using System;

namespace Valbeto.MailGateway.Common.Components
{
    /// <summary>What became of a request of the mail gateway (a message, a token check, ...).</summary>
    public enum ProcessingStatus
    {
        Processed,
        Filtered,
        AutoReply,
        Duplicate,
        PermissionsError,
        Error
    }

    /// <summary>The answer to a request of the mail gateway.</summary>
    [Serializable]
    public class ProcessingResult
    {
        private bool processed;
        private ProcessingStatus processingStatus;
        private Exception exception;

        public ProcessingResult() : this(true) { }

        public ProcessingResult(bool processed)
        {
            this.processed = processed;
            processingStatus = processed ? ProcessingStatus.Processed : ProcessingStatus.Error;
        }

        /// <summary>A failed request, with the reason.</summary>
        public ProcessingResult(Exception exception)
        {
            processed = false;
            processingStatus = ProcessingStatus.Error;
            this.exception = exception;
        }

        public bool Processed { get { return processed; } set { processed = value; } }
        public ProcessingStatus ProcessingStatus { get { return processingStatus; } set { processingStatus = value; } }
        public Exception Exception { get { return exception; } set { exception = value; } }
    }
}
