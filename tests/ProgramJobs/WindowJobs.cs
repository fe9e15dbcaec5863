/*
 * The main window's Open, Save, Paste, Undo, panel minimising and saved colours are driven as a
 * user would use them. RunWindowJobs runs four jobs, each under Record, in the shared window, and
 * then closes that window and builds a new one for the colour job. Because of that, form is passed
 * by ref: the caller gets the new window back and uses it from then on. Each job starts a new
 * project and leaves one open. The WindowJobTests only read the MainWindowOutcome that these jobs
 * filled.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Evdador.DirectShow;
using Evdador.Forms;
using Evdador.Podium;
using Evdador.Podium.Controller;
using Evdador.Podium.Controls;
using Evdador.Podium.Forms.ApplicationForm;
using Podium.Tests.Program;
using Xunit;
using static Podium.Tests.Audio.AudioTestSounds;

namespace Podium.Tests.ProgramJobs
{
    /// <summary>
    /// Open, Save, the toolbar and the panels of the main window, as a user does them.
    /// </summary>
    [Collection("Program")]
    public class WindowJobTests
    {
        [Fact]
        public void AFailedOpenFollowedBySaveKeepsTheSound()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.FailedOpenError);
            Assert.NotNull(outcome.FailedOpenCaption);
            // A file this large is taken to hold the 2-second sound that the job added, not only
            // the project's settings.
            Assert.True(outcome.SavedWithSound > 100000, "saved with its sound: " + outcome.SavedWithSound);
            // The arithmetic is done in long integers. For example, a first save of 200000 bytes
            // needs more than 180000 bytes here, so the failed open must not have dropped the
            // sound.
            Assert.True(outcome.SavedAfterFailedOpen > outcome.SavedWithSound * 9 / 10, "saved after the failed open: " + outcome.SavedAfterFailedOpen);
        }

        [Fact]
        public void UndoAfterAToolbarPasteGivesBackTheTextBeforeIt()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.PasteError);
            Assert.Equal("AB", outcome.AuthorAfterPaste);
            // Undo must clear only the pasted author and leave the title typed before it.
            Assert.Equal("", outcome.AuthorAfterUndo);
            Assert.Equal("AB Show", outcome.TitleAfterUndo);
        }

        [Fact]
        public void CtrlZAfterCtrlVGivesBackTheTypedTextInTheShowTitleAndAScriptLine()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.KeysError);
            // Each array holds the text just after Ctrl+V and then the text just after Ctrl+Z.
            // Undo should remove only the pasted "XYZ" and keep the typed text.
            Assert.Equal(new[] { "ShowXYZ", "Show" }, outcome.TitleAfterKeys);
            Assert.Equal(new[] { "hello XYZ", "hello " }, outcome.ScriptLineAfterKeys);
        }

        [Fact]
        public void AMinimisedPanelComesBackFromItsPlusButton()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.MinimiseError);
            Assert.True(outcome.PlusButtonShown);
            Assert.False(outcome.MinimisedAfterPlus);
            Assert.True(outcome.PanelShownAfterPlus);
            // The "+" strip is expected to hide again once the panel is back.
            Assert.False(outcome.PlusButtonShownAfterPlus);
        }

        [Fact]
        public void APanelShowsTheSavedToolStripColourWhenTheWindowIsMadeAgain()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.ColourError);
            // The chosen colour must differ from the default, or the two equalities below could
            // pass without anything being saved.
            Assert.NotEqual(outcome.DefaultToolStripColour, outcome.ChosenToolStripColour);
            Assert.Equal(outcome.ChosenToolStripColour, outcome.PanelToolStripColour);
            Assert.Equal(outcome.ChosenToolStripColour, outcome.MinimisedToolStripColour);
        }
    }

    public partial class MainWindowOutcome
    {
        /// <summary>
        /// These are file lengths in bytes, taken from the same project path before and after the
        /// failed open.
        /// </summary>
        public long SavedWithSound;
        public long SavedAfterFailedOpen;
        public string FailedOpenCaption;
        public string FailedOpenError;
        public string AuthorAfterPaste;
        public string AuthorAfterUndo;
        public string TitleAfterUndo;
        public string PasteError;
        public string[] TitleAfterKeys;
        public string[] ScriptLineAfterKeys;
        public string KeysError;
        public bool PlusButtonShown;
        public bool MinimisedAfterPlus;
        public bool PanelShownAfterPlus;
        public bool PlusButtonShownAfterPlus;
        public string MinimiseError;
        /// <summary>
        /// The colours are stored as Color.ToArgb values, so the tests compare them as plain
        /// integers.
        /// </summary>
        public int ChosenToolStripColour;
        public int PanelToolStripColour;
        public int MinimisedToolStripColour;
        public int DefaultToolStripColour;
        public string ColourError;
    }

    public partial class MainWindowRunner
    {
        /// <summary>
        /// A ref parameter can't be used inside a lambda, so the jobs capture the local copy called
        /// window. The last job is outside Record, because it has to hand back the window it makes
        /// even when it fails.
        /// </summary>
        partial void RunWindowJobs(ref ApplicationForm form, MainWindowOutcome outcome)
        {
            ApplicationForm window = form;
            outcome.FailedOpenError = Record(() => OpenAFileThatIsNoProject(window, outcome));
            outcome.PasteError = Record(() => PasteFromTheToolbarAndUndo(window, outcome));
            outcome.KeysError = Record(() => PasteAndUndoWithKeys(window, outcome));
            outcome.MinimiseError = Record(() => MinimiseAPanelAndRestoreIt(window, outcome));
            form = MakeTheWindowAgainWithChosenColours(form, outcome);
        }

        /// <summary>
        /// These flags find the private static instance fields that the colour job clears.
        /// </summary>
        private const System.Reflection.BindingFlags Static = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;

        private static WorkSpace WorkSpaceOf(ApplicationForm form)
        {
            return (WorkSpace)typeof(ApplicationForm).GetField("workSpace", Private).GetValue(form);
        }

        /// <summary>
        /// The strip with the "+" button that shows in place of the one minimised panel; null when
        /// none shows.
        /// </summary>
        private static GroupBoxMinimised MinimisedStripShown(ApplicationForm form)
        {
            // If more than one minimised strip were visible, SingleOrDefault would throw rather
            // than pick one.
            return form.Controls.OfType<GroupBoxMinimised>().SingleOrDefault(control => control.Visible);
        }

        private static void ClickButton(ApplicationForm form, string handler)
        {
            // The buttons' states follow the window's idle time, which DoEvents doesn't bring.
            Pump();
            typeof(ApplicationForm).GetMethod("Application_Idle", Private).Invoke(form, new object[] { null, EventArgs.Empty });
            // The handler is found by name on the form. The Pump after it lets the handler's
            // queued work finish before the caller reads any text.
            typeof(ApplicationForm).GetMethod(handler, Private).Invoke(form, new object[] { null, EventArgs.Empty });
            Pump();
        }

        /// <summary>
        /// Imports a sound into a saved project and opens it again, opens a file that is no
        /// project and answers the error, then saves.
        /// </summary>
        private static void OpenAFileThatIsNoProject(ApplicationForm form, MainWindowOutcome outcome)
        {
            // A GUID in "N" form, which is 32 hex digits without hyphens, gives each run a folder
            // of its own.
            string folder = Path.Combine(Path.GetTempPath(), "PodiumWindowJobs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                ApplicationController controller = ApplicationController.Instance;
                controller.New();
                Pump();
                SoundGroupBox sound = (SoundGroupBox)WorkSpaceOf(form).SoundGroupBox;
                // The type list selects the AddTrack overload that takes a single string, the
                // sound's path.
                typeof(SoundGroupBox).GetMethod("AddTrack", Private, null, new[] { typeof(string) }, null)
                    .Invoke(sound, new object[] { Sine(440, 44100, 1, 2.0, 0.5) });
                Pump();

                string path = Path.Combine(folder, "show.pcpjx");
                string other = Path.Combine(folder, "notes.pcpjx");
                // This file has the project extension but holds only text, so opening it is
                // expected to fail.
                File.WriteAllText(other, "not a project");
                controller.Save(path);
                // The length after the first save is the baseline that the later save is compared
                // to.
                outcome.SavedWithSound = new FileInfo(path).Length;
                // The project is opened again, so the later save starts from a project that was
                // opened and not just built.
                controller.Open(path);
                Pump();

                // The answer presses OK on the error box and keeps its caption. A null caption
                // would mean that no message box was shown.
                using (MessageBoxAnswer answer = new MessageBoxAnswer(DialogResult.OK))
                {
                    controller.Open(other);
                    Pump();
                    outcome.FailedOpenCaption = answer.Caption;
                }
                // The save goes to the same path after the failed open. Its length shows whether
                // the project still held the sound.
                controller.Save(path);
                outcome.SavedAfterFailedOpen = new FileInfo(path).Length;
                controller.New();
                Pump();
            }
            finally
            {
                // The finally block removes the temporary files and the whole folder, even when a
                // step above throws.
                DeleteTempFiles();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Gives the show a title, copies "AB", pastes it into the author with the toolbar's Paste
        /// and undoes with the toolbar's Undo.
        /// </summary>
        private static void PasteFromTheToolbarAndUndo(ApplicationForm form, MainWindowOutcome outcome)
        {
            ApplicationController.Instance.New();
            PodcastGroupBox podcast = (PodcastGroupBox)WorkSpaceOf(form).PodcastGroupBox;
            Evdador.Podium.Controls.RoundTextBox title = (Evdador.Podium.Controls.RoundTextBox)typeof(PodcastGroupBox).GetField("titleTextBox", Private).GetValue(podcast);
            Evdador.Podium.Controls.RoundTextBox author = (Evdador.Podium.Controls.RoundTextBox)typeof(PodcastGroupBox).GetField("authorTextBox", Private).GetValue(podcast);
            // The title's text is set directly, not typed, before the paste happens in another
            // box.
            title.Focus();
            title.Text = "AB Show";
            Clipboard.SetText("AB");
            // The toolbar's Paste is expected to act on the box that has focus, which is the
            // author box here.
            author.Focus();
            ClickButton(form, "pasteButton_Click");
            outcome.AuthorAfterPaste = author.Text;
            // Only one Undo is pressed. It must take back the paste without touching the title set
            // before it.
            ClickButton(form, "undoButton_Click");
            outcome.AuthorAfterUndo = author.Text;
            outcome.TitleAfterUndo = title.Text;
            ApplicationController.Instance.New();
            Pump();
        }

        /// <summary>
        /// Types into the show title and into a script line, and in each presses Ctrl+V with "XYZ"
        /// on the clipboard, then Ctrl+Z.
        /// </summary>
        private static void PasteAndUndoWithKeys(ApplicationForm form, MainWindowOutcome outcome)
        {
            ApplicationController.Instance.New();
            Pump();
            PodcastGroupBox podcast = (PodcastGroupBox)WorkSpaceOf(form).PodcastGroupBox;
            ScriptGroupBox script = (ScriptGroupBox)WorkSpaceOf(form).ScriptGroupBox;
            ScriptBox scriptBox = (ScriptBox)typeof(ScriptGroupBox).GetField("scriptBox", Private).GetValue(script);
            // The same steps run in two different kinds of box: the show title first, then the
            // first script line.
            outcome.TitleAfterKeys = TypePasteAndUndo(form, (Control)typeof(PodcastGroupBox).GetField("titleTextBox", Private).GetValue(podcast), "Show");
            outcome.ScriptLineAfterKeys = TypePasteAndUndo(form, scriptBox.Lines[0].TextBox, "hello ");
            ApplicationController.Instance.New();
            Pump();
        }

        private static string[] TypePasteAndUndo(ApplicationForm form, Control box, string typed)
        {
            // Xvfb has no window manager to give the window the keyboard.
            System.Diagnostics.Process.Start("xdotool", "windowfocus " + form.Handle).WaitForExit();
            // The box gets focus and a Pump before the keys, so SendKeys reaches that box.
            box.Focus();
            Pump();
            // SendWait returns only after the keys have been processed, and the Pump after it lets
            // the window handle what they caused.
            SendKeys.SendWait(typed);
            Pump();
            Clipboard.SetText("XYZ");
            // In SendKeys notation, ^ stands for Ctrl, so this is Ctrl+V. The "^z" below is
            // Ctrl+Z.
            SendKeys.SendWait("^v");
            Pump();
            // The text is read between the two key presses, giving the first item of the pair.
            string pasted = box.Text;
            SendKeys.SendWait("^z");
            Pump();
            return new[] { pasted, box.Text };
        }

        /// <summary>
        /// Minimises the episode panel with its "-" button and brings it back with the "+" button
        /// that shows in its place.
        /// </summary>
        private static void MinimiseAPanelAndRestoreIt(ApplicationForm form, MainWindowOutcome outcome)
        {
            EpisodeGroupBox episode = (EpisodeGroupBox)WorkSpaceOf(form).EpisodeGroupBox;
            typeof(EpisodeGroupBox).GetMethod("minimiseButton_Click", Private).Invoke(episode, new object[] { null, EventArgs.Empty });
            Pump();
            // If no strip shows, plus is null, and the Invoke below throws. Record then stores
            // that as MinimiseError.
            GroupBoxMinimised plus = MinimisedStripShown(form);
            outcome.PlusButtonShown = plus != null;

            typeof(GroupBoxMinimised).GetMethod("maximiseButton_Click", Private).Invoke(plus, new object[] { null, EventArgs.Empty });
            Pump();
            outcome.MinimisedAfterPlus = episode.Minimised;
            outcome.PanelShownAfterPlus = episode.Visible;
            // The same strip object is checked, so its Visible value shows whether the "+" button
            // hid again.
            outcome.PlusButtonShownAfterPlus = plus.Visible;
        }

        /// <summary>
        /// Chooses a tool-strip colour, closes the window, which saves it, puts the colours back
        /// to those a new start has, makes the window again and minimises its show panel.
        /// </summary>
        private static ApplicationForm MakeTheWindowAgainWithChosenColours(ApplicationForm form, MainWindowOutcome outcome)
        {
            try
            {
                ApplicationColours colours = ApplicationColours.Instance;
                // Only the middle colour is given. ToolStripNormal is read right after and taken
                // as the chosen tool-strip colour.
                colours.SetApplicationColours(Color.Empty, Color.FromArgb(200, 60, 20), Color.Empty);
                outcome.ChosenToolStripColour = colours.ToolStripNormal.ToArgb();
                // Closing the window is what saves the colour. The colour is only checked after
                // the window has been made again.
                form.ForceClose();
                Pump();

                // A new start has a new controller and new colour and font settings, with the
                // defaults, that no panel of the closed window listens to.
                typeof(ApplicationController).GetField("m_instance", Static).SetValue(null, null);
                typeof(ApplicationColours).GetField("m_instance", Static).SetValue(null, null);
                typeof(ApplicationFonts).GetField("m_instance", Static).SetValue(null, null);
                // With the instance fields cleared, the new window and its panels read their
                // controller, colours and fonts afresh, including the saved colour.
                form = new ApplicationForm(null);
                form.Show();
                Pump();

                PodcastGroupBox podcast = (PodcastGroupBox)WorkSpaceOf(form).PodcastGroupBox;
                GradientTextButton minimise = (GradientTextButton)typeof(PodcastGroupBox).GetField("minimiseButton", Private).GetValue(podcast);
                // The panel's minimise button shows the tool-strip colour as its second back
                // colour.
                outcome.PanelToolStripColour = minimise.BackColor2.ToArgb();
                typeof(PodcastGroupBox).GetMethod("minimiseButton_Click", Private).Invoke(podcast, new object[] { null, EventArgs.Empty });
                Pump();
                // The strip that replaces the minimised panel must show the same colour on its
                // maximise button.
                outcome.MinimisedToolStripColour = ((GradientTextButton)typeof(GroupBoxMinimised).GetField("maximiseButton", Private).GetValue(MinimisedStripShown(form))).BackColor2.ToArgb();
                // The panel is restored, so the window is left with all its panels showing for the
                // jobs after this one.
                podcast.Minimised = false;
                Pump();
                // This instance comes from the non-public constructor, not from Instance, so it
                // gives the default colour and not the saved one.
                outcome.DefaultToolStripColour = ((ApplicationColours)Activator.CreateInstance(typeof(ApplicationColours), true)).ToolStripNormal.ToArgb();
            }
            catch (Exception ex)
            {
                // Catching here still lets the method return a window. The one returned is the new
                // window if the failure came after it was made, or else the old one.
                outcome.ColourError = ex.ToString();
            }
            return form;
        }
    }
}
