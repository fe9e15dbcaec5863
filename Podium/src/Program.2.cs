using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using Evdador.Diagnostics;

using TraceLevel = System.Diagnostics.TraceLevel;
using TraceOptions = System.Diagnostics.TraceOptions;
using TextWriterTraceListener = System.Diagnostics.TextWriterTraceListener;

namespace Evdador.Podium
{
	/// <summary>
	/// Main entry point for Podium.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// Defines the main entry point for Podium
		/// </summary>
		/// <param name="args"> The command line arguments. </param>
		[STAThread]
		static void Main(string[] args)
		{
			// The command line must be parsed first, since the tracer, the options and the main
			// form all read it.
			CommandLine.Initialise(args);

			// Tracing is set up before the culture so the culture messages reach the log file.
			InitialiseTracer();

			InitialiseCurrentCulture();

			Trace.WriteLine("Application started.", System.Diagnostics.TraceLevel.Verbose);

			// Notification is held while several options are set, then resumed with false so the
			// startup values raise no change events.
			Options.ApplicationOptions.Instance.SuspendNotification();

			//
			// Handle the command-line switch for tool tips
			//
			Options.ApplicationOptions.Instance.DefaultColours = CommandLine.CheckKeyExists("defaultColours");

			string toolTips;
			try
			{
				// A missing switch throws KeyNotFoundException; it is turned into an empty string,
				// which falls to the On default.
				toolTips = CommandLine.GetValue("toolTips");
			}
			catch (System.Collections.Generic.KeyNotFoundException)
			{
				toolTips = "";
			}
			switch (toolTips)
			{
				case "disabledOnly":
					Options.ApplicationOptions.Instance.ToolTips = Options.ApplicationOptions.ToolTipsStatus.DisabledOnly;
					break;

				case "off":
					Options.ApplicationOptions.Instance.ToolTips = Options.ApplicationOptions.ToolTipsStatus.Off;
					break;

				//
				// Default to ToolTipsStatus.On.
				//
				case "on":
				default:
					Options.ApplicationOptions.Instance.ToolTips = Options.ApplicationOptions.ToolTipsStatus.On;
					break;
			}

			Options.ApplicationOptions.Instance.ResumeNotification(false);

			//
			// Normal app init code.
			//
			System.Windows.Forms.Application.EnableVisualStyles();
			// This must run before any window is created, so it comes just before the main form.
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

			System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(App_ThreadException);

			m_mainForm = new Forms.DemoForm.DemoForm(CommandLine.Filename);
			System.Windows.Forms.Application.Run(m_mainForm);

			Trace.WriteLine("Application finished.", System.Diagnostics.TraceLevel.Verbose);
			// The listener is null when the log file could not be opened.
			if (m_traceListener != null)
			{
				m_traceListener.Close();
			}

			if (m_unhandledException == true)
			{
				string secondaryLogFile = System.IO.Path.GetDirectoryName(m_logPath);
				// Slashes and colons from the date string are replaced because they are not
				// allowed in a file name. For example 01/02/2020 10:15:30 gives 01.02.2020
				// 10.15.30.
				string dateString = System.DateTime.Now.ToString();
				dateString = dateString.Replace('/','.'); 
				dateString = dateString.Replace(':','.');

				secondaryLogFile = System.IO.Path.Combine(secondaryLogFile, "UE - " + dateString + ".txt");

				// The log is copied only after its listener has been closed. If two runs end with
				// an unhandled exception in the same second, the copy fails because the target
				// exists, and the copy is skipped.
				try
				{
					File.Copy(m_logPath, secondaryLogFile);
				}
				catch (IOException)
				{
					// The log file was not created or the target already exists; nothing more can be done on exit.
				}
			}
		}
		#region Unhandled Exceptions
		/// <summary>
		/// Show the error message box and shutdown the application if a
		/// thread exception occurs.
		/// </summary>
		/// <remarks>
		/// This is to handle exceptions that no one could catch, however they are intended
		/// to be caught by the ApplicationThreadExceptionHandler class.
		/// </remarks>
		private static void App_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			System.Windows.Forms.MessageBox.Show(Sr.GetString("UnhandledExceptionText"), Sr.GetString("UnhandledExceptionTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand );
			Trace.WriteLine(e.Exception, System.Diagnostics.TraceLevel.Error);

			// An ApplicationForm is closed with ForceClose; any other main form uses a plain
			// Close.
			Evdador.Podium.Forms.ApplicationForm.ApplicationForm mainForm = m_mainForm as Evdador.Podium.Forms.ApplicationForm.ApplicationForm;
			if (mainForm != null)
			{
				mainForm.ForceClose();
			}
			else
			{
				m_mainForm.Close();
			}

			// The flag is read after Application.Run returns, to keep a copy of the log.
			m_unhandledException = true;
		}
		#endregion
		#region Tracing
		/// <summary>
		/// Initialises the trace subsystem.
		/// </summary>
		private static void InitialiseTracer()
		{
			// The level is written as the category, which is why the listener below adds only the
			// date and time.
			Trace.OutputLevelAsCategory = true;
			//
			// Set trace switch based on command line args.
			//
			if (CommandLine.CheckKeyExists("verbose") == true)
			{
				Trace.Switch.Level = TraceLevel.Verbose;
			}
			else
			{
				Trace.Switch.Level = TraceLevel.Info;
			}

			//
			// Immediate flushing.
			//
			Trace.AutoFlush = true;

			//
			// Finally, set up the listener.
			//
			AddTraceListener();
		}

		/// <summary>
		/// Tries to set up the text trace listener to write trace data to a file.
		/// </summary>
		private static void AddTraceListener()
		{
			//
			// Set the filename and on the first instance keep the name the same. Secondary instances are handled below.
			//
			m_logPath = System.IO.Path.Combine(System.Windows.Forms.Application.UserAppDataPath, "log.txt");

			//
			// If there is more than one instance of the application then tweak the filename so that the main log
			// file is not overwritten.
			//
			if (Evdador.Application.IsFirstInstance() == false)
			{
				System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
				// The process id keeps a second instance from truncating the first instance's log,
				// since the file is opened with FileMode.Create.
				m_logPath = System.IO.Path.Combine(System.Windows.Forms.Application.UserAppDataPath, "log" + currentProcess.Id.ToString() + ".txt");
			}

			//
			// Open log file.
			//
			try
			{
				// FileShare.Read lets the log be read while the application is still writing to
				// it.
				m_logStream = new FileStream(m_logPath, FileMode.Create, FileAccess.Write, FileShare.Read);
				m_traceListener = new TextWriterTraceListener(m_logStream);

				//
				// Don't rename listener.
				//
				m_traceListener.Name = "LogFileTraceListener";

				//
				// We don't want tracer categories because they're output above.
				//
				m_traceListener.TraceOutputOptions = TraceOptions.DateTime;
	
				//
				// Add as a listener.
				//
				Trace.Listeners.Add(m_traceListener);
			}
			catch (IOException exception)
			{
				//
				// Log the problem. There is not much else we can do at this stage.
				// GUI messages will not show at this stage.
				//
				Trace.WriteLine(exception);
			}
		}

		/// <summary>
		/// Sets the current culture to English so that all strings resources
		/// should be loaded from the default resource files.
		/// </summary>
		private static void InitialiseCurrentCulture()
		{
			string message = " -- Initialising Current Culture -- ";
			Trace.WriteLine(message, TraceLevel.Info);

			ResourceManager resourceManager = new ResourceManager("Evdador.Podium.LocalisedResources", Assembly.GetExecutingAssembly());

		    Trace.WriteLine("Setting default culture to English (United Kingdom), en-GB", TraceLevel.Info);

		    // Only the UI culture is set to en-GB; CurrentCulture is left as the system culture.
		    Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-GB");

		    message = "Current culture is set to " + Thread.CurrentThread.CurrentCulture.ToString();
		    message += ", attempting to load resources";
		    Trace.WriteLine(message, TraceLevel.Info);
			// This checks the resources for CurrentCulture without falling back to parent
			// cultures. When they exist, the UI culture switches to it; otherwise it stays en-GB.
			System.Resources.ResourceSet set = resourceManager.GetResourceSet(Thread.CurrentThread.CurrentCulture, true, false);
		    if (set != null)
		    {
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
		        Trace.WriteLine("Successfully loaded resources for current culture", TraceLevel.Info);
		    }
		    else
		    {
		        Trace.WriteLine("Failed to load resources for current culture (reverting to default)", TraceLevel.Info);
		    }

		    message = " -- Done -- ";
		    Trace.WriteLine(message, TraceLevel.Info);
		}
		#endregion

		private static System.IO.Stream m_logStream;
		private static System.Diagnostics.TextWriterTraceListener m_traceListener;

		private static System.Windows.Forms.Form m_mainForm;

		private static bool m_unhandledException = false;
		private static string m_logPath;
	}
}
