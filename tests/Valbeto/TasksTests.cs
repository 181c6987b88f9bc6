/*
 * Tests the task runner end to end. Config builds a Tasks document that registers RecordingModule
 * and wraps the given thread XML, TaskManager.Initialize loads it, and the test runs the first
 * TaskThread by hand. CountingJob appends each task's label attribute to a static list, FailingJob
 * always throws, and RecordingModule hooks the TaskException event to log "name: message" for each
 * failure. Both static lists live for the whole process, so a test clears them before it
 * initializes the manager.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Valbeto.Tasks;
using Xunit;

namespace Tests.Valbeto
{
    public class CountingJob : ITask
    {
        /// <summary>
        /// The test names the job only by its type in the XML and never holds an instance, so
        /// results are kept here on the class.
        /// </summary>
        public static List<string> Runs = new List<string>();
        public void Execute(XmlNode node)
        {
            // A task element with no label attribute makes the indexer return null, so this line
            // throws for it.
            Runs.Add(node.Attributes["label"].Value);
        }
    }

    public class FailingJob : ITask
    {
        public void Execute(XmlNode node)
        {
            // The test expects this exception to reach the TaskException handlers without stopping
            // the tasks after it in the same thread.
            throw new InvalidOperationException("job failed");
        }
    }

    public class RecordingModule : ITaskModule
    {
        public static List<string> Failures = new List<string>();
        public void Init(TaskApplication taskApplication, XmlNode node)
        {
            // For the task named "broken" this adds "broken: job failed".
            taskApplication.TaskException += delegate(Task task, Exception e) { Failures.Add(task.Name + ": " + e.Message); };
        }
    }

    public class TasksTests
    {
        private static XmlNode Config(string threads)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Tasks><modules><add name=\"rec\" type=\"Tests.Valbeto.RecordingModule, Tests\" /></modules><threads>" + threads + "</threads></Tasks>");
            return doc.DocumentElement;
        }

        [Fact]
        public void ThreadRunsItsEnabledJobsInOrderAndReportsFailures()
        {
            CountingJob.Runs.Clear();
            RecordingModule.Failures.Clear();
            TaskManager.Initialize(Config(
                "<thread minutes=\"5\">" +
                "<task name=\"first\" type=\"Tests.Valbeto.CountingJob, Tests\" label=\"one\" />" +
                "<task name=\"broken\" type=\"Tests.Valbeto.FailingJob, Tests\" />" +
                "<task name=\"off\" type=\"Tests.Valbeto.CountingJob, Tests\" label=\"never\" enabled=\"false\" />" +
                "<task name=\"last\" type=\"Tests.Valbeto.CountingJob, Tests\" label=\"two\" />" +
                "</thread>"));

            TaskThread thread = TaskManager.Instance().TaskThreads[0];
            // Run is called directly, so the tasks run on the test's thread and their results are
            // there when it returns.
            thread.Run();

            // "off" has enabled="false" and is skipped; "broken" throws between "one" and "two",
            // and "last" still runs.
            Assert.Equal(new[] { "one", "two" }, CountingJob.Runs.ToArray());
            Assert.Equal(new[] { "broken: job failed" }, RecordingModule.Failures.ToArray());
            // The minutes attribute becomes milliseconds: 5 × 60000 = 300000.
            Assert.Equal(5 * 60000, thread.Interval);
            Assert.NotEqual(DateTime.MinValue, thread.Completed);
            Assert.True(TaskManager.Instance().IsTaskEnabled("first"));
            Assert.False(TaskManager.Instance().IsTaskEnabled("off"));
            Assert.False(TaskManager.Instance().IsTaskEnabled("missing"));
        }

        [Fact]
        public void TaskTypeThatIsNoJobIsRejected()
        {
            // System.String does not implement ITask, so Initialize throws for this thread.
            Assert.Throws<InvalidOperationException>(() => TaskManager.Initialize(Config(
                "<thread><task name=\"bad\" type=\"System.String\" /></thread>")));
        }
    }
}
