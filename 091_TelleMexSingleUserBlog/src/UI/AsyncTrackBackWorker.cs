/*
 * Runs a trackback ping on a thread-pool thread using the Begin/End asynchronous pattern.
 * BeginTrackBack wraps the arguments in a TrackBackPingResult, queues it unless it already reports
 * completion, and returns it as the IAsyncResult. The worker callback runs DoWork and then
 * Complete, and EndTrackBack reads Result from that same object, which is the only state shared
 * between caller and worker.
 */
using System;
using System.Threading;

namespace TelleMex.SingleUserBlog.UI
{
    /// <summary>
    /// Summary description for AsyncTrackBackWorker
    /// </summary>
    public class AsyncTrackBackWorker
    {
        #region Ping

        public static IAsyncResult BeginTrackBack(string postUrl, string title, string excerpt, string url, string blogName, AsyncCallback callback)
        {
            TrackBackPingResult ar = new TrackBackPingResult(postUrl, title, excerpt, url, blogName, callback);
            // The result object may already report completion when constructed, in which case no
            // work item is queued.
            if (!ar.IsCompleted)
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadPool_WaitCallback), ar);
            return ar;
        }

        public static string EndTrackBack(IAsyncResult ar)
        {
            TrackBackPingResult s = ar as TrackBackPingResult;

            if (s != null)
            {
                return s.Result;
            }
            else
            {
                // Any IAsyncResult not created by BeginTrackBack is rejected here.
                throw new Exception("EndInvoke was called with the wrong async result");
            }
        }

        private static void ThreadPool_WaitCallback(object state)
        {
            TrackBackPingResult anonymous = state as TrackBackPingResult;
            // The running thread is recorded on the result object while DoWork runs and cleared in
            // the finally block.
            if (anonymous != null) anonymous.currentThread = Thread.CurrentThread;
            try
            {
                anonymous.DoWork();
            }
            catch (ThreadAbortException)
            {
                // ResetAbort cancels the pending abort, so the thread continues and Complete still
                // runs after an aborted ping.
                Thread.ResetAbort();
            }
            finally
            {
                anonymous.currentThread = null;
            }
            // Complete runs after the finally block, so currentThread is already null when
            // completion is signalled.
            anonymous.Complete();
        }
        #endregion
    }
}
