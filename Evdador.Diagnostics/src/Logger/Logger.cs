/*
 * MSBuild logger that subscribes to build, project, warning and error events in Initialize and
 * writes a short summary to the console. Solutions are announced when they start, and the same
 * console line is completed when they finish. Each error is printed with its file, line and
 * message as it arrives, while warnings are only counted. The two counters live in the instance
 * and are printed when the build finishes.
 */
using System;
using Microsoft.Build.Framework;

namespace Evdador.Logger {
    /// <summary>
    /// This logger writes the start and end of the build, the solutions being
    /// built, and the details of each error to the console, and reports the
    /// number of warnings and errors when the build finishes.
    /// </summary>
    public class Logger : ILogger {
        #region Private Data Members
        private LoggerVerbosity m_verbosity;
        private string m_parameters;
        /// <summary>
        /// Incremented by the warning handler and printed at build end; it starts at zero, and no
        /// handler resets it, so an instance reused for several builds keeps adding to it.
        /// </summary>
        private int m_warnings;
        /// <summary>
        /// Incremented by the error handler and printed next to the warning count at build end; it
        /// is not reset either.
        /// </summary>
        private int m_errors;
        #endregion

        #region Logger Implementation
        /// <summary>
        /// MSBuild calls this before the build starts; only the six events subscribed here produce
        /// output or counts, and other events, such as messages, are ignored.
        /// </summary>
        public void Initialize(IEventSource eventSource) {
            eventSource.BuildStarted += new BuildStartedEventHandler(this.eventSource_BuildStarted);
            eventSource.BuildFinished += new BuildFinishedEventHandler(this.eventSource_BuildFinished);

            eventSource.ProjectStarted += new ProjectStartedEventHandler(this.eventSource_ProjectStarted);
            eventSource.ProjectFinished += new ProjectFinishedEventHandler(this.eventSource_ProjectFinished);

            eventSource.WarningRaised += new BuildWarningEventHandler(this.eventSource_WarningRaised);
            eventSource.ErrorRaised += new BuildErrorEventHandler(this.eventSource_ErrorRaised);

        }

        /// <summary>
        /// Parameter string supplied by the host, stored as given.
        /// </summary>
        public string Parameters {
            get {
                return m_parameters;
            }
            set {
                m_parameters = value;
            }
        }

        public void Shutdown() {
            // Do Nothing
        }

        /// <summary>
        /// The level of detail to show in the event log.
        /// </summary>
        public LoggerVerbosity Verbosity {
            get {
                return m_verbosity;
            }
            set {
                m_verbosity = value;
            }
        }

        /// <summary>
        /// Number of Warnings
        /// </summary>
        public int Warnings {
            get {
                return m_warnings;
            }
            set {
                m_warnings = value;
            }
        }

        /// <summary>
        /// Number of Errors
        /// </summary>
        public int Errors {
            get {
                return m_errors;
            }
            set {
                m_errors = value;
            }
        }
        #endregion

        #region Event Source Event Handlers

        /// <summary>
        /// Handler for Build Start events
        /// </summary>
        /// <param name="sender">Sender of Event</param>
        /// <param name="e">Event Arguments</param>
        private void eventSource_BuildStarted(object sender, BuildStartedEventArgs e) {
            Console.WriteLine();
            Console.WriteLine("Build Started");
        }

        /// <summary>
        /// Handler for Build Finished events
        /// </summary>
        /// <param name="sender">Sender of Event</param>
        /// <param name="e">Event Arguments</param>
        private void eventSource_BuildFinished(object sender, BuildFinishedEventArgs e) {
            // Prints the counts gathered by the warning and error handlers, for example "Build
            // Finished: 2 Warnings 0 Errors ".
            Console.WriteLine("Build Finished: " +
                Warnings + " Warnings " +
                Errors + " Errors ");
        }

        /// <summary>
        /// Handler for Project Start events
        /// </summary>
        /// <param name="sender">Project of Event</param>
        /// <param name="e">Event Arguments</param>
        private void eventSource_ProjectStarted(object sender, ProjectStartedEventArgs e) {
            string file = e.ProjectFile;
            // Only project files ending in ".sln" are announced; the test is case-sensitive, so a
            // name ending in ".SLN" is skipped.
            if (file.EndsWith(".sln")) {
                // Removes everything up to and including the last backslash, so "C:\src\App.sln"
                // becomes "App.sln"; with no backslash, LastIndexOf returns -1, the +1 gives 0,
                // and nothing is removed.
                file = file.Remove(0, file.LastIndexOf(@"\")+1);
                // Write rather than WriteLine leaves the line open until the ProjectFinished
                // handler appends " ... Built".
                Console.Write("Building Solution: " + file);
            }
        }

        /// <summary>
        /// Handler for Project Finished events
        /// </summary>
        /// <param name="sender">Project of Event</param>
        /// <param name="e">Event Arguments</param>
        private void eventSource_ProjectFinished(object sender, ProjectFinishedEventArgs e) {
            string file = e.ProjectFile;
            // Uses the same ".sln" test as the start handler, so only an announced solution gets
            // its line completed.
            if (file.EndsWith(".sln")) {
                Console.WriteLine( " ... Built" );
            }
        }

        /// <summary>
        /// Handler for Warning events
        /// </summary>
        /// <param name="sender">Project of Event</param>
        /// <param name="e">Event Arguments</param>
        private void eventSource_WarningRaised(object sender, BuildWarningEventArgs e) {
            // Warnings are counted but never printed.
            Warnings++;
        }

        /// <summary>
        /// Handler for Error events
        /// </summary>
        /// <param name="sender">Project of Event</param>
        /// <param name="e">Event Arguments</param>
        private void eventSource_ErrorRaised(object sender, BuildErrorEventArgs e) {
            Errors++;
            // The embedded "\n" puts the message on its own line under the file and line number,
            // which are printed as received.
            Console.WriteLine("Error - In: " +
                e.File +
                " Line: " +
                e.LineNumber +
                " \nMessage: " +
                e.Message);
        }

        #endregion

    }
}
