using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Evdador.Podium.Controller;
using Evdador.Podium.Controls;
using Evdador.Podium.Forms.ApplicationForm;
using Podium.Tests.Program;
using Xunit;

namespace Podium.Tests.ProgramJobs
{
    /// <summary>
    /// Jobs done in the main window, as a user does them with its buttons. The window's panels stay
    /// joined to the program's one controller for the life of the process, and under Mono a second
    /// domain that opens the main window stops the test host, so the jobs run once, in order, in
    /// one domain of their own, and each case checks its part.
    /// </summary>
    [Collection("Program")]
    public class MainWindowTests
    {
        private static readonly Lazy<MainWindowOutcome> s_outcome = new Lazy<MainWindowOutcome>(RunJobs);

        /// <summary>
        /// What the jobs in the main window gave; the jobs run on the first call.
        /// </summary>
        internal static MainWindowOutcome Outcome
        {
            get { return s_outcome.Value; }
        }

        [Fact]
        public void PastingAChapterWithAnActorLineShowsNoError()
        {
            MainWindowOutcome outcome = s_outcome.Value;

            Assert.Equal(3, outcome.ScriptLines);
            Assert.Equal(2, outcome.Chapters);
            Assert.Null(outcome.Error);
        }

        [Fact]
        public void RehearsingAScriptWithAnEmptyActorLineShowsNoError()
        {
            MainWindowOutcome outcome = s_outcome.Value;

            Assert.True(outcome.Rehearsed);
            Assert.Null(outcome.RehearsalError);
        }

        [Fact]
        public void AnUnhandledErrorClosesTheMainWindow()
        {
            MainWindowOutcome outcome = s_outcome.Value;

            Assert.NotNull(outcome.MessageCaption);
            Assert.True(outcome.WindowClosed);
        }

