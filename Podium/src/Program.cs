/*
 * Starts the application. First it parses the command line, opens a session log file and picks the
 * UI culture. Then it copies switches into the shared options object for tool tips, default
 * colours and the publish, record, save and internal file types. All option changes are made
 * between one suspend and one resume of notification, so listeners see a single commit. It then
 * runs the main form on the UI thread. An unhandled UI exception shows a message, closes the form
 * and sets a flag. After the message loop ends, that flag makes Main copy the log to a separate
 * timestamped file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Evdador.Diagnostics;
using Evdador.Podium.Forms.DemoForm;
using Evdador.Podium.Options;
using Evdador.DirectShow;
using System.Threading;
using Trace = Evdador.Diagnostics.Trace;


namespace Evdador.Podium;

/// <summary>
/// Static class that is responsible for starting the application.
/// </summary>
static class Program
{
    /// <summary>
    /// Shared between Main and the exception handler. The handler closes m_mainForm and sets
    /// m_unhandledException. Main reads the flag after Run returns and copies the file at
    /// m_logPath.
    /// </summary>
    static System.IO.Stream m_logStream;
    static TextWriterTraceListener m_traceListener;
    static Form m_mainForm;
    static bool m_unhandledException;
    static string m_logPath;

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        // The command line must be parsed before the tracer, because the tracer reads the
        // "verbose" switch.
        CommandLine.Initialise(args);

        InitialiseTracer();

        DateTime now = DateTime.Now;
        Trace.WriteLine(String.Format("{0} v{1}", System.Windows.Forms.Application.ProductName, System.Windows.Forms.Application.ProductVersion));
        Trace.WriteLine(String.Format("Run at {0} on {1}", now.ToShortTimeString(), now.ToShortDateString()));
        Trace.WriteLine("");

        // This runs after the tracer so its progress lines reach the log file. It also runs before
        // any form is created.
        InitialiseCurrentCulture();

        Trace.WriteLine("Application started.", System.Diagnostics.TraceLevel.Verbose);

        // Suspend operations on ApplicationOptions so that only a single notification is generated,
        // not one notification per ApplicationOption that is read from the command line.
        ApplicationOptions.Instance.SuspendNotification();

        // Default colours
        ApplicationOptions.Instance.DefaultColours = CommandLine.CheckKeyExists("defaultColours");

        // Tooltips
        string commandLineValue = "";
        // A missing key throws KeyNotFoundException and leaves the value empty, which falls to the
        // default case. Matching is exact and case-sensitive, so a value such as "Off" turns tool
        // tips on.
        try
        {
            commandLineValue = CommandLine.GetValue("toolTips");
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            // Intentionally blank
        }
        switch (commandLineValue)
        {
            case "disabledOnly":
                ApplicationOptions.Instance.ToolTips = ApplicationOptions.ToolTipsStatus.DisabledOnly;
                break;
            case "OnExceptTab":
                ApplicationOptions.Instance.ToolTips = ApplicationOptions.ToolTipsStatus.OnExceptTab;
                break;
            case "off":
                ApplicationOptions.Instance.ToolTips = ApplicationOptions.ToolTipsStatus.Off;
                break;
            case "on":
            // 'on' is the default, so it is handled together with missing and unrecognised values.
            default:
                // Enable tool tips for unrecognised command-line values.
                ApplicationOptions.Instance.ToolTips = ApplicationOptions.ToolTipsStatus.On;
                break;
        }

        // Publish File Type
        commandLineValue = "";
        // For each file type, a missing key skips the whole block, including the trace line. An
        // unrecognised value is logged and leaves the current option unchanged, so the following
        // "set to" line reports that unchanged value. Only mp3 is accepted for publishing.
        try
        {
            commandLineValue = CommandLine.GetValue("publishFileType");
            switch (commandLineValue)
            {
                case "mp3":
                    ApplicationOptions.Instance.PublishFileType = FileType.Mp3;
                    break;
                default:
                    Trace.WriteLine("Commandline parameter 'publishFileType' value '" + commandLineValue + "' not recognised", TraceLevel.Info);
                    break;
            }
            Trace.WriteLine("Publish file type set to " + ApplicationOptions.Instance.PublishFileType.ToString(), TraceLevel.Info);
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            // Intentionally blank.
        }

        // Record File Type
        commandLineValue = "";
        try
        {
            // Record and save accept mp3, wav and oggflac.
            commandLineValue = CommandLine.GetValue("recordFileType");
            switch (commandLineValue)
            {
                case "mp3":
                    ApplicationOptions.Instance.RecordFileType = FileType.Mp3;
                    break;
                case "wav":
                    ApplicationOptions.Instance.RecordFileType = FileType.Wav;
                    break;
                case "oggflac":
                    ApplicationOptions.Instance.RecordFileType = FileType.OggFlac;
                    break;
                default:
                    Trace.WriteLine("Commandline parameter 'recordFileType' value '" + commandLineValue + "' not recognised", TraceLevel.Info);
                    break;
            }
            Trace.WriteLine("Record file type set to " + ApplicationOptions.Instance.RecordFileType.ToString(), TraceLevel.Info);
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            // Intentionally blank.
        }

        // Save File Type
        commandLineValue = "";
        try
        {
            commandLineValue = CommandLine.GetValue("saveFileType");
            switch (commandLineValue)
            {
                case "mp3":
                    ApplicationOptions.Instance.SaveFileType = FileType.Mp3;
                    break;
                case "wav":
                    ApplicationOptions.Instance.SaveFileType = FileType.Wav;
                    break;
                case "oggflac":
                    ApplicationOptions.Instance.SaveFileType = FileType.OggFlac;
                    break;
                default:
                    Trace.WriteLine("Commandline parameter 'saveFileType' value '" + commandLineValue + "' not recognised", TraceLevel.Info);
                    break;
            }
            Trace.WriteLine("Save file type set to " + ApplicationOptions.Instance.SaveFileType.ToString(), TraceLevel.Info);
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            // Intentionally blank.
        }

        // internalFileType work file type
        commandLineValue = "";
        try
        {
            // The internal work type accepts wav and oggflac but not mp3.
            commandLineValue = CommandLine.GetValue("internalFileType");
            switch (commandLineValue)
            {
                case "wav":
                    ApplicationOptions.Instance.InternalFileType = FileType.Wav;
                    break;
                case "oggflac":
                    ApplicationOptions.Instance.InternalFileType = FileType.OggFlac;
                    break;
                default:
                    Trace.WriteLine("Commandline parameter 'internalFileType' value '" + commandLineValue + "' not recognised", TraceLevel.Info);
                    break;
            }
            Trace.WriteLine("Internal file type set to " + ApplicationOptions.Instance.InternalFileType.ToString(), TraceLevel.Info);
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            // Intentionally blank.
        }

        // Force a commit regardless of whether we did anything above.
        ApplicationOptions.Instance.ResumeNotification(false);

        // Visual styles and the text rendering default must be set before the first window is
        // created.
        System.Windows.Forms.Application.EnableVisualStyles();
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
        // Catches exceptions thrown by the UI thread's message loop and routes them to
        // App_ThreadException.
        System.Windows.Forms.Application.ThreadException += App_ThreadException;

        m_mainForm = new DemoForm(CommandLine.Filename);
        System.Windows.Forms.Application.Run(m_mainForm);

        Trace.WriteLine("Application finished.", TraceLevel.Verbose);

        // Closing the listener flushes and closes the log stream, so the file is complete before
        // it is copied below. The listener is null when the log file could not be opened.
        if (m_traceListener != null)
        {
            m_traceListener.Close();
        }

        // Characters that are not allowed in file names are replaced, so a time such as "14:05:09"
        // becomes "14.05.09". The copy goes next to the log as "UE - <time>.txt".
        if (m_unhandledException == true)
        {
            string directory = Path.GetDirectoryName(m_logPath);
            string time = DateTime.Now.ToString();

            time = time.Replace('/', '.');
            time = time.Replace(':', '.');

            string filename = Path.Combine(directory, "UE - " + time + ".txt");

            try
            {
                File.Copy(m_logPath, filename);
            }
            catch (IOException)
            {
                // No log to copy, or a copy from the same second already exists.
            }
        }
    }

    /// <summary>
    /// Shows a localised error, logs the exception, closes the main form so Run returns, and sets
    /// the flag that makes Main keep a copy of the log.
    /// </summary>
    static void App_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
    {
        MessageBox.Show(Sr.GetString("UnhandledExceptionText"),
                        Sr.GetString("UnhandledExceptionTitle"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
        Trace.WriteLine(e.Exception, TraceLevel.Error);

        // The main window is shown from the trial window, so it is found among the open forms.
        Forms.ApplicationForm.ApplicationForm applicationForm = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<Forms.ApplicationForm.ApplicationForm>(System.Windows.Forms.Application.OpenForms));
        if (applicationForm != null)
        {
            // Application forms are closed through ForceClose, and any other form through a plain
            // Close.
            applicationForm.ForceClose();  // Application forms require special procedures before closing
        }
        else
        {
            m_mainForm.Close();
        }
        m_unhandledException = true;
    }

    static void InitialiseTracer()
    {
        // Verbose output needs the "verbose" switch, otherwise the level is Info. AutoFlush writes
        // each entry straight to disk, so the log stays current if the process ends abruptly.
        Trace.OutputLevelAsCategory = true;

        if (CommandLine.CheckKeyExists("verbose"))
        {
            Trace.Switch.Level = TraceLevel.Verbose;
        }
        else
        {
            Trace.Switch.Level = TraceLevel.Info;
        }

        Trace.AutoFlush = true;

        AddTraceListener();
    }

    static void AddTraceListener()
    {
        // FileMode.Create truncates log.txt on every run. A second running instance would clash
        // with the first, which holds the file open with read-only sharing, so it writes to a log
        // named with its process id instead, e.g. log4321.txt.
        m_logPath = System.IO.Path.Combine(System.Windows.Forms.Application.UserAppDataPath, "log.txt");
        if (!Evdador.Application.IsFirstInstance())
        {
            // In this situation we are not running the primary instance of podium.            
            // To ensure that the log files don't get overwritten we need to assign a new log file.
            System.Diagnostics.Process me = System.Diagnostics.Process.GetCurrentProcess();
            m_logPath = System.IO.Path.Combine(System.Windows.Forms.Application.UserAppDataPath, "log" + me.Id.ToString() + ".txt");
        }

        // If the file cannot be opened, the error is traced and the program runs without a file
        // listener. m_traceListener then stays null.
        try
        {
            m_logStream = new System.IO.FileStream(m_logPath, FileMode.Create, FileAccess.Write, FileShare.Read);
            m_traceListener = new TextWriterTraceListener(m_logStream);

            m_traceListener.Name = "LogFileTraceListener";
            m_traceListener.TraceOutputOptions = TraceOptions.DateTime;

            Trace.Listeners.Add(m_traceListener);
        }
        catch (IOException e)
        {
            Trace.WriteLine(e);
        }
    }

    /// <summary>
    /// Initialises the current culture.
    /// </summary>
    static void InitialiseCurrentCulture()
    {
        Trace.WriteLine(" -- Initialising Current Culture -- ", TraceLevel.Info);

        System.Resources.ResourceManager rm = new System.Resources.ResourceManager("Evdador.Podium.LocalisedResources",
                                                                                   System.Reflection.Assembly.GetExecutingAssembly());

        // Initialise default culture
        Trace.WriteLine("Setting default culture to English (United Kingdom), en-GB", TraceLevel.Info);

        // en-GB is set first as the UI culture to fall back on.
        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-GB");

        // Try and load the resources for the current culture
        Trace.WriteLine("Current culture is set to " + System.Threading.Thread.CurrentThread.CurrentCulture.ToString()
            + ", attempting to load resources"
            , TraceLevel.Info);

        // Resources are created if needed, but parent cultures are not tried. So only resources
        // for the exact current culture count, and a regional culture without its own set falls
        // back to en-GB.
        System.Resources.ResourceSet set = rm.GetResourceSet(
            System.Threading.Thread.CurrentThread.CurrentCulture,
            true,
            false);
        // The UI culture is set from the thread's formatting culture, so interface language
        // follows the regional setting whenever matching resources exist.
        if (set != null)
        {
            // Resource set found, apply current culture
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            Trace.WriteLine("Successfully loaded resources for current culture", TraceLevel.Info);
        }
        else
        {
            Trace.WriteLine("Failed to load resources for current culture (reverting to default)", TraceLevel.Info);
        }

        Trace.WriteLine(" -- Done: current culture initialised -- ", TraceLevel.Info);
    }

    /// <summary>
    /// Opens a web or mail address with the desktop's handler. Mono on Linux no longer hands
    /// addresses to the desktop, so there its opener, xdg-open, gets them; quotes and backslashes,
    /// which Mono's argument parsing would take, go as %22 and %5C.
    /// </summary>
    internal static void OpenAddress(string address)
    {
        if (Type.GetType("Mono.Runtime") == null)
        {
            Process.Start(address);
        }
        else
        {
            Process.Start("xdg-open", "\"" + address.Replace("\\", "%5C").Replace("\"", "%22") + "\"");
        }
    }
}
