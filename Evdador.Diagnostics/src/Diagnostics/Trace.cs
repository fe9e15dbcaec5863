/*
 * Static trace-output front end built the same way as Debug, but around a TraceInternal with
 * debugOnly false, so its members forward to System.Diagnostics.Trace. Its methods carry
 * [Conditional("TRACE")], which removes calls from builds without the TRACE symbol; the properties
 * are unconditional. Beyond the writes routed through the instance, it exposes TraceError,
 * TraceInformation, TraceWarning, CorrelationManager and UseGlobalLock. These call
 * System.Diagnostics.Trace directly and are not filtered by Switch. Switch and
 * OutputLevelAsCategory belong to this class's own instance, separate from Debug's.
 */
using System.Diagnostics;

namespace Evdador.Diagnostics {
    /// <summary>
    /// Provides methods for tracing code (see <see cref="Trace"/>)
    /// and a larger set of methods for writing trace output (see <see cref="Write(string)"/>).
    /// </summary>
    public class Trace {
        /// <summary>
        /// Built once by the static initializer; debugOnly false makes both its properties and its
        /// methods act on System.Diagnostics.Trace.
        /// </summary>
        static private TraceInternal m_tracer = new TraceInternal(false);

        #region Public Properties - Evdador
        /// <summary>
        /// Switch to control output of debug messages.
        /// </summary>
        static public TraceSwitch Switch {
            // A separate switch object from Debug.Switch, but when either one is created lazily it
            // reads the same configuration name.
            get {
                return m_tracer.Switch;
            }
            set {
                // Replacing it changes filtering for Trace's level overloads only.
                m_tracer.Switch = value;
            }
        }

        /// <summary>
        /// The level Switch lets through, so a caller can skip building a message that would be
        /// filtered out.
        /// </summary>
        static public TraceLevel GetLevel() {
            return m_tracer.Switch.Level;
        }

        /// <summary>
        /// See CorrelationManager on the .NET Framework Develoer Center
        /// <see cref="http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpref/html/frlrfSystemDiagnosticsTraceClassCorrelationManagerTopic.asp"/>
        /// </summary>
        static public CorrelationManager CorrelationManager {
            // Read directly from the platform Trace class, bypassing the instance and its switch.
            get {
                return System.Diagnostics.Trace.CorrelationManager;
            }
        }

        /// <summary>
        /// See UseGlobalLock on the .NET Framework Develoer Center
        /// <see cref="http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpref/html/frlrfSystemDiagnosticsTraceClassUseGlobalLockTopic.asp"/>
        /// </summary>
        static public bool UseGlobalLock {
            // Passed through unchanged to the platform; it is not part of the instance's state.
            get {
                return System.Diagnostics.Trace.UseGlobalLock;
            }
            set {
                System.Diagnostics.Trace.UseGlobalLock = value;
            }
        }

        /// <summary>
        /// Indicator on whether the output will use the trace level as a category
        /// when printing the message.
        /// </summary>
        static public bool OutputLevelAsCategory {
            // Affects only this class's level overloads that take no category.
            get {
                return m_tracer.OutputLevelAsCategory;
            }
            set {
                m_tracer.OutputLevelAsCategory = value;
            }
        }
        #endregion

        #region TraceError
        /// <summary>
        /// Print debug message.
        /// </summary>
        /// <param name="message"></param>
        [Conditional("TRACE")]
        static public void TraceError(string message) {
            // Goes straight to System.Diagnostics.Trace.TraceError; Switch and
            // OutputLevelAsCategory play no part here.
            System.Diagnostics.Trace.TraceError(message);
        }

        /// <summary>
        /// Print debug message.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        [Conditional("TRACE")]
        static public void TraceError(string format, params object[] args) {
            // The format string and args are passed on as they are, and the platform method does
            // the formatting.
            System.Diagnostics.Trace.TraceError(format, args);
        }
        #endregion

        #region TraceInformation
        /// <summary>
        /// Print trace message.
        /// </summary>
        /// <param name="message"></param>
        [Conditional("TRACE")]
        static public void TraceInformation(string message) {
            // Informational event written directly through the platform; no level filtering by
            // Switch.
            System.Diagnostics.Trace.TraceInformation(message);
        }

        /// <summary>
        /// Print trace message.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        [Conditional("TRACE")]
        static public void TraceInformation(string format, params object[] args) {
            // Formatting is left to System.Diagnostics.Trace.TraceInformation.
            System.Diagnostics.Trace.TraceInformation(format, args);
        }
        #endregion

        #region TraceWarning
        /// <summary>
        /// Print debug message.
        /// </summary>
        /// <param name="message"></param>
        [Conditional("TRACE")]
        static public void TraceWarning(string message) {
            // Warning event written directly through the platform, so it appears even when Switch
            // is Off.
            System.Diagnostics.Trace.TraceWarning(message);
        }