        private static MainWindowOutcome RunJobs()
        {
            AppDomain domain = AppDomain.CreateDomain("MainWindow", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                MainWindowRunner runner = (MainWindowRunner)domain.CreateInstanceAndUnwrap(
                    typeof(MainWindowRunner).Assembly.FullName, typeof(MainWindowRunner).FullName);
                return runner.Run();
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }

    [Serializable]
    public partial class MainWindowOutcome
    {
        public int ScriptLines;
        public int Chapters;
        public string Error;
        public bool Rehearsed;
        public string RehearsalError;
        public string MessageCaption;
        public bool WindowClosed;
    }

    /// <summary>
    /// Opens the main window in its domain and does the jobs in it, in order; the other files of
    /// this class add their jobs through the partial methods.
    /// </summary>
    public partial class MainWindowRunner : MarshalByRefObject
    {
        internal const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        public MainWindowOutcome Run()
        {
            MainWindowOutcome outcome = new MainWindowOutcome();
            ApplicationForm form = new ApplicationForm(null);
            form.Show();
            Pump();

            PasteChapterWithActorLine(form, outcome);
            RehearseScript(form, outcome);
            RunPanelJobs(form, outcome);
            RunSoundJobs(form, outcome);
            RunWindowJobs(ref form, outcome);
            RunPublishJobs(form, outcome);
            RaiseUnhandledError(form, outcome);
            return outcome;
        }

        partial void RunPanelJobs(ApplicationForm form, MainWindowOutcome outcome);
        partial void RunSoundJobs(ApplicationForm form, MainWindowOutcome outcome);
        partial void RunWindowJobs(ref ApplicationForm form, MainWindowOutcome outcome);
        partial void RunPublishJobs(ApplicationForm form, MainWindowOutcome outcome);

        /// <summary>
        /// Types a script, splits it at the caret with a line for the second actor, then copies the
        /// chapter and pastes it, with the window painting in between.
        /// </summary>
        private static void PasteChapterWithActorLine(ApplicationForm form, MainWindowOutcome outcome)
        {
            List<Exception> errors = new List<Exception>();
            ThreadExceptionEventHandler handler = (sender, e) => errors.Add(e.Exception);
            System.Windows.Forms.Application.ThreadException += handler;

            WorkSpace workSpace = (WorkSpace)typeof(ApplicationForm).GetField("workSpace", Private).GetValue(form);
            ScriptGroupBox script = (ScriptGroupBox)workSpace.ScriptGroupBox;
            ChaptersGroupBox chapters = (ChaptersGroupBox)workSpace.ChaptersGroupBox;

            ScriptBox scriptBox = (ScriptBox)typeof(ScriptGroupBox).GetField("scriptBox", Private).GetValue(script);
            ScriptLineTextBox line = scriptBox.Lines[0].TextBox;
            scriptBox.CurrentTextBox = line;
            line.Text = "Hello and welcome\r\nSecond line here\r\nThird";
            line.SelectionStart = 6;
            object person2Button = typeof(ScriptGroupBox).GetField("person2Button", Private).GetValue(script);
            typeof(ScriptGroupBox).GetMethod("personButton_Click", Private).Invoke(script, new object[] { person2Button, EventArgs.Empty });
            Pump();
            outcome.ScriptLines = scriptBox.Lines.Count;

            chapters.Copy();
            chapters.Paste();
            Pump();

            outcome.Chapters = ApplicationController.Instance.ChapterController.Count;
            outcome.Error = (errors.Count > 0) ? errors[0].ToString() : null;
            System.Windows.Forms.Application.ThreadException -= handler;
        }

        /// <summary>
        /// Makes the pasted chapter's script, whose second line has an actor and no text, larger
        /// so it runs past the panel, plays it as a rehearsal and stops it.
        /// </summary>
        private static void RehearseScript(ApplicationForm form, MainWindowOutcome outcome)
        {
            List<Exception> errors = new List<Exception>();
            ThreadExceptionEventHandler handler = (sender, e) => errors.Add(e.Exception);
            System.Windows.Forms.Application.ThreadException += handler;

            WorkSpace workSpace = (WorkSpace)typeof(ApplicationForm).GetField("workSpace", Private).GetValue(form);
            ScriptGroupBox script = (ScriptGroupBox)workSpace.ScriptGroupBox;
            typeof(ScriptGroupBox).GetMethod("textBiggerButton_Click", Private).Invoke(script, new object[] { null, EventArgs.Empty });
            typeof(ScriptGroupBox).GetMethod("textBiggerButton_Click", Private).Invoke(script, new object[] { null, EventArgs.Empty });
            Pump();
            typeof(ScriptGroupBox).GetMethod("playButton_Click", Private).Invoke(script, new object[] { null, EventArgs.Empty });
            outcome.Rehearsed = ApplicationController.Instance.ScriptController.IsRehearsing;
            Pump();
            typeof(ScriptGroupBox).GetMethod("stopButton_Click", Private).Invoke(script, new object[] { null, EventArgs.Empty });
            Pump();

            outcome.RehearsalError = (errors.Count > 0) ? errors[0].ToString() : null;
            System.Windows.Forms.Application.ThreadException -= handler;
        }

        /// <summary>
        /// Hands an error to the program's handler for errors nothing else caught, and answers its
        /// message.
        /// </summary>
        private static void RaiseUnhandledError(ApplicationForm form, MainWindowOutcome outcome)
        {
            MethodInfo threadException = typeof(ApplicationForm).Assembly.GetType("Evdador.Podium.Program")
                .GetMethod("App_ThreadException", BindingFlags.Static | BindingFlags.NonPublic);

            using (MessageBoxAnswer answer = new MessageBoxAnswer(DialogResult.OK))
            {
                try
                {
                    threadException.Invoke(null, new object[] { form, new ThreadExceptionEventArgs(new InvalidOperationException("test")) });
                }
                catch (TargetInvocationException)
                {
                    // The handler failing leaves the window open, which the case reports.
                }
                outcome.MessageCaption = answer.Caption;
                outcome.WindowClosed = form.IsDisposed || !form.Visible;
            }
        }

        internal static void Pump()
        {
            for (int i = 0; i < 20; i++)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
