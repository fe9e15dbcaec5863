/*
 * Static debug-output front end whose members all delegate to a single TraceInternal created in
 * debug-only mode. Its methods carry [Conditional("DEBUG")], so the compiler removes calls to
 * them, arguments included, from callers built without the DEBUG symbol. The properties have no
 * such attribute and stay callable in every build. Through that instance, AutoFlush, IndentLevel,
 * IndentSize and Listeners act on System.Diagnostics.Debug, and the methods reach the instance's
 * debug-only branch. Switch and OutputLevelAsCategory change state on this class's instance only
 * and leave the Trace class untouched.
 */
using System.Diagnostics;

namespace Evdador.Diagnostics {
    /// <summary>
    /// Provides methods for debugging code (see <see cref="Print(string)"/>)
    /// and a larger set of methods for writing debug output (see <see cref="Write(string)"/>).
    /// </summary>
    public class Debug {
        /// <summary>
        /// Created once by the static initializer with debugOnly true; every Debug member goes
        /// through this instance, so its switch and category setting are shared by all callers of
        /// Debug.
        /// </summary>
        static private TraceInternal m_tracer = new TraceInternal(true);

        #region Public Properties - Evdador
        /// <summary>
        /// Switch to control output of debug messages.
        /// </summary>
        static public TraceSwitch Switch {
            // Returns the instance's switch, creating it on the first read.
            get {
                return m_tracer.Switch;
            }
            set {
                // Replaces the switch used by Debug's level overloads; Trace keeps its own switch.
                m_tracer.Switch = value;
            }
        }

        /// <summary>
        /// Indicator on whether the output will use the trace level as a category
        /// when printing the message.
        /// </summary>
        static public bool OutputLevelAsCategory {
            // Affects only the TraceLevel overloads that take no category.
            get {
                return m_tracer.OutputLevelAsCategory;
            }
            set {
                // Stored on the shared instance and read on every later filtered call with no
                // category.
                m_tracer.OutputLevelAsCategory = value;
            }
        }
        #endregion

        #region Print
        /// <summary>
        /// Print debug message.
        /// </summary>
        /// <param name="message"></param>
        [Conditional("DEBUG")]
        static public void Print(string message) {
        }