        /// <summary>
        /// Print debug message.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        [Conditional("TRACE")]
        static public void TraceWarning(string format, params object[] args) {
            // Formatting is left to System.Diagnostics.Trace.TraceWarning.
            System.Diagnostics.Trace.TraceWarning(format, args);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Reaches System.Diagnostics.Trace.AutoFlush through the non-debug branch; when set to
        /// true, the listeners are flushed after every write.
        /// </summary>
        static public bool AutoFlush {
            get {
                return m_tracer.AutoFlush;
            }
            set {
                m_tracer.AutoFlush = value;
            }
        }

        /// <summary>
        /// Reads and sets System.Diagnostics.Trace.IndentLevel, the value that Indent and Unindent
        /// below step up and down.
        /// </summary>
        static public int IndentLevel {
            get {
                return m_tracer.IndentLevel;
            }
            set {
                m_tracer.IndentLevel = value;
            }
        }

        /// <summary>
        /// Reads and sets System.Diagnostics.Trace.IndentSize, the number of spaces per indent
        /// level.
        /// </summary>
        static public int IndentSize {
            get {
                return m_tracer.IndentSize;
            }
            set {
                m_tracer.IndentSize = value;
            }
        }

        /// <summary>
        /// The collection returned is the platform's, and listeners added to it receive every
        /// forwarded write.
        /// </summary>
        static public TraceListenerCollection Listeners {
            get {
                return m_tracer.Listeners;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Unlike Debug's, these reach System.Diagnostics.Trace.Assert, so a false condition is
        /// reported to the listeners in builds that define TRACE.
        /// </summary>
        [Conditional("TRACE")]
        static public void Assert(bool condition) {
            m_tracer.Assert(condition);
        }

        [Conditional("TRACE")]
        static public void Assert(bool condition, string message) {
            m_tracer.Assert(condition, message);
        }

        [Conditional("TRACE")]
        static public void Assert(bool condition, string message, string detailMessage) {
            m_tracer.Assert(condition, message, detailMessage);
        }

        /// <summary>
        /// Reaches System.Diagnostics.Trace.Close, which flushes and closes the listeners.
        /// </summary>
        [Conditional("TRACE")]
        static public void Close() {
            m_tracer.Close();
        }

        /// <summary>
        /// Reports the failure unconditionally through the platform's Fail.
        /// </summary>
        [Conditional("TRACE")]
        static public void Fail(string message) {
            m_tracer.Fail(message);
        }

        [Conditional("TRACE")]
        static public void Fail(string message, string detailMessage) {
            m_tracer.Fail(message, detailMessage);
        }

        /// <summary>
        /// Flushes the platform listeners; useful when AutoFlush is false.
        /// </summary>
        [Conditional("TRACE")]
        static public void Flush() {
            m_tracer.Flush();
        }

        /// <summary>
        /// Indent and Unindent change the platform's indent level by one step each; IndentLevel
        /// reads the result.
        /// </summary>
        [Conditional("TRACE")]
        static public void Indent() {
            m_tracer.Indent();
        }

        [Conditional("TRACE")]
        static public void Unindent() {
            m_tracer.Unindent();
        }

        #region Write-based methods
        /// <summary>
        /// Unfiltered writes: they ignore Switch and never add a category.
        /// </summary>
        [Conditional("TRACE")]
        static public void Write(object value) {
            m_tracer.Write(value);
        }

        [Conditional("TRACE")]
        static public void Write(string message) {
            m_tracer.Write(message);
        }

        [Conditional("TRACE")]
        static public void Write(object value, string category) {
            m_tracer.Write(value, category);
        }

        [Conditional("TRACE")]
        static public void Write(string message, string category) {
            m_tracer.Write(message, category);
        }

        /// <summary>
        /// Filtered by Switch; for example, with the switch at Error, Write(x, TraceLevel.Warning)
        /// writes nothing.
        /// </summary>
        [Conditional("TRACE")]
        static public void Write(object value, TraceLevel level) {
            m_tracer.Write(value, level);
        }

        [Conditional("TRACE")]
        static public void Write(string message, TraceLevel level) {
            m_tracer.Write(message, level);
        }

        /// <summary>
        /// The level filters, and the caller's category is written as given.
        /// </summary>
        [Conditional("TRACE")]
        static public void Write(object value, string category, TraceLevel level) {
            m_tracer.Write(value, category, level);
        }

        [Conditional("TRACE")]
        static public void Write(string message, string category, TraceLevel level) {
            m_tracer.Write(message, category, level);
        }

        /// <summary>
        /// Unfiltered; only the caller's condition decides.
        /// </summary>
        [Conditional("TRACE")]
        static public void WriteIf(bool condition, object value) {
            m_tracer.WriteIf(condition, value);
        }

        [Conditional("TRACE")]
        static public void WriteIf(bool condition, string message) {
            m_tracer.WriteIf(condition, message);
        }

        [Conditional("TRACE")]
        static public void WriteIf(bool condition, object value, string category) {
            m_tracer.WriteIf(condition, value, category);
        }

        [Conditional("TRACE")]
        static public void WriteIf(bool condition, string message, string category) {
            m_tracer.WriteIf(condition, message, category);
        }

        /// <summary>
        /// The level must pass the switch first, then the platform's WriteIf checks the condition.
        /// </summary>
        [Conditional("TRACE")]
        static public void WriteIf(bool condition, object value, TraceLevel level) {
            m_tracer.WriteIf(condition, value, level);
        }

        [Conditional("TRACE")]
        static public void WriteIf(bool condition, string message, TraceLevel level) {
            m_tracer.WriteIf(condition, message, level);
        }

        [Conditional("TRACE")]
        static public void WriteIf(bool condition, object value, string category, TraceLevel level) {
            m_tracer.WriteIf(condition, value, category, level);
        }

        [Conditional("TRACE")]
        static public void WriteIf(bool condition, string message, string category, TraceLevel level) {
            m_tracer.WriteIf(condition, message, category, level);
        }
        #endregion

        #region WriteLine-based methods
        /// <summary>
        /// The WriteLine family mirrors Write, with the same split between unfiltered and filtered
        /// overloads.
        /// </summary>
        [Conditional("TRACE")]
        static public void WriteLine(object value) {
            m_tracer.WriteLine(value);
        }

        [Conditional("TRACE")]
        static public void WriteLine(string message) {
            m_tracer.WriteLine(message);
        }

        [Conditional("TRACE")]
        static public void WriteLine(object value, string category) {
            m_tracer.WriteLine(value, category);
        }

        [Conditional("TRACE")]
        static public void WriteLine(string message, string category) {
            m_tracer.WriteLine(message, category);
        }

        /// <summary>
        /// Example: with OutputLevelAsCategory true and the switch at Verbose, WriteLine("done",
        /// TraceLevel.Info) reaches System.Diagnostics.Trace.WriteLine("done", "Info").
        /// </summary>
        [Conditional("TRACE")]
        static public void WriteLine(object value, TraceLevel level) {
            m_tracer.WriteLine(value, level);
        }

        [Conditional("TRACE")]
        static public void WriteLine(string message, TraceLevel level) {
            m_tracer.WriteLine(message, level);
        }

        /// <summary>
        /// The caller's category wins over the level's name.
        /// </summary>
        [Conditional("TRACE")]
        static public void WriteLine(object value, string category, TraceLevel level) {
            m_tracer.WriteLine(value, category, level);
        }

        [Conditional("TRACE")]
        static public void WriteLine(string message, string category, TraceLevel level) {
            m_tracer.WriteLine(message, category, level);
        }

        /// <summary>
        /// Unfiltered conditional line write.
        /// </summary>
        [Conditional("TRACE")]
        static public void WriteLineIf(bool condition, object value) {
            m_tracer.WriteLineIf(condition, value);
        }

        [Conditional("TRACE")]
        static public void WriteLineIf(bool condition, string message) {
            m_tracer.WriteLineIf(condition, message);
        }

        [Conditional("TRACE")]
        static public void WriteLineIf(bool condition, object value, string category) {
            m_tracer.WriteLineIf(condition, value, category);
        }

        [Conditional("TRACE")]
        static public void WriteLineIf(bool condition, string message, string category) {
            m_tracer.WriteLineIf(condition, message, category);
        }

        /// <summary>
        /// Level check, then condition; the category is the level's name only when
        /// OutputLevelAsCategory is true.
        /// </summary>
        [Conditional("TRACE")]
        static public void WriteLineIf(bool condition, object value, TraceLevel level) {
            m_tracer.WriteLineIf(condition, value, level);
        }

        [Conditional("TRACE")]
        static public void WriteLineIf(bool condition, string message, TraceLevel level) {
            m_tracer.WriteLineIf(condition, message, level);
        }

        [Conditional("TRACE")]
        static public void WriteLineIf(bool condition, object value, string category, TraceLevel level) {
            m_tracer.WriteLineIf(condition, value, category, level);
        }

        /// <summary>
        /// Keeps the caller's category; the level only gates the output.
        /// </summary>
        [Conditional("TRACE")]
        static public void WriteLineIf(bool condition, string message, string category, TraceLevel level) {
            m_tracer.WriteLineIf(condition, message, category, level);
        }
        #endregion
        #endregion
    }
}
