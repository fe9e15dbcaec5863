/*
 * Exercises the program's audio editing end to end: each test builds a Composition from WAV or MP3
 * files that AudioTestSounds generates, then edits, plays or records it and checks durations, undo
 * and redo, or the levels measured in an exported file. Levels are read with Peak over windows
 * kept about 0.1 s clear of every edit boundary. The sources use different amplitudes (0.2, 0.4,
 * 0.6), so each window shows which part of the source landed there. Times are counted in OneSecond
 * units. xUnit disposes the class instance after each test, which deletes every file made through
 * TempPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Evdador.DirectShow;
using Xunit;
using static Podium.Tests.Audio.AudioTestSounds;

namespace Podium.Tests.Audio
{
    public class AudioEngineTests : IDisposable
    {
        public void Dispose()
        {
            DeleteTempFiles();
        }

        /// <summary>A composition with one track per file, each file added at time 0.</summary>
        static Composition Compose(params string[] files)
        {
            Composition composition = new Composition(null);
            for (int i = 0; i < files.Length; i++)
            {
                // File i goes onto a track of its own at index i, created just before it, starting
                // at time 0.
                composition.CreateNewTrack(0);
                composition.AddTrack(files[i], i, 0, 0);
            }
            composition.CleanUndoStack();
            return composition;
        }

        static float[] ExportWav(Composition composition, out int rate)
        {
            // Renders through the composition's own Export into a temporary WAV and reads back
            // only its first channel, handing out the file's rate.
            string path = TempPath(".wav");
            composition.Export(path, FileType.Wav);
            return Read(path, out rate);
        }

        [Fact]
        public unsafe void WavAndMp3FilesImportAsTracksWithTheirDurationAndWaveform()
        {
            // A 2 s mono 22050 Hz WAV at 0.5 and a 3 s stereo 44100 Hz MP3 at 0.25 cover both file
            // types, two rates and two channel counts.
            string wav = Sine(440, 22050, 1, 2.0, 0.5);
            string mp3 = Mp3(Sine(440, 44100, 2, 3.0, 0.25));
            Composition composition = Compose(wav, mp3);

            Assert.Equal(2 * OneSecond, composition.GetTrackData(0).GetDuration());
            // The MP3 may come out up to 0.1 s long, since MP3 encoding and decoding can add
            // padding frames.
            Assert.InRange(composition.GetTrackData(1).GetDuration(), 3 * OneSecond, 3 * OneSecond + OneSecond / 10);
            // The composition's duration must equal that of its longest track, the MP3.
            Assert.Equal(composition.GetTrackData(1).GetDuration(), composition.Data.duration);

            for (int track = 0; track < 2; track++)
            {
                Timeline timeline = composition.TrackList[track].TimelineList[0];
                timeline.GetWaveformValues();
                WaveformData data = timeline.WaveformBuffer[0];
                // About 200 waveform values per second of track are expected: 400 for the 2 s WAV
                // and 600 for the 3 s MP3, with 2 fewer or up to 20 more allowed.
                Assert.InRange(data.NumSamples, 2 * 100 * (2 + track) - 2, 2 * 100 * (2 + track) + 20);
                short max = 0;
                // Walks the 16-bit values with a raw pointer from SamplesStart up to SamplesEnd;
                // the largest, divided by 32767, must lie within 5 percent of the source
                // amplitude, 0.475 to 0.525 for the WAV.
                for (short* p = data.SamplesStart; p < data.SamplesEnd; p++)
                    max = Math.Max(max, *p);
                Assert.InRange(max / 32767.0, (track == 0 ? 0.5 : 0.25) * 0.95, (track == 0 ? 0.5 : 0.25) * 1.05);
            }
        }

        [Fact]
        public void CutCopyPasteDeleteAndTrimOfASelectionUndoAndRedo()
        {
            // 2 s quiet, then 2 s loud: the edits show in which level lands where
            Composition composition = Compose(Sine(440, 44100, 2, 2.0, 0.2, 2.0, 0.6));
            int rate;

            // Deleting 1-3 s leaves the quiet first second and the loud last second, joined into 2
            // s: 0.2 then 0.6.
            composition.DeleteSelection(0, 1 * OneSecond, 3 * OneSecond);
            Assert.Equal(2 * OneSecond, composition.Data.duration);
            float[] mix = ExportWav(composition, out rate);
            Assert.InRange(Peak(mix, rate, 0.1, 0.9), 0.19, 0.21);
            Assert.InRange(Peak(mix, rate, 1.1, 1.9), 0.59, 0.61);
            composition.Undo();
            Assert.Equal(4 * OneSecond, composition.Data.duration);
            composition.Redo();
            Assert.Equal(2 * OneSecond, composition.Data.duration);
            composition.Undo();

            // Copying 2-3 s takes one loud second and must add no undo record, since the
            // composition does not change.
            TimelineData copied = composition.CopySelection(0, 2 * OneSecond, 3 * OneSecond);
            Assert.Equal(OneSecond, copied.Duration);
            Assert.False(composition.IsUndoRecord());

            // Cutting the quiet first second leaves 3 s (quiet, loud, loud); pasting it at 3 s
            // gives quiet, loud, loud, quiet, and pasting the copy at 0 gives loud, quiet, loud,
            // loud, quiet over 5 s.
            TimelineData cut = composition.CutSelection(0, 0, 1 * OneSecond);
            Assert.Equal(3 * OneSecond, composition.Data.duration);
            composition.PasteSelection(cut, 0, 0, 3 * OneSecond, 3 * OneSecond);
            composition.PasteSelection(copied, 0, 0, 0, 0);
            Assert.Equal(5 * OneSecond, composition.Data.duration);
            mix = ExportWav(composition, out rate);
            Assert.InRange(Peak(mix, rate, 0.1, 0.9), 0.59, 0.61);   // pasted copy
            Assert.InRange(Peak(mix, rate, 1.1, 1.9), 0.19, 0.21);
            Assert.InRange(Peak(mix, rate, 3.1, 3.9), 0.59, 0.61);
            Assert.InRange(Peak(mix, rate, 4.1, 4.9), 0.19, 0.21);   // the cut second, pasted at the end
            // Each Undo reverses one step, the copy paste, the cut paste, then the cut: 5 to 4 to
            // 3 to 4 s; Redo brings back the cut, and the last Undo returns to the 4 s source.
            composition.Undo();
            Assert.Equal(4 * OneSecond, composition.Data.duration);
            composition.Undo();
            Assert.Equal(3 * OneSecond, composition.Data.duration);
            composition.Undo();
            Assert.Equal(4 * OneSecond, composition.Data.duration);
            composition.Redo();
            Assert.Equal(3 * OneSecond, composition.Data.duration);
            composition.Undo();

            // Trimming to 1-3 s keeps one quiet and one loud second, moved to start at 0.
            composition.TrimSelection(0, OneSecond, 3 * OneSecond);
            mix = ExportWav(composition, out rate);
            Assert.Equal(2.0, Seconds(mix, rate), 2);
            Assert.InRange(Peak(mix, rate, 0.1, 0.9), 0.19, 0.21);
            Assert.InRange(Peak(mix, rate, 1.1, 1.9), 0.59, 0.61);
            composition.Undo();
            Assert.Equal(4 * OneSecond, composition.Data.duration);
            composition.Redo();
            Assert.Equal(2 * OneSecond, composition.Data.duration);
        }

        [Fact]
        public void DeletingOrPastingOverARangeFromAClipStartAcrossTwoClipsLeavesNoGap()
        {
            // a quiet clip at 0-2 s, then a loud clip added after it at 2-4 s
            Composition composition = Compose(Sine(440, 44100, 2, 2.0, 0.2));
            composition.AddTrack(Sine(440, 44100, 2, 2.0, 0.6), 0, 2 * OneSecond, 2 * OneSecond);
            int rate;

            // Deleting 0-3 s removes all of the quiet clip and the loud clip's first second; what
            // is left must start at 0, not stay at 3 s.
            composition.DeleteSelection(0, 0, 3 * OneSecond);
            Assert.Equal(OneSecond, composition.Data.duration);
            float[] mix = ExportWav(composition, out rate);
            Assert.InRange(Peak(mix, rate, 0.1, 0.9), 0.59, 0.61);   // the loud clip's last second
            composition.Undo();

            // a 1 s clip replacing 0-3 s lands at the start, before the loud clip's last second
            composition.AddTrack(Sine(440, 44100, 2, 1.0, 0.4), 0, 0, 3 * OneSecond);
            // The new 1 s clip at 0.4 plus the loud clip's remaining second make 2 s.
            Assert.Equal(2 * OneSecond, composition.Data.duration);
            mix = ExportWav(composition, out rate);
            Assert.InRange(Peak(mix, rate, 0.1, 0.9), 0.39, 0.41);
            Assert.InRange(Peak(mix, rate, 1.1, 1.9), 0.59, 0.61);
        }

        [Fact]
        public void SelectionVolumeAndEnvelopePointsShowInTheMix()
        {
            Composition composition = Compose(Sine(440, 44100, 2, 4.0, 0.5));
            int rate;

            // The two alterations on 1-2 s add up: -5 then +2 leave 70 percent, so 0.5 becomes
            // 0.35.
            composition.AlterSelectionVolume(0, OneSecond, 2 * OneSecond, -5);
            composition.AlterSelectionVolume(0, OneSecond, 2 * OneSecond, 2);
            composition.MuteSelectionVolume(0, 2 * OneSecond, 3 * OneSecond);
            float[] mix = ExportWav(composition, out rate);
            Assert.InRange(Peak(mix, rate, 0.1, 0.9), 0.49, 0.51);
            Assert.InRange(Peak(mix, rate, 1.1, 1.9), 0.34, 0.36);   // 100 - 50 + 20 percent
            Assert.InRange(Peak(mix, rate, 2.1, 2.9), 0.0, 0.001);
            Assert.InRange(Peak(mix, rate, 3.1, 3.9), 0.49, 0.51);

            // a ramp from full to nothing over the whole track
            composition.SetWaveformVolume(0, 0, new List<VolumeTime> { new VolumeTime(100, 0), new VolumeTime(0, 4 * OneSecond) });
            mix = ExportWav(composition, out rate);
            // The ramp is at 75 percent at 1 s (0.375) and at 25 percent at 3 s (0.125); each 0.2
            // s window straddles that point, so the ranges allow for the ramp's slope across it.
            Assert.InRange(Peak(mix, rate, 0.9, 1.1), 0.36, 0.39);
            Assert.InRange(Peak(mix, rate, 2.9, 3.1), 0.11, 0.14);
            // Undoing only the ramp must leave the earlier mute on 2-3 s in place.
            composition.Undo();
            mix = ExportWav(composition, out rate);
            Assert.InRange(Peak(mix, rate, 2.1, 2.9), 0.0, 0.001);
        }

        [Fact]
        public void TrimmingARampBetweenItsPointsKeepsTheRampInTheClip()
        {
            // a ramp from full at 0 s to nothing at 4 s, trimmed to 1-3 s: 75 falling to 25 percent
            Composition composition = Compose(Sine(440, 44100, 2, 4.0, 0.5));
            composition.SetWaveformVolume(0, 0, new List<VolumeTime> { new VolumeTime(100, 0), new VolumeTime(0, 4 * OneSecond) });
            composition.TrimSelection(0, OneSecond, 3 * OneSecond);
            int rate;
            float[] mix = ExportWav(composition, out rate);
            // The trim keeps source 1-3 s, so export time 0 is source 1 s (0.5 at 75 percent,
            // 0.375) and export 1 s is source 2 s (0.5 at 50 percent, 0.25).
            Assert.Equal(2.0, Seconds(mix, rate), 2);
            Assert.InRange(Peak(mix, rate, 0.0, 0.05), 0.36, 0.39);
            Assert.InRange(Peak(mix, rate, 0.95, 1.05), 0.24, 0.27);
        }

        [Fact]
        public void TwoTracksMixAndExportToWavAndMp3WithTheirLengthAndLevels()
        {
            Composition composition = Compose(Sine(440, 44100, 2, 2.0, 0.3), Sine(440, 44100, 1, 3.0, 0.2));
            int rate;

            string wav = TempPath(".wav");
            // Exported through a new MixingDesk rather than Composition.Export. Both sines have
            // the same frequency and start at phase 0, so where both play their samples add.
            new MixingDesk().Export(wav, composition.Data, FileType.Wav);
            float[] mix = Read(wav, out rate);
            // The mix lasts as long as the longer 3 s track; after 2 s only the 0.2 track is left.
            Assert.Equal(3.0, Seconds(mix, rate), 3);
            Assert.InRange(Peak(mix, rate, 0.1, 1.9), 0.49, 0.51);   // in phase: 0.3 + 0.2
            Assert.InRange(Peak(mix, rate, 2.1, 2.9), 0.19, 0.21);

            string mp3 = TempPath(".mp3");
            // The MP3 checks use narrower windows and wider ranges, since lossy encoding changes
            // the levels and the decoded file may be a little longer.
            new MixingDesk().Export(mp3, composition.Data, FileType.Mp3);
            mix = Read(mp3, out rate);
            Assert.InRange(Seconds(mix, rate), 3.0, 3.1);
            Assert.InRange(Peak(mix, rate, 0.5, 1.5), 0.45, 0.55);
            Assert.InRange(Peak(mix, rate, 2.3, 2.7), 0.17, 0.23);
        }

        /// <summary>Opens the protected edited composition of the desk.</summary>
        class Desk : MixingDesk
        {
            /// <summary>
            /// Lets the tests reach the desk's protected Composition, the one it records into and
            /// edits.
            /// </summary>
            public Composition Edited { get { return Composition; } }
        }

        [Fact]
        public void RecordingFromTheCaptureDeviceIsAddedAsATrack()
        {
            // Points the capture at a 0.6 s tone at 0.4; the checks below expect the take to hold
            // that tone, then silence for the rest of the roughly one second of recording.
            Environment.SetEnvironmentVariable("PODIUM_CAPTURE_WAV", Sine(440, 44100, 2, 0.6, 0.4));
            try
            {
                Desk desk = new Desk();
                desk.Edited.CreateNewTrack(0);
                desk.RecordStart(FileType.Wav);
                Assert.Equal(PlayState.Recording, desk.GetPlayState());
                Thread.Sleep(1000);
                // RecordStop must report success and leave the take as a clip on the track created
                // above.
                Assert.True(desk.RecordStop(null, 0, 0, 0));
                Assert.Equal(PlayState.Stopped, desk.GetPlayState());

                long duration = desk.Edited.Data.duration;
                // The take's length follows the 1 s of wall time spent recording, hence the wide
                // 0.9 to 2 s range.
                Assert.InRange(duration, OneSecond * 9 / 10, OneSecond * 2);
                int rate;
                float[] mix = ExportWav(desk.Edited, out rate);
                Assert.InRange(Peak(mix, rate, 0.05, 0.55), 0.39, 0.41);
                Assert.InRange(Peak(mix, rate, 0.65, 0.85), 0.0, 0.001);
                // The program records into a file of its own in the temporary folder.
                File.Delete(desk.Edited.GetTrackData(0).TimelineDataList[0].Tracks[0].GetFilePath());
            }
            finally
            {
                // Cleared in finally so that later tests in the same process do not capture from
                // this file.
                Environment.SetEnvironmentVariable("PODIUM_CAPTURE_WAV", null);
            }
        }

        [Fact]
        public void PlayPauseResumeAndStopChangeStateAndPosition()
        {
            Composition composition = Compose(Sine(440, 44100, 2, 3.0, 0.5));
            PlaybackProgress progress = new PlaybackProgress();

            composition.Play(100);
            Assert.Equal(PlayState.Playing, composition.GetPlayState());
            Thread.Sleep(500);
            composition.Pause();
            Assert.Equal(PlayState.Paused, composition.GetPlayState());
            composition.GetPlaybackTimeInfo(progress);
            long paused = progress.CurrentTime;
            // After 0.5 s of wall time the position must lie between 0.3 and 1.5 s, a range wide
            // enough for timing slack.
            Assert.InRange(paused, 3 * OneSecond / 10, 15 * OneSecond / 10);
            Thread.Sleep(300);
            composition.GetPlaybackTimeInfo(progress);
            // While paused, the position must not move over 0.3 s.
            Assert.Equal(paused, progress.CurrentTime);

            composition.PlayResume();
            Assert.Equal(PlayState.Playing, composition.GetPlayState());
            Thread.Sleep(300);
            composition.GetPlaybackTimeInfo(progress);
            // After resuming for 0.3 s the position must have advanced by 0.1 to 1 s.
            Assert.InRange(progress.CurrentTime, paused + OneSecond / 10, paused + OneSecond);

            composition.Stop();
            Assert.Equal(PlayState.Stopped, composition.GetPlayState());

            // the end of playback reaches the desk as its notify message, which lets the mix go
            using (Form form = new Form())
            {
                // The desk is put on a shown form so that it has a window to receive the
                // end-of-playback message.
                Desk desk = new Desk();
                form.Controls.Add(desk);
                form.Show();
                desk.PlayMedia(new List<CompositionData> { Compose(Sine(440, 44100, 2, 0.4, 0.5)).Data }, 100);
                Assert.Equal(PlayState.Playing, desk.GetPlayState());
                // Pumps messages with DoEvents for 1.2 s, three times the 0.4 s clip, so that the
                // end message is handled on this thread.
                DateTime until = DateTime.Now.AddSeconds(1.2);
                while (DateTime.Now < until)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Assert.Equal(PlayState.Stopped, desk.GetPlayState());
                // Once playback ends by itself, the position must be back at 0.
                Assert.Equal(0, desk.GetPlaybackPositionInTenths());
            }
        }
    }
}