        /// <summary>
        /// Print debug message.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        [Conditional("DEBUG")]
        static public void Print(string format, params object[] args) {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Not conditional, so it works in every build and reaches
        /// System.Diagnostics.Debug.AutoFlush through the debug-only branch.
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
        /// Also unconditional; reads and sets System.Diagnostics.Debug.IndentLevel directly.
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
        /// Also unconditional; reads and sets System.Diagnostics.Debug.IndentSize.
        /// </summary>
        static public int IndentSize {
            get {
                return m_tracer.IndentSize;
            }
            set{
                m_tracer.IndentSize = value;
            }
        }

        /// <summary>
        /// The collection returned is System.Diagnostics.Debug.Listeners itself, so changes made
        /// through it are made on the platform class.
        /// </summary>
        static public TraceListenerCollection Listeners {
            get {
                return m_tracer.Listeners;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// From here on, every method is [Conditional("DEBUG")]: a call compiled without DEBUG
        /// disappears entirely, so side effects in its argument expressions do not run either.
        /// </summary>
        [Conditional("DEBUG")]
        static public void Assert(bool condition) {
            m_tracer.Assert(condition);
        }

        [Conditional("DEBUG")]
        static public void Assert(bool condition, string message) {
            m_tracer.Assert(condition, message);
        }

        [Conditional("DEBUG")]
        static public void Assert(bool condition, string message, string detailMessage) {
            m_tracer.Assert(condition, message, detailMessage);
        }

        /// <summary>
        /// Close, Fail, Flush, Indent and Unindent pass straight to the shared instance with no
        /// level check.
        /// </summary>
        [Conditional("DEBUG")]
        static public void Close() {
            m_tracer.Close();
        }

        [Conditional("DEBUG")]
        static public void Fail(string message) {
            m_tracer.Fail(message);
        }

        [Conditional("DEBUG")]
        static public void Fail(string message, string detailMessage) {
            m_tracer.Fail(message, detailMessage);
        }

        [Conditional("DEBUG")]
        static public void Flush() {
            m_tracer.Flush();
        }

        [Conditional("DEBUG")]
        static public void Indent() {
            m_tracer.Indent();
        }

        [Conditional("DEBUG")]
        static public void Unindent() {
            m_tracer.Unindent();
        }

        #region Write-based methods
        /// <summary>
        /// The overloads without a level are never filtered by Switch, and they never add a
        /// category.
        /// </summary>
        [Conditional("DEBUG")]
        static public void Write(object value) {
            m_tracer.Write(value);
        }

        [Conditional("DEBUG")]
        static public void Write(string message) {
            m_tracer.Write(message);
        }

        [Conditional("DEBUG")]
        static public void Write(object value, string category) {
            m_tracer.Write(value, category);
        }

        [Conditional("DEBUG")]
        static public void Write(string message, string category) {
            m_tracer.Write(message, category);
        }

        /// <summary>
        /// The level overloads are filtered by Switch before delegation, and they get the level's
        /// name as the category when OutputLevelAsCategory is set.
        /// </summary>
        [Conditional("DEBUG")]
        static public void Write(object value, TraceLevel level) {
            m_tracer.Write(value, level);
        }

        [Conditional("DEBUG")]
        static public void Write(string message, TraceLevel level) {
            m_tracer.Write(message, level);
        }

        /// <summary>
        /// An explicit category takes precedence: here the level only filters.
        /// </summary>
        [Conditional("DEBUG")]
        static public void Write(object value, string category, TraceLevel level) {
            m_tracer.Write(value, category, level);
        }

        [Conditional("DEBUG")]
        static public void Write(string message, string category, TraceLevel level) {
            m_tracer.Write(message, category, level);
        }

        /// <summary>
        /// The condition is passed through unchanged; no switch check applies.
        /// </summary>
        [Conditional("DEBUG")]
        static public void WriteIf(bool condition, object value) {
            m_tracer.WriteIf(condition, value);
        }

        [Conditional("DEBUG")]
        static public void WriteIf(bool condition, string message) {
            m_tracer.WriteIf(condition, message);
        }

        [Conditional("DEBUG")]
        static public void WriteIf(bool condition, object value, string category) {
            m_tracer.WriteIf(condition, value, category);
        }

        [Conditional("DEBUG")]
        static public void WriteIf(bool condition, string message, string category) {
            m_tracer.WriteIf(condition, message, category);
        }

        /// <summary>
        /// The instance tests the level first and the condition second; both must hold for output.
        /// </summary>
        [Conditional("DEBUG")]
        static public void WriteIf(bool condition, object value, TraceLevel level) {
            m_tracer.WriteIf(condition, value, level);
        }

        [Conditional("DEBUG")]
        static public void WriteIf(bool condition, string message, TraceLevel level) {
            m_tracer.WriteIf(condition, message, level);
        }

        [Conditional("DEBUG")]
        static public void WriteIf(bool condition, object value, string category, TraceLevel level) {
            m_tracer.WriteIf(condition, value, category, level);
        }

        [Conditional("DEBUG")]
        static public void WriteIf(bool condition, string message, string category, TraceLevel level) {
            m_tracer.WriteIf(condition, message, category, level);
        }
        #endregion

        #region WriteLine-based methods
        /// <summary>
        /// The WriteLine family mirrors the Write family above, with the same split between
        /// unfiltered and level-filtered overloads.
        /// </summary>
        [Conditional("DEBUG")]
        static public void WriteLine(object value) {
            m_tracer.WriteLine(value);
        }

        [Conditional("DEBUG")]
        static public void WriteLine(string message) {
            m_tracer.WriteLine(message);
        }

        [Conditional("DEBUG")]
        static public void WriteLine(object value, string category) {
            m_tracer.WriteLine(value, category);
        }

        [Conditional("DEBUG")]
        static public void WriteLine(string message, string category) {
            m_tracer.WriteLine(message, category);
        }

        /// <summary>
        /// Example: with Debug.Switch at Warning, WriteLine(x, TraceLevel.Info) is refused by the
        /// level check.
        /// </summary>
        [Conditional("DEBUG")]
        static public void WriteLine(object value, TraceLevel level) {
            m_tracer.WriteLine(value, level);
        }

        [Conditional("DEBUG")]
        static public void WriteLine(string message, TraceLevel level) {
            m_tracer.WriteLine(message, level);
        }

        [Conditional("DEBUG")]
        static public void WriteLine(object value, string category, TraceLevel level) {
            m_tracer.WriteLine(value, category, level);
        }

        [Conditional("DEBUG")]
        static public void WriteLine(string message, string category, TraceLevel level) {
            m_tracer.WriteLine(message, category, level);
        }

        /// <summary>
        /// Unfiltered conditional line write; only the caller's condition decides.
        /// </summary>
        [Conditional("DEBUG")]
        static public void WriteLineIf(bool condition, object value) {
            m_tracer.WriteLineIf(condition, value);
        }

        [Conditional("DEBUG")]
        static public void WriteLineIf(bool condition, string message) {
            m_tracer.WriteLineIf(condition, message);
        }

        [Conditional("DEBUG")]
        static public void WriteLineIf(bool condition, object value, string category) {
            m_tracer.WriteLineIf(condition, value, category);
        }

        [Conditional("DEBUG")]
        static public void WriteLineIf(bool condition, string message, string category) {
            m_tracer.WriteLineIf(condition, message, category);
        }

        /// <summary>
        /// Level check first, then the caller's condition, with the level's name as the category if
        /// enabled.
        /// </summary>
        [Conditional("DEBUG")]
        static public void WriteLineIf(bool condition, object value, TraceLevel level) {
            m_tracer.WriteLineIf(condition, value, level);
        }

        [Conditional("DEBUG")]
        static public void WriteLineIf(bool condition, string message, TraceLevel level) {
            m_tracer.WriteLineIf(condition, message, level);
        }

        [Conditional("DEBUG")]
        static public void WriteLineIf(bool condition, object value, string category, TraceLevel level) {
            m_tracer.WriteLineIf(condition, value, category, level);
        }

        /// <summary>
        /// Keeps the caller's category, so OutputLevelAsCategory has no effect on this overload.
        /// </summary>
        [Conditional("DEBUG")]
        static public void WriteLineIf(bool condition, string message, string category, TraceLevel level) {
            m_tracer.WriteLineIf(condition, message, category, level);
        }
        #endregion
        #endregion
    }
}
