/*
 * Holds the machinery behind the static Debug and Trace front ends, with one instance for each,
 * chosen by the debugOnly flag passed to the constructor. When the flag is false, the plain
 * members pass their arguments to System.Diagnostics.Trace. When it is true, they return at once,
 * while the AutoFlush, IndentLevel, IndentSize and Listeners properties act on
 * System.Diagnostics.Debug instead. The TraceLevel overloads first ask CanOutput whether the
 * switch admits the message's level. They then choose a category, either the level's name or the
 * caller's, and hand off to the matching plain overload, so the debug-only check still applies
 * after filtering. Switch and OutputLevelAsCategory are per-instance state read on every filtered
 * call.
 */
using System.Diagnostics;

namespace Evdador.Diagnostics {
    /*
     * This class wraps System.Diagnostics.Debug and
     * System.Diagnostics.Trace.
     */
    internal class TraceInternal {
        #region Private Data Members
        /// <summary>
        /// Set once by the constructor and never changed afterwards; it decides which platform
        /// class the properties use and whether the plain methods forward anything.
        /// </summary>
        private bool m_debug;
        /// <summary>
        /// Stays null until the first read of Switch or until a caller assigns one; each
        /// TraceInternal instance holds its own.
        /// </summary>
        private TraceSwitch m_switch;
        /// <summary>
        /// When true, the TraceLevel overloads that take no category pass the level's name as the
        /// category; it starts false, so by default they pass null.
        /// </summary>
        private bool m_levelAsCategory;
        #endregion

        #region Private Properties
        /// <summary>
        /// Read-only view of m_debug that every member below uses to pick its branch.
        /// </summary>
        private bool DebugOnly {
            get {
                return m_debug;
            }
        }
        #endregion

        #region Public Properties
        public TraceSwitch Switch {
            get {
                // Lazy creation: the first read, including the first filtered write through
                // CanOutput, builds the switch. A TraceSwitch takes its level from the application
                // configuration entry under this display name and reports Off when there is none.
                // The Debug and Trace instances therefore read the same entry even though each
                // holds a separate object.
                if (m_switch == null) {
                    m_switch = new TraceSwitch("Evdador.Diagnostics.TraceInternal.Switch", "The switch to control output for Evdador Trace and Debug classes.");
                }
                return m_switch;
            }
            set {
                // Replaces the switch for this instance only; assigning null is allowed, and the
                // next read of Switch then builds a fresh default switch.
                m_switch = value;
            }
        }

