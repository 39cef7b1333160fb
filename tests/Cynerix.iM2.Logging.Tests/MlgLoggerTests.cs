using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
using Xunit;

namespace Cynerix.iM2.Logging.Tests
{
    /// <summary>Listener named in App.config; keeps every formatted line it is given.</summary>
    public class RecordingListener : CustomTraceListener
    {
        /// <summary>
        /// Static because the listener is created from configuration, not by the test. It is shared
        /// by all tests, which use distinct messages.
        /// </summary>
        public static readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
        public override void Write(string message) { Lines.Enqueue(message); }
        public override void WriteLine(string message) { Lines.Enqueue(message); }
    }

    public class MlgLoggerTests
    {
        static bool Arrived(string line)
        {
            // Returns false after 5 s without the line. Entries are written asynchronously.
            return SpinWait.SpinUntil(() => RecordingListener.Lines.Contains(line), 5000);
        }

        [Fact]
        public void EntryReachesConfiguredListener()
        {
            MlgLogger.Instance.WriteLogEntryAssync("reached", CategorySource.Wcf, TraceEventType.Warning, PriorityFilter.Medium);

            // The line's shape comes from the formatter set up in App.config.
            Assert.True(Arrived("[Wcf] Warning p51: reached"));
        }

        [Fact]
        public void EntryBelowPriorityFilterIsDropped()
        {
            MlgLogger.Instance.WriteLogEntryAssync("dropped", CategorySource.Wcf, TraceEventType.Information, PriorityFilter.Low);
            // Sent after the entry that should be dropped, so its arrival shows the logger has got
            // past that entry.
            MlgLogger.Instance.WriteLogEntryAssync("marker", CategorySource.Wcf, TraceEventType.Information, PriorityFilter.High);

            Assert.True(Arrived("[Wcf] Information p26: marker"));
            // Gives a late entry time to show up before asserting that it never came.
            Thread.Sleep(200);
            Assert.DoesNotContain(RecordingListener.Lines, l => l.Contains("dropped"));
        }
    }
}
