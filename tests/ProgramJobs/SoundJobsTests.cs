/*
 * The sound panel's jobs run once, in order, in the shared main window. RunSoundJobs fills a
 * MainWindowOutcome, and the tests in SoundJobsTests only read that outcome back through
 * MainWindowTests.Outcome. Each job runs inside Record, and what Record returns is stored as that
 * job's error, so a job that throws still lets the later jobs run. The import has to come first,
 * because playback, mute and the envelope all work on the track it adds. The panels and their
 * handlers are reached through private members by name.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Evdador.DirectShow;
using Evdador.Podium.Controller;
using Evdador.Podium.Controls;
using Evdador.Podium.Forms.ApplicationForm;
using Xunit;
using static Podium.Tests.Audio.AudioTestSounds;

namespace Podium.Tests.ProgramJobs
{
    /// <summary>
    /// The sound panel's jobs in the main window, as a new user does them with its buttons.
    /// </summary>
    [Collection("Program")]
    public class SoundJobsTests
    {
        [Fact]
        public void ImportingAWavThroughTheImportDialogAddsATrackOfItsLength()
        {
            // The test does nothing to the window itself. A non-null error below means that job
            // threw partway through, and the job's value fields then hold only what it set before
            // the exception.
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.ImportError);
            // Compared to two decimal places, so a length that comes back as 1.4999 seconds still
            // passes.
            Assert.Equal(1.5, outcome.ImportedSeconds, 2);
        }

        [Fact]
        public void PlaybackThatReachesItsEndEnablesTheWindowAgain()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.PlaybackError);
            // This value was read while the sound was still playing, after one Pump. The two
            // values after it were read once the controller reported Stopped.
            Assert.True(outcome.ImportDisabledWhilePlaying);
            Assert.True(outcome.ImportEnabledAfterPlayback);
            Assert.True(outcome.ChaptersEnabledAfterPlayback);
        }

        [Fact]
        public void UndoingAMutedSelectionLeavesTheSoundAndItsLevel()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.MuteError);
            // The peak is measured between 0.6 and 0.9 seconds, which is inside the muted
            // selection, so anything above 0.01 means sound was left there.
            Assert.InRange(outcome.MutedPeak, 0.0, 0.01);
            Assert.Equal(1.5, outcome.SecondsAfterMuteUndo, 2);
            // After the undo, the level should be back near 0.8, the amplitude given to the
            // imported sine.
            Assert.InRange(outcome.PeakAfterMuteUndo, 0.79, 0.81);
            Assert.True(outcome.ExportEnabledAfterMuteUndo);
        }

        [Fact]
        public void UndoingAnAddedEnvelopePointTakesItOffTheEnvelope()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.EnvelopeError);
            // The press is expected to add exactly one point, and the undo is expected to take it
            // away again with the drag included.
            Assert.Equal(outcome.EnvelopePointsBefore + 1, outcome.EnvelopePointsAdded);
            Assert.Equal(outcome.EnvelopePointsBefore, outcome.EnvelopePointsAfterUndo);
        }

        [Fact]
        public void ARehearsalMovesToTheNextLine()
        {
            MainWindowOutcome outcome = MainWindowTests.Outcome;

            Assert.Null(outcome.MoveNextError);
            // The caret's line after the move must be the one typed as Lines[1].
            Assert.Equal("Second line", outcome.LineAfterMoveNext);
        }
    }

    public partial class MainWindowOutcome
    {
        /// <summary>
        /// The error strings are the values Record returned. The value fields next to them keep
        /// their default values whenever their job threw before reaching them.
        /// </summary>
        public string ImportError;
        public double ImportedSeconds;
        public string PlaybackError;
        public bool ImportDisabledWhilePlaying;
        public bool ImportEnabledAfterPlayback;
        public bool ChaptersEnabledAfterPlayback;
        public string MuteError;
        public double MutedPeak;
        public double SecondsAfterMuteUndo;
        public double PeakAfterMuteUndo;
        public bool ExportEnabledAfterMuteUndo;
        public string EnvelopeError;
        public int EnvelopePointsBefore;
        public int EnvelopePointsAdded;
        public int EnvelopePointsAfterUndo;
        public string MoveNextError;
        public string LineAfterMoveNext;
    }

    public partial class MainWindowRunner
    {
        /// <summary>
        /// Imports a WAV through the panel's Import button and its dialog, plays the sound to its end, mutes a part and undoes it with the window's Undo, adds and drags an envelope point and undoes it, and
        /// moves a rehearsal on by a line; a new project is left open for the jobs after these.
        /// </summary>
        partial void RunSoundJobs(ApplicationForm form, MainWindowOutcome outcome)
        {
            // These lines are outside Record. If a private member is renamed, GetField or
            // GetProperty returns null and the cast or call throws out of RunSoundJobs, before any
            // job is recorded.
            WorkSpace workSpace = (WorkSpace)typeof(ApplicationForm).GetField("workSpace", Private).GetValue(form);
            SoundGroupBox sound = (SoundGroupBox)workSpace.SoundGroupBox;
            MixingDeskControl desk = (MixingDeskControl)typeof(SoundGroupBox).GetProperty("SoundContainer", Private).GetValue(sound);
            ToolStripImageButton importButton = (ToolStripImageButton)typeof(SoundGroupBox).GetField("importButton", Private).GetValue(sound);
            // The jobs start from a new project, and GetTrackControls()[0] below is taken to be
            // the track that the import adds.
            ApplicationController.Instance.New();
            Pump();

            // The tests expect this sound to import as 1.5 seconds long, with a peak near 0.8.
            outcome.ImportError = Record(() => Import(sound, Sine(440, 44100, 1, 1.5, 0.8)));
            // duration is counted in OneSecond units, and the cast to double avoids integer
            // division. For example, 1.5 seconds gives 1.5 here, not 1.
            outcome.ImportedSeconds = desk.CompositionData.duration / (double)OneSecond;

            outcome.PlaybackError = Record(() =>
            {
                // The handler is called directly, with a null sender, in the same way the button's
                // click would call it.
                typeof(SoundGroupBox).GetMethod("playButton_Click", Private).Invoke(sound, new object[] { null, EventArgs.Empty });
                Pump();
                // Only one Pump has run since playback started, so the 1.5-second sound is taken
                // to be still playing here.
                outcome.ImportDisabledWhilePlaying = !importButton.Enabled;
                // WaitFor gives up silently after 5 seconds. A playback that never stops then
                // shows up as the import button still disabled below.
                WaitFor(() => ApplicationController.Instance.SoundController.Stopped, 5000);
                Pump();
                outcome.ImportEnabledAfterPlayback = importButton.Enabled;
                Control chapters = (Control)workSpace.ChaptersGroupBox;
                // The chapters panel's play button is checked as well, because playback in the
                // sound panel is expected to re-enable controls outside that panel too.
                outcome.ChaptersEnabledAfterPlayback = ((ToolStripImageButton)typeof(ChaptersGroupBox).GetField("playButton", Private).GetValue(chapters)).Enabled;
            });

            outcome.MuteError = Record(() =>
            {
                // The selection starts at half a second. Whether the second value is the end or
                // the length, the 0.6 to 0.9 second window read below lies inside it.
                desk.GetTrackControls()[0].SetSelection(OneSecond / 2, OneSecond);
                desk.MuteSelection();
                // Each call exports the whole composition to a new temporary WAV file and reads
                // back the peak in that window.
                outcome.MutedPeak = ExportedPeak(desk, 0.6, 0.9);
                // The undo goes through the window's Undo handler, not the desk's own, so the
                // window's undo history is what is tested.
                typeof(ApplicationForm).GetMethod("undoButton_Click", Private).Invoke(form, new object[] { null, EventArgs.Empty });
                Pump();
                // The undo must restore the sound without changing its length, so this is expected
                // to be 1.5 again.
                outcome.SecondsAfterMuteUndo = desk.CompositionData.duration / (double)OneSecond;
                outcome.PeakAfterMuteUndo = ExportedPeak(desk, 0.6, 0.9);
                outcome.ExportEnabledAfterMuteUndo = ((ToolStripImageButton)typeof(SoundGroupBox).GetField("exportButton", Private).GetValue(sound)).Enabled;
            });

            outcome.EnvelopeError = Record(() =>
            {
                Evdador.Forms.VolumeControl volume = desk.GetTrackControls()[0].VolumeControl;
                // The count is taken before the press, so the test can check for an increase of
                // exactly one and then a return to this number.
                outcome.EnvelopePointsBefore = volume.ControlPointsData.Count;
                // A press on the line between the second and third points adds a point there, and the drag lowers it.
                System.Collections.IList points = (System.Collections.IList)typeof(Evdador.Forms.VolumeControl).GetProperty("ControlPoints", Private).GetValue(volume);
                // The private list gives the on-screen points. Their Location is read by
                // reflection, because the type of each item is not referenced here.
                System.Drawing.Point first = (System.Drawing.Point)points[1].GetType().GetProperty("Location").GetValue(points[1]);
                System.Drawing.Point second = (System.Drawing.Point)points[2].GetType().GetProperty("Location").GetValue(points[2]);
                // x is halfway between the two points, and y is taken from the first of them.
                MouseEventArgs press = new MouseEventArgs(MouseButtons.Left, 1, (first.X + second.X) / 2, first.Y, 0);
                // Screen y grows downward, so plus 10 pixels moves the new point lower.
                MouseEventArgs drop = new MouseEventArgs(MouseButtons.Left, 1, press.X, press.Y + 10, 0);
                // OnMouseDown is protected on Control. Invoking it by reflection still reaches the
                // VolumeControl's override, so down, move and up run as they would for a real
                // drag.
                typeof(Control).GetMethod("OnMouseDown", Private).Invoke(volume, new object[] { press });
                typeof(Control).GetMethod("OnMouseMove", Private).Invoke(volume, new object[] { drop });
                typeof(Control).GetMethod("OnMouseUp", Private).Invoke(volume, new object[] { drop });
                outcome.EnvelopePointsAdded = volume.ControlPointsData.Count;
                // One undo is expected to take away both the added point and its drag.
                typeof(ApplicationForm).GetMethod("undoButton_Click", Private).Invoke(form, new object[] { null, EventArgs.Empty });
                Pump();
                outcome.EnvelopePointsAfterUndo = volume.ControlPointsData.Count;
            });

            outcome.MoveNextError = Record(() =>
            {
                ScriptGroupBox script = (ScriptGroupBox)workSpace.ScriptGroupBox;
                ScriptBox scriptBox = (ScriptBox)typeof(ScriptGroupBox).GetField("scriptBox", Private).GetValue(script);
                ScriptLineTextBox line = scriptBox.Lines[0].TextBox;
                // With the first line current and the caret at its end, the person 2 handler is
                // relied on to create Lines[1], which is filled in next.
                scriptBox.CurrentTextBox = line;
                line.Text = "First line";
                line.SelectionStart = line.Text.Length;
                object person2Button = typeof(ScriptGroupBox).GetField("person2Button", Private).GetValue(script);
                typeof(ScriptGroupBox).GetMethod("personButton_Click", Private).Invoke(script, new object[] { person2Button, EventArgs.Empty });
                scriptBox.Lines[1].TextBox.Text = "Second line";
                Pump();
                // The rehearsal is started through the script panel's play handler, before the
                // line is moved on.
                typeof(ScriptGroupBox).GetMethod("playButton_Click", Private).Invoke(script, new object[] { null, EventArgs.Empty });
                Pump();
                scriptBox.MoveNextPlayingLine();
                ScriptLineTextBox current = scriptBox.CurrentTextBox;
                // The text is taken from the caret up to the next carriage return. For example, a
                // caret at the start of "Second line\r\n..." gives "Second line".
                outcome.LineAfterMoveNext = current.Text.Substring(current.SelectionStart).Split('\r')[0];
                // Stopping the rehearsal and starting a new project afterwards keeps these jobs'
                // state out of the jobs that follow.
                typeof(ScriptGroupBox).GetMethod("stopButton_Click", Private).Invoke(script, new object[] { null, EventArgs.Empty });
                Pump();
            });

            ApplicationController.Instance.New();
            Pump();
            // This also removes the WAV files that ExportedPeak wrote.
            DeleteTempFiles();
        }

        /// <summary>
        /// Presses the panel's Import button and answers the file dialog with the path; the
        /// button's handler returns when the import's progress bar closes.
        /// </summary>
        private static void Import(SoundGroupBox sound, string path)
        {
            using (new FileDialogAnswer(path))
            {
                typeof(SoundGroupBox).GetMethod("importButton_Click", Private).Invoke(sound, new object[] { null, EventArgs.Empty });
                // The Pump lets the window messages that the import left queued run before the
                // answer is disposed.
                Pump();
            }
        }

        private static double ExportedPeak(MixingDeskControl desk, double from, double to)
        {
            string path = TempPath(".wav");
            // The export is written to a new temporary path each time, so the mute job's two
            // exports never read each other's file.
            desk.ExportComposition(path, true, FileType.Wav);
            int rate;
            float[] mix = Read(path, out rate);
            // Only the samples between from and to seconds count toward the peak. This keeps the
            // fades at the ends of the sound out of the measurement.
            return Peak(mix, rate, from, to);
        }

        /// <summary>
        /// The method polls on the calling UI thread. DoEvents lets playback's messages, such as
        /// its end, be handled between checks. It returns on success or at the deadline, without
        /// saying which, so the caller checks the state itself.
        /// </summary>
        private static void WaitFor(Func<bool> condition, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