        public bool OutputLevelAsCategory {
            get {
                return m_levelAsCategory;
            }
            set {
                m_levelAsCategory = value;
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// True routes the four properties to System.Diagnostics.Debug and makes every plain method
        /// return immediately; false routes everything to System.Diagnostics.Trace.
        /// </summary>
        public TraceInternal(bool debugOnly) {
            m_debug = debugOnly;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A message passes when its level is at least as severe as the switch setting: each switch
        /// level admits itself and every more severe level, and Off admits nothing. Example: with
        /// the switch at Warning, Error and Warning messages pass, and Info and Verbose messages
        /// are dropped.
        /// </summary>
        private bool CanOutput(TraceLevel level) {
            bool rslt = false;
            switch (Switch.Level) {
                // Off leaves rslt false, so nothing passes whatever the message level.
                case TraceLevel.Off:
                    break;
                // The strictest setting that still admits anything: only Error messages get
                // through.
                case TraceLevel.Error:
                    if (level == TraceLevel.Error) {
                        rslt = true;
                    }
                    break;
                case TraceLevel.Warning:
                    if (level == TraceLevel.Error || level == TraceLevel.Warning) {
                        rslt = true;
                    }
                    break;
                // Info admits Error, Warning and Info; a Verbose message under an Info switch
                // returns false.
                case TraceLevel.Info:
                    if (level == TraceLevel.Error || level == TraceLevel.Warning || level == TraceLevel.Info) {
                        rslt = true;
                    }
                    break;
                case TraceLevel.Verbose:
                    // A message tagged TraceLevel.Off is refused even at the most permissive
                    // setting, so Off can never be used as a message level that always prints.
                    if (level != TraceLevel.Off) {
                        rslt = true;
                    }
                    break;
            }
            // A switch value outside the five cases leaves rslt at false.
            return rslt;
        }

        #endregion

        #region Public Methods - Trace|Debug
        /// <summary>
        /// Unlike the methods below, this property has an effect in both modes: it reads and writes
        /// Debug's setting when debug-only and Trace's setting otherwise.
        /// </summary>
        public bool AutoFlush {
            get {
                if (DebugOnly) {
                    return System.Diagnostics.Debug.AutoFlush;
                } else {
                    return System.Diagnostics.Trace.AutoFlush;
                }
            }
            set {
                if (DebugOnly) {
                    System.Diagnostics.Debug.AutoFlush = value;
                } else {
                    System.Diagnostics.Trace.AutoFlush = value;
                }
            }
        }

        /// <summary>
        /// Uses the same routing as AutoFlush, so in debug-only mode the indent level can still be
        /// read and set even though the Indent and Unindent methods below return early.
        /// </summary>
        public int IndentLevel {
            get {
                if (DebugOnly) {
                    return System.Diagnostics.Debug.IndentLevel;
                } else {
                    return System.Diagnostics.Trace.IndentLevel;
                }
            }
            set {
                if (DebugOnly) {
                    System.Diagnostics.Debug.IndentLevel = value;
                } else {
                    System.Diagnostics.Trace.IndentLevel = value;
                }
            }
        }

        /// <summary>
        /// The number of spaces per indent level, routed the same way as IndentLevel.
        /// </summary>
        public int IndentSize {
            get {
                if (DebugOnly) {
                    return System.Diagnostics.Debug.IndentSize;
                } else {
                    return System.Diagnostics.Trace.IndentSize;
                }
            }
            set {
                if (DebugOnly) {
                    System.Diagnostics.Debug.IndentSize = value;
                } else {
                    System.Diagnostics.Trace.IndentSize = value;
                }
            }
        }

        /// <summary>
        /// Returns the platform's own collection, so adding or removing listeners through it
        /// changes where the forwarded writes go; there is no setter.
        /// </summary>
        public TraceListenerCollection Listeners {
            get {
                if (DebugOnly) {
                    return System.Diagnostics.Debug.Listeners;
                } else {
                    return System.Diagnostics.Trace.Listeners;
                }
            }
        }

        /// <summary>
        /// From here on, each plain method returns without calling anything when debug-only is set;
        /// otherwise it passes its arguments unchanged to the System.Diagnostics.Trace method of
        /// the same name.
        /// </summary>
        public void Assert(bool condition) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Assert(condition);
            }
        }

        public void Assert(bool condition, string message) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Assert(condition, message);
            }
        }

