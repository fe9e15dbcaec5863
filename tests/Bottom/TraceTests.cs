/*
 * Checks that Evdador.Diagnostics.Trace drops lines below its switch level and passes lines
 * written without a level. The switch and listeners are static shared state, so the test adds its
 * own listener and switch and puts both back in finally.
 */
using System.Diagnostics;
using System.IO;
using Xunit;
using Trace = Evdador.Diagnostics.Trace;

namespace Podium.Tests.Bottom
{
    public class TraceTests
    {
        [Fact]
        public void TheSwitchLevelFiltersLines()
        {
            StringWriter output = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(output);
            TraceSwitch previous = Trace.Switch;
            Trace.Listeners.Add(listener);
            try
            {
                // At Warning the switch passes Warning and Error and drops Info.
                Trace.Switch = new TraceSwitch("PodiumTests", "test") { Level = TraceLevel.Warning };
                Trace.WriteLine("bottom-info-line", TraceLevel.Info);
                Trace.WriteLine("bottom-warning-line", TraceLevel.Warning);
                Trace.WriteLine("bottom-error-line", TraceLevel.Error);
                Trace.WriteLine("bottom-plain-line");
                // The listener is flushed so that everything written has reached the StringWriter
                // before it is read.
                listener.Flush();

                string text = output.ToString();
                Assert.DoesNotContain("bottom-info-line", text);
                Assert.Contains("bottom-warning-line", text);
                Assert.Contains("bottom-error-line", text);
                // Lines without a level are not filtered.
                Assert.Contains("bottom-plain-line", text);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                Trace.Switch = previous;
            }
        }
    }
}
