/*
 * The MixingDeskControl is exercised on its own, without the main window. Each test hosts the desk
 * in a bare Form, shown so that its controls get handles, and feeds it generated sine WAV files.
 * Where the panel would call into the desk, the tests make the same calls directly. xUnit disposes
 * the class after each test, which deletes the temporary files the test wrote.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Evdador.DirectShow;
using Evdador.Podium.Controls;
using Xunit;
using static Podium.Tests.Audio.AudioTestSounds;

namespace Podium.Tests.ProgramSound
{
    /// <summary>
    /// The sound panel's mixing desk as the panel drives it: import into the chapter, the panel's
    /// master volume, export and the waveform.
    /// </summary>
    [Collection("Program")]
    public class SoundPanelTests : IDisposable
    {
        public void Dispose()
        {
            DeleteTempFiles();
        }

        [Fact]
        public void AnExportedChapterHasTheMasterVolumeThePanelPlaysAt()
        {
            using (Form form = new Form())
            {
                MixingDeskControl desk = new MixingDeskControl();
                form.Controls.Add(desk);
                form.Show();
                // The new track is selected first, so AddTrackToCurrent puts the sound on it.
                desk.SetSelectedTrack(desk.AddTrack());
                desk.AddTrackToCurrent(Sine(440, 44100, 1, 2.0, 0.8));

                // The panel's volume slider, as it moves to half.
                desk.SetVolume(50);
                string path = TempPath(".wav");
                desk.ExportComposition(path, true, FileType.Wav);

                int rate;
                float[] mix = Read(path, out rate);
                Assert.Equal(2.0, Seconds(mix, rate), 2);
                // The measuring window leaves out the first and last 0.2 seconds, so fades at the
                // ends don't lower the peak.
                Assert.InRange(Peak(mix, rate, 0.2, 1.8), 0.39, 0.41);
            }
        }

        [Fact]
        public void ImportingATextFileNamedWavThrowsToTheImporter()
        {
            using (Form form = new Form())
            {
                MixingDeskControl desk = new MixingDeskControl();
                form.Controls.Add(desk);
                form.Show();
                desk.SetSelectedTrack(desk.AddTrack());
                string path = TempPath(".wav");
                // The file has a .wav name but holds plain text.
                System.IO.File.WriteAllText(path, "This is no sound.");

                // The panel's import thread reports whatever the desk throws here.
                Assert.ThrowsAny<Exception>(() => desk.AddTrackToCurrent(path));
                // A failed import must leave the composition empty, with a duration of 0.
                Assert.Equal(0, desk.CompositionData.duration);
            }
        }

        [Fact]
        public void TheWaveformShowsTheSoundAndTheSelection()
        {
            using (Form form = new Form())
            {
                form.ClientSize = new Size(800, 300);
                MixingDeskControl desk = new MixingDeskControl();
                desk.Dock = DockStyle.Fill;
                form.Controls.Add(desk);
                form.Show();
                desk.SetSelectedTrack(desk.AddTrack());
                desk.AddTrackToCurrent(Sine(440, 44100, 1, 3.0, 0.8));
                // The panel hands the chapter's data back to the desk after an import.
                desk.SetCompositionData(desk.CompositionData);
                TrackControl track = desk.GetTrackControls()[0];
                // The selection covers the second of three seconds, which is the middle third of
                // the waveform's width.
                track.SetSelection(OneSecond, 2 * OneSecond);

                Waveform waveform = track.WaveformControl;
                using (Bitmap bitmap = new Bitmap(waveform.Width, waveform.Height))
                {
                    waveform.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                    // For example, a width of 780 gives 260. The columns read are then 2 to 257
                    // before the selection and 262 to 517 inside it, and the 2-pixel margins keep
                    // the edge columns out.
                    int third = bitmap.Width / 3;
                    HashSet<int> before = Colours(bitmap, 2, third - 2);
                    HashSet<int> selected = Colours(bitmap, third + 2, 2 * third - 2);

                    // Once the background is removed, some colour must be left before the
                    // selection, which shows that the sound was drawn.
                    before.Remove(waveform.BackColor.ToArgb());
                    Assert.NotEmpty(before);
                    // Removing every colour already seen before the selection leaves only colours
                    // that appear in the selected part.
                    selected.ExceptWith(before);
                    Assert.NotEmpty(selected);
                }
            }
        }

        /// <summary>
        /// The method collects the ARGB value of every pixel in the columns from from, inclusive,
        /// up to to, exclusive, over the bitmap's full height. Duplicate colours count once.
        /// </summary>
        private static HashSet<int> Colours(Bitmap bitmap, int from, int to)
        {
            HashSet<int> colours = new HashSet<int>();
            for (int x = from; x < to; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    colours.Add(bitmap.GetPixel(x, y).ToArgb());
            return colours;
        }
    }
}