        public void Assert(bool condition, string message, string detailMessage) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Assert(condition, message, detailMessage);
            }
        }

        /// <summary>
        /// Forwards to Trace.Close, which flushes and closes the listeners; debug-only mode skips
        /// it.
        /// </summary>
        public void Close() {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Close();
            }
        }

        /// <summary>
        /// Fail reports its message to the Trace listeners with no condition attached; only the
        /// debug-only flag stops it.
        /// </summary>
        public void Fail(string message) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Fail(message);
            }
        }

        public void Fail(string message, string detailMessage) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Fail(message, detailMessage);
            }
        }

        /// <summary>
        /// Flushes the Trace listeners; it has no level or switch check.
        /// </summary>
        public void Flush() {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Flush();
            }
        }

        /// <summary>
        /// Indent and Unindent change Trace's indent level by one step each, and only when
        /// debug-only is not set.
        /// </summary>
        public void Indent() {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Indent();
            }
        }

        public void Unindent() {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Unindent();
            }
        }

        /// <summary>
        /// The Write overloads differ only in their argument types; the overloads that take a
        /// category are the targets of the TraceLevel overloads further down.
        /// </summary>
        public void Write(object value) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Write(value);
            }
        }

        public void Write(string message) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Write(message);
            }
        }

        /// <summary>
        /// Receives the category computed by the object-valued TraceLevel overloads, which is null
        /// when OutputLevelAsCategory is false.
        /// </summary>
        public void Write(object value, string category) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Write(value, category);
            }
        }

        /// <summary>
        /// Same role as the overload above, for string messages.
        /// </summary>
        public void Write(string message, string category) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.Write(message, category);
            }
        }

        /// <summary>
        /// Trace.WriteIf evaluates the condition; in debug-only mode the condition and the value
        /// are both ignored.
        /// </summary>
        public void WriteIf(bool condition, object value) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.WriteIf(condition, value);
            }
        }

        public void WriteIf(bool condition, string message) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.WriteIf(condition, message);
            }
        }

        /// <summary>
        /// Target of the object-valued WriteIf TraceLevel overloads once the level has passed the
        /// switch.
        /// </summary>
        public void WriteIf(bool condition, object value, string category) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.WriteIf(condition, value, category);
            }
        }

        public void WriteIf(bool condition, string message, string category) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.WriteIf(condition, message, category);
            }
        }

        /// <summary>
        /// The WriteLine overloads mirror the Write overloads but end the line, and return early in
        /// the same way.
        /// </summary>
        public void WriteLine(object value) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.WriteLine(value);
            }
        }

        public void WriteLine(string message) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.WriteLine(message);
            }
        }

        public void WriteLine(object value, string category) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.WriteLine(value, category);
            }
        }

        /// <summary>
        /// Target of WriteLine(message, level) and WriteLine(message, category, level) once the
        /// level has passed the switch.
        /// </summary>
        public void WriteLine(string message, string category) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.WriteLine(message, category);
            }
        }

        /// <summary>
        /// The WriteLineIf overloads combine the caller's condition with line output; they have no
        /// switch check of their own.
        /// </summary>
        public void WriteLineIf(bool condition, object value) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.WriteLineIf(condition, value);
            }
        }

        public void WriteLineIf(bool condition, string message) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.WriteLineIf(condition, message);
            }
        }

        public void WriteLineIf(bool condition, object value, string category) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.WriteLineIf(condition, value, category);
            }
        }

        public void WriteLineIf(bool condition, string message, string category) {
            if (DebugOnly) {
                return;
            } else {
                System.Diagnostics.Trace.WriteLineIf(condition, message, category);
            }
        }

        #endregion

        #region Public Methods - Evdador Extensions
        /// <summary>
        /// Write with a TraceLevel
        /// </summary>
        public void Write(object value, TraceLevel level) {
            // Filtering comes before the debug-only check: CanOutput runs, and may create the
            // switch, even in debug-only mode, and the delegated call then decides whether
            // anything is forwarded.
            if (CanOutput(level)) {
                // Example: with OutputLevelAsCategory true and TraceLevel.Error, the category is
                // "Error"; with it false, the category is null and Write(object, string) receives
                // null.
                string category = OutputLevelAsCategory ? level.ToString() : null;
                this.Write(value, category);
            }
        }

        /// <summary>
        /// Write with a TraceLevel
        /// </summary>
        public void Write(string message, TraceLevel level) {
            if (CanOutput(level)) {
                string category = OutputLevelAsCategory ? level.ToString() : null;
                this.Write(message, category);
            }
        }

        /// <summary>
        /// Write with a TraceLevel
        /// </summary>
        public void Write(object value, string category, TraceLevel level) {
            // When the caller supplies a category, the level only filters: OutputLevelAsCategory
            // is not consulted and the category passes through as given.
            if (CanOutput(level)) {
                this.Write(value, category);
            }
        }

        /// <summary>
        /// Write with a TraceLevel
        /// </summary>
        public void Write(string message, string category, TraceLevel level) {
            if (CanOutput(level)) {
                this.Write(message, category);
            }
        }

        /// <summary>
        /// WriteIf with a TraceLevel
        /// </summary>
        public void WriteIf(bool condition, object value, TraceLevel level) {
            // Two tests must both pass: the level against the switch here, then the condition
            // inside the delegated WriteIf.
            if (CanOutput(level)) {
                string category = OutputLevelAsCategory ? level.ToString() : null;
                this.WriteIf(condition, value, category);
            }
        }

        /// <summary>
        /// WriteIf with a TraceLevel
        /// </summary>
        public void WriteIf(bool condition, string message, TraceLevel level) {
            if (CanOutput(level)) {
                string category = OutputLevelAsCategory ? level.ToString() : null;
                this.WriteIf(condition, message, category);
            }
        }

        /// <summary>
        /// WriteIf with a TraceLevel
        /// </summary>
        public void WriteIf(bool condition, object value, string category, TraceLevel level) {
            // The level filters, the caller's category is kept, and the condition is left to the
            // delegated call.
            if (CanOutput(level)) {
                this.WriteIf(condition, value, category);
            }
        }

        /// <summary>
        /// WriteIf with a TraceLevel
        /// </summary>
        public void WriteIf(bool condition, string message, string category, TraceLevel level) {
            if (CanOutput(level)) {
                this.WriteIf(condition, message, category);
            }
        }

        /// <summary>
        /// WriteLine with a TraceLevel
        /// </summary>
        public void WriteLine(object value, TraceLevel level) {
            // Example: with the switch at Info and OutputLevelAsCategory true, WriteLine(x,
            // TraceLevel.Info) passes CanOutput and calls WriteLine(x, "Info"); the same call with
            // TraceLevel.Verbose returns without output.
            if (CanOutput(level)) {
                string category = OutputLevelAsCategory ? level.ToString() : null;
                this.WriteLine(value, category);
            }
        }

        /// <summary>
        /// WriteLine with a TraceLevel
        /// </summary>
        public void WriteLine(string message, TraceLevel level) {
            if (CanOutput(level)) {
                string category = OutputLevelAsCategory ? level.ToString() : null;
                this.WriteLine(message, category);
            }
        }

        /// <summary>
        /// WriteLine with a TraceLevel
        /// </summary>
        public void WriteLine(object value, string category, TraceLevel level) {
            // The level only gates the call; the caller's category is passed on unchanged.
            if (CanOutput(level)) {
                this.WriteLine(value, category);
            }
        }

        /// <summary>
        /// WriteLine with a TraceLevel
        /// </summary>
        public void WriteLine(string message, string category, TraceLevel level) {
            if (CanOutput(level)) {
                this.WriteLine(message, category);
            }
        }

        /// <summary>
        /// WriteLineIf with a TraceLevel
        /// </summary>
        public void WriteLineIf(bool condition, object value, TraceLevel level) {
            // The switch test runs even when condition is false, because the condition is only
            // examined inside the delegated call.
            if (CanOutput(level)) {
                string category = OutputLevelAsCategory ? level.ToString() : null;
                this.WriteLineIf(condition, value, category);
            }
        }

        /// <summary>
        /// WriteLineIf with a TraceLevel
        /// </summary>
        public void WriteLineIf(bool condition, string message, TraceLevel level) {
            if (CanOutput(level)) {
                string category = OutputLevelAsCategory ? level.ToString() : null;
                this.WriteLineIf(condition, message, category);
            }
        }

        /// <summary>
        /// WriteLineIf with a TraceLevel
        /// </summary>
        public void WriteLineIf(bool condition, object value, string category, TraceLevel level) {
            // Level filtering, then the caller's condition and category are passed on unchanged.
            if (CanOutput(level)) {
                this.WriteLineIf(condition, value, category);
            }
        }

        /// <summary>
        /// WriteLineIf with a TraceLevel
        /// </summary>
        public void WriteLineIf(bool condition, string message, string category, TraceLevel level) {
            // Like the other overloads that take a category, this one never uses the level as the
            // category.
            if (CanOutput(level)) {
                this.WriteLineIf(condition, message, category);
            }
        }
        #endregion
    }
}
